/*
 * Runs the online modules against a GameServer.Server that each test starts on a free loopback
 * port, with GAME_SERVER_URL pointed at it for the length of the test. Every module call returns a
 * promise, and Wait or Until step Engine frame by frame until it settles or a condition holds, so
 * the callbacks run on the test thread. Tests share process state through environment variables,
 * PlayerPrefs and DataCache. Several tests call Reset or dispose the server partway through to
 * check what survives a restart or a lost connection. Dispose fails the test on any engine error,
 * then stops the server and restores the environment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PeldeLix.API;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;
using PeldeLix.Module.Language;
using PeldeLix.Module.PatternSpawner;
using PeldeLix.Module.Rank;
using PeldeLix.Module.ShopOnline;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>The online modules against the game's server, started for each test on a free port.</summary>
public class OnlineTests : GameTest, IDisposable
{
    /// <summary>
    /// Owned by this test; some tests dispose it early so that later calls get no answer.
    /// </summary>
    readonly GameServer.Server server;
    /// <summary>
    /// Read at construction so that Dispose can restore whatever LANGUAGE held before a test
    /// changed it.
    /// </summary>
    readonly string language = Environment.GetEnvironmentVariable("LANGUAGE");

    public OnlineTests()
    {
        // Port 0 lets the system pick a free port; the probe is stopped right away so the server
        // can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new GameServer.Server(port);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
    }

    void IDisposable.Dispose()
    {
        // Checked first, while Engine.Errors still holds whatever the test produced.
        Assert.Empty(Engine.Errors);
        server.Dispose();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        Environment.SetEnvironmentVariable("LANGUAGE", language);
        // Calls the base class's own Dispose; an explicit interface method can't be reached by its
        // simple name, so this call is not recursive.
        Dispose();
    }

    /// <summary>Runs frames until the promise settles on the main loop; its value, or its error thrown.</summary>
    static T Wait<T>(IPromise<T> promise)
    {
        // thread stays 0 until either callback runs, which both ends the loop and records the
        // thread the promise settled on.
        T value = default(T);
        Exception error = null;
        int thread = 0;
        promise.Then(v => { value = v; thread = Environment.CurrentManagedThreadId; })
            .Catch(e => { error = e; thread = Environment.CurrentManagedThreadId; });
        // At most 2000 frames with 2 ms sleeps between them, a few seconds in all, so a promise
        // that never settles fails the assertion below instead of hanging.
        for (int i = 0; thread == 0 && i < 2000; i++) { Engine.Step(); Thread.Sleep(2); }
        // Managed thread ids are positive, so this also fails when the loop ran out with thread
        // still 0.
        Assert.Equal(Environment.CurrentManagedThreadId, thread);
        // Rethrown on the test thread so that Rejection can read its message.
        if (error != null) throw error;
        return value;
    }

    static void Until(Func<bool> condition)
    {
        // Same frame budget as Wait; the condition is checked once more after the loop, so a
        // timeout fails the test.
        for (int i = 0; !condition() && i < 2000; i++) { Engine.Step(); Thread.Sleep(2); }
        Assert.True(condition());
    }

    /// <summary>
    /// Returns the rejection's message, and fails if the promise resolves instead.
    /// </summary>
    static string Rejection<T>(IPromise<T> promise) => Assert.ThrowsAny<Exception>(() => Wait(promise)).Message;

    /// <summary>
    /// Tests switch players with this between sends; the rankings below treat each id as a separate
    /// player.
    /// </summary>
    static void SetPlayerId(string player) => PlayerPrefs.SetString("PeldeLixPlayerId", player);

    [Fact]
    public void RequestPostsTheBodyAndRejectsAnErrorAnswerOrNoAnswer()
    {
        var body = new JSONObject();
        body.Add("category_id", "copters");
        body.Add("product_id", "gold");
        // The answer is read through Data; the gold copter costs 500.
        Assert.Equal(500, Wait(Request.Post("/shop/product/get/one", body)).Data["product"]["price"].AsInt);
        // Adding the same key again replaces its value, as the rejection naming product none
        // shows.
        body.Add("product_id", "none");
        Assert.Equal("No product none in copters.", Rejection(Request.Post("/shop/product/get/one", body)));
        // With the server gone the request gets no answer and must reject; its message isn't
        // checked.
        server.Dispose();
        Rejection(Request.Post("/shop/product/get/all"));
    }

    [Fact]
    public void ScoresAreSentWithTheirKeyAndRankedWithThePlayersOwn()
    {
        // Player a scores 300 and player b scores 100 on level 2; b stays the current player for
        // the rest of the test.
        SetPlayerId("a");
        Wait(Ranks.Send(300, 2));
        SetPlayerId("b");
        Wait(Ranks.Send(100, 2));
        RankResponse global = Wait(Ranks.GetGlobalRanks(2));
        Assert.Equal(new[] { 300, 100 }, global.RankList.Select(r => r.score));
        Assert.Equal(new[] { 1, 2 }, global.RankList.Select(r => r.position));
        Assert.Equal(2, global.MyRank.position);
        // The friends list holds only b's own score, and the call with no level returns an empty
        // list.
        Assert.Equal(new[] { 100 }, Wait(Ranks.GetFriendsRanks(2)).RankList.Select(r => r.score));
        Assert.Empty(Wait(Ranks.GetRanks()).RankList);

        // A new score clears the cached lists, so the next fetch shows it.
        Assert.Equal(1, Wait(Ranks.Send(500, 2)).MyRank.position);
        Assert.Equal(new[] { 500, 300 }, Wait(Ranks.GetGlobalRanks(2)).RankList.Select(r => r.score));
        Assert.Equal(new[] { 500, 300 }, Wait(Ranks.GetRanks(2)).RankList.Select(r => r.score));

        // Sends a score of 900 and timestamp 1.0 with a key made by Encryption.Encrypt from 900
        // and 2.0; the server refuses it as a wrong key.
        var forged = new JSONObject();
        forged.Add("score", 900);
        forged.Add("timestamp", 1.0);
        forged.Add("scoreKey", Encryption.Encrypt(900, 2.0));
        Assert.Equal("Wrong score key.", Rejection(Request.Post("/score/send", forged)));
    }

    [Fact]
    public void RanksCacheOnlyTheFirstPageAndKeepThirtyAcrossRestarts()
    {
        // 45 players, p0 to p44, each send one score on level 1, from 1000 down to 956.
        for (int i = 0; i < 45; i++)
        {
            SetPlayerId("p" + i);
            Wait(Ranks.Send(1000 - i, 1));
        }
        List<PeldeLixRank> first = Wait(Ranks.GetGlobalRanks(1)).RankList;
        Assert.Equal(20, first.Count);
        // The next page starts after the pageIndex of the 20th entry: position 21, score 1000 - 20
        // = 980.
        PeldeLixRank next = Wait(Ranks.GetGlobalRanks(1, first[19].pageIndex)).RankList[0];
        Assert.Equal(21, next.position);
        Assert.Equal(980, next.score);

        // After Reset the first fetch holds 30 entries, not the 20 of one page.
        Reset();
        List<PeldeLixRank> cached = Wait(Ranks.GetGlobalRanks(1)).RankList;
        Assert.Equal(30, cached.Count);
        Wait(Ranks.GetGlobalRanks(1, cached[29].pageIndex));
        // With the server stopped, the first fetch still returns all 45 entries fetched so far,
        // but a further page can't be loaded.
        server.Dispose();
        Assert.Equal(45, Wait(Ranks.GetGlobalRanks(1)).RankList.Count);
        Rejection(Ranks.GetGlobalRanks(1, "45"));
        Reset();
        // A second restart keeps only 30: Range(971, 30) reversed runs from 1000 down to 971, the
        // best 30 of the 45.
        Assert.Equal(Enumerable.Range(971, 30).Reverse(), Wait(Ranks.GetGlobalRanks(1)).RankList.Select(r => r.score));
    }

    [Fact]
    public void ShopListsSellsActivatesAndUsesProducts()
    {
        // Categories come back as copters then boosts; red is the first copter and shield the
        // first boost.
        Dictionary<string, List<Product>> all = Wait(ShopAPI.GetAllProducts<Product>(true));
        Assert.Equal(new[] { "copters", "boosts" }, all.Keys);
        Product red = all["copters"][0], shield = all["boosts"][0];
        Assert.Equal("gold", Wait(ShopAPI.GetOneProduct<Product>("copters", "gold")).ProductId);
        Assert.Equal(2, Wait(ShopAPI.GetCategory<Product>("copters")).Count);
        // Only gold is listed at level 2 of copters, and red can't be activated before it is
        // bought.
        Assert.Equal("gold", Wait(ShopAPI.GetCategoryLevel<Product>("copters", 2)).Single().ProductId);
        Assert.Equal("Product not owned.", Rejection(ShopAPI.ActivateProduct(red)));

        // paid reports the charge: 200 for red with Money and 2, and 3 for shield with Premium and
        // 3.
        Assert.Equal(200, Wait(ShopAPI.BuyProduct(red, TRANSACTION_TYPE.Money, 2)).Data["paid"].AsInt);
        Assert.Equal(3, Wait(ShopAPI.BuyProduct(shield, TRANSACTION_TYPE.Premium, 3)).Data["paid"].AsInt);
        Wait(ShopAPI.ActivateProduct(red));
        Assert.Equal("red", Wait(ShopAPI.GetMineCategoryActivated<Product>("copters")).Single().ProductId);
        // red can be used twice and the third use is rejected; after that no copter is owned,
        // while boosts still are.
        Wait(ShopAPI.UseProduct(red));
        Wait(ShopAPI.UseProduct(red));
        Rejection(ShopAPI.UseProduct(red));
        Assert.Empty(Wait(ShopAPI.GetMineCategory<Product>("copters")));
        Assert.Equal(new[] { "boosts" }, Wait(ShopAPI.GetMine<Product>()).Keys);
        // The list with ownership is kept three hours, so it still shows nothing owned.
        Assert.Equal(0, Wait(ShopAPI.GetAllProducts<Product>(true))["boosts"][0].ToJSON()["owned"].AsInt);
    }

    /// <summary>
    /// A second product type: ShopManager&lt;Skin&gt; is a closed generic type separate from
    /// ShopManager&lt;Product&gt;, with its own static Instance.
    /// </summary>
    class Skin : Product { }

    [Fact]
    public void ShopManagerLoadsProductsClearingOldBundlesAndPreloadsBundles()
    {
        // An older cached asset version makes the first Init clear the bundle cache once.
        DataCache.CacheValue("0.9", "AssetVersion");
        ShopManager<Product>.Init();
        Until(() => ShopManager<Product>.Instance.isReady);
        Assert.Equal(1, Caching.clearCount);
        var bundles = Wait(ShopManager<Product>.Instance.PreloadAllAssetBundles());
        // Preloading returns the bundles of every product, copters first, in this order.
        Assert.Equal(new[] { "copter-red", "copter-gold", "boost-shield" }, bundles.Select(b => b.name));

        // The second manager's Init doesn't clear the cache again, so clearCount stays at 1.
        ShopManager<Skin>.Init();
        Until(() => ShopManager<Skin>.Instance.isReady);
        Assert.Equal(1, Caching.clearCount);
    }

    [Fact]
    public void TranslationsComeFromTheServerOrElseFromTheBundledFile()
    {
        // Restored from the language field in Dispose.
        Environment.SetEnvironmentVariable("LANGUAGE", "fr_FR");
        LocalizedTranslate.Init("/translations", "Translation.json");
        Until(() => LocalizedTranslate.GetLocalized("play") == "Jouer");
        // A Text label and a TextMesh label; the mesh label inserts defaultValue 5 into the coins
        // translation.
        var text = new GameObject("Label").AddComponent<Text>().gameObject.AddComponent<LocalizedTextBehaviour>();
        text.LocalizedKey = "play";
        var mesh = new GameObject("Price").AddComponent<TextMesh>().gameObject.AddComponent<LocalizedTextBehaviour>();
        mesh.LocalizedKey = "coins";
        mesh.usesValue = true;
        mesh.defaultValue = "5";
        // One frame lets both behaviours write their text.
        Engine.Step();
        Assert.Equal("Jouer", text.GetComponent<Text>().text);
        Assert.Equal("5 pièces", mesh.GetComponent<TextMesh>().text);

        // A bundled Translation.json with its own French word shows which source each run used;
        // the finally block deletes it so that no other test sees it.
        string file = Path.Combine(Application.streamingAssetsPath, "Translation.json");
        Directory.CreateDirectory(Application.streamingAssetsPath);
        File.WriteAllText(file, "{\"play\": {\"en\": \"Play\", \"fr\": \"Jouer (fichier)\"}}");
        try
        {
            Reset();
            // A server path that returns no translations falls back to the file.
            LocalizedTranslate.Init("/nowhere", "Translation.json");
            Until(() => LocalizedTranslate.GetLocalized("play") == "Jouer (fichier)");
            // The lookup tried the server again; its answer lands before the next run starts.
            Thread.Sleep(100);
            Reset();
            // With a null path the file is read, and the word is available right after Init, with
            // no frames stepped.
            LocalizedTranslate.Init(null, "Translation.json");
            Assert.Equal("Jouer (fichier)", LocalizedTranslate.GetLocalized("play"));
        }
        finally
        {
            File.Delete(file);
        }
        Reset();
        // With no file and no translations from the server, Init only logs that it can't find the
        // file.
        var log = new StringWriter();
        Engine.Log = log;
        LocalizedTranslate.Init("/nowhere");
        Until(() => log.ToString().Contains("Cannot find Translation.json"));
    }

    [Fact]
    public void WordsFallBackToEnglishAndUnknownKeysToThemselves()
    {
        // German has play but not shop; shop falls back to English, and an unknown key comes back
        // unchanged.
        Environment.SetEnvironmentVariable("LANGUAGE", "de_DE");
        LocalizedTranslate.Init("/translations");
        Until(() => LocalizedTranslate.GetLocalized("play") == "Spielen");
        Assert.Equal("Shop", LocalizedTranslate.GetLocalized("shop"));
        Assert.Equal("missing", LocalizedTranslate.GetLocalized("missing"));
    }

    /// <summary>
    /// A law whose only difficulty has weight 1, with MaxValue set to maxValue.
    /// </summary>
    static ProbabilitiesDefinition Law(float maxValue, int difficulty) => new ProbabilitiesDefinition
    {
        MaxValue = maxValue,
        Probabilities = new List<ProbabiltyDefinition> { new ProbabiltyDefinition { Difficulty = difficulty, Weight = 1 } }
    };

    /// <summary>
    /// An object on the x-axis at x, tagged so that End markers can be found by tag.
    /// </summary>
    static GameObject Marker(string name, float x, string tag = "Untagged")
    {
        var marker = new GameObject(name);
        marker.tag = tag;
        marker.transform.position = new Vector3(x, 0, 0);
        return marker;
    }

    [Fact]
    public void PatternsLoadAtTheEndMarkerByTheirLawsDifficulty()
    {
        // Track ends at x 5; the Easy pattern has a Block at 1 and its own End at 10.
        Engine.RegisterScene("Track", 50, () => Marker("End", 5, "End"));
        Engine.RegisterScene("Easy", 51, () => { Marker("Block", 1); Marker("End", 10, "End"); });
        SceneManager.LoadScene("Track");
        Engine.Step();
        // One pattern level, difficulty 1 with the Easy scene, and two laws: difficulty 1 with
        // MaxValue 10 and difficulty 2 with MaxValue 100.
        var spawner = new GameObject("Spawner").AddComponent<PatternSpawerManager>();
        spawner.patterns = ScriptableObject.CreateInstance<PatternLister>();
        spawner.patterns.Levels = new List<PatternLevelList> { new PatternLevelList { Difficulty = 1, Patterns = new List<SceneField> { Assets.Scene("Easy") } } };
        spawner.firstLaw = new FirstLaw { DifficultyLevels = new List<ProbabilitiesDefinition> { Law(10, 1), Law(100, 2) } };

        // Spawning at 0 shifts the pattern by the Track end's x: Block 1 + 5 = 6 and End 10 + 5 =
        // 15, and only one object tagged End remains.
        Assert.True(Wait(spawner.SpawnFirstLawPattern(0)));
        Assert.Equal(new Vector3(6, 0, 0), GameObject.Find("Block").transform.position);
        Assert.Equal(15, GameObject.FindGameObjectsWithTag("End").Single().transform.position.x);
        // At 50, past the first law's MaxValue of 10, the spawn finds no pattern and rejects.
        Assert.Equal("No Pattern founded.", Rejection(spawner.SpawnFirstLawPattern(50)));

        // Each difficulty is drawn as often as its weight says, and a zero weight never.
        var weighted = Law(0, 1);
        // Difficulty 3 is inserted first with Weight left at its default, and all 20 draws give
        // difficulty 1.
        weighted.Probabilities.Insert(0, new ProbabiltyDefinition { Difficulty = 3 });
        Assert.All(Enumerable.Range(0, 20), i => Assert.Equal(1, weighted.GetRandomDifficulty()));
    }
}
