/*
 * Unit tests for the core helpers, each on a fresh run set up by the base class: JSON parsing and
 * writing, the value cache with its expiry, timed sequences and counters driven by the engine
 * loop, promise callbacks moved onto the main loop, object pooling and version patches. Several
 * tests call Reset between writing and reading, so cached values must come back from saved data
 * rather than memory. Timing tests move time forward only through Engine.Run and Engine.Step, so
 * their outcome depends on how much each call advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Easings;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;
using PeldeLix.Module.Patching;
using PeldeLix.Module.Pooling;
using PeldeLix.Module.Rank;
using PeldeLix.Tools.Extensions;
using RSG;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class CoreTests : GameTest
{
    /// <summary>
    /// A minimal JSONBasedClass whose whole state is its id, used to check that a listed dictionary
    /// is rebuilt from its saved JSON.
    /// </summary>
    class Item : JSONBasedClass
    {
        public string id;
        public void Init(JSONObject json) { id = json["id"]; }
        public JSONObject ToJSON() { var j = new JSONObject(); j.Add("id", id); return j; }
    }

    [Fact]
    public void JsonWritesTextThatReadsBackToTheSameValues()
    {
        // The input mixes a decimal, an exponent, an escaped quote, newline and unicode character,
        // both booleans, null and an empty object, so one round trip through ToString checks each
        // of these value kinds.
        var node = JSONNode.Parse("{\"a\": [1, 2.5, -3e2], \"s\": \"q\\\"\\n\\u00e9\", \"t\": true, \"f\": false, \"n\": null, \"o\": {}}");
        var again = JSONNode.Parse(node.ToString());
        Assert.Equal(node.ToString(), again.ToString());
        Assert.Equal(-300, (int)new List<JSONNode>(again["a"].AsArray.Children)[2]);
        Assert.Equal("q\"\né", (string)again["s"]);
        Assert.True(again["t"].AsBool);
        Assert.Null(again["n"]);
        // A value missing after a colon makes Parse return null instead of a node.
        Assert.Null(JSONNode.Parse("{\"a\": }"));
    }

    [Fact]
    public void JsonMissingKeyIsNullAndReadsAsZero()
    {
        var json = new JSONObject();
        Assert.Null(json["missing"]);
        Assert.False(json.Has("missing"));
        // The missing key gives a null node, and the implicit int conversion turns it into 0.
        int n = json["missing"];
        Assert.Equal(0, n);
        json["k"] = new JSONNumber(1);
        json["k"] = new JSONNumber(2);
        Assert.Equal(new[] { "k" }, json.Keys);
        Assert.Equal(2, json["k"].AsInt);
    }

    [Fact]
    public void DataCacheKeepsValuesAcrossARestart()
    {
        DataCache.CacheValue(7, "int");
        DataCache.CacheValue("text", "string");
        DataCache.CacheValue(true, "bool");
        var json = new JSONObject();
        json.Add("x", 1);
        DataCache.CacheJSONObject(json, "json");
        // Reset drops everything in memory but keeps the data folder, so the reads below have to
        // come from saved data.
        Reset();
        Assert.Equal(7, DataCache.GetInt("int", 0));
        Assert.Equal("text", DataCache.GetString("string"));
        Assert.True(DataCache.GetBool("bool", false));
        Assert.Equal(1, DataCache.GetJSONObject("json")["x"].AsInt);
        Assert.Equal(new[] { "int", "string", "bool", "json" }, DataCache.getAllKeys());
        Assert.Equal(3, DataCache.GetInt("missing", 3));
        Assert.Null(DataCache.GetJSONObject("missing"));
    }

    [Fact]
    public void DataCacheEntriesExpireUnlessTheirLifetimeIsMinusOne()
    {
        DataCache.CacheValue(1, "short", 1000, TIME_UNIT.Milliseconds);
        DataCache.CacheValue(2, "forever", -1, TIME_UNIT.Milliseconds);
        DataCache.CacheValue(3, "day", 1, TIME_UNIT.Days);
        Assert.Equal(1, DataCache.GetInt("short", 0));
        // 1100 ms passes the 1000 ms lifetime of 'short', so it reads as the default and leaves
        // the key list; 'forever' with -1 and 'day' with one day stay.
        Thread.Sleep(1100);
        Assert.Equal(0, DataCache.GetInt("short", 0));
        Assert.DoesNotContain("short", DataCache.getAllKeys());
        Assert.Equal(2, DataCache.GetInt("forever", 0));
        Assert.Equal(3, DataCache.GetInt("day", 0));
        DataCache.RemoveOne("day");
        Assert.Equal(0, DataCache.GetInt("day", 0));
    }

    [Fact]
    public void DataCacheKeepsListsAndListedDictionaries()
    {
        var rank = new JSONObject();
        rank.Add("user_id", "u1");
        rank.Add("username", "Ann");
        rank.Add("best_score", 12);
        rank.Add("rank", 1);
        rank.Add("page_index", "p");
        // Rank fields are stored under names such as username and best_score and read back into
        // userName and score on the rebuilt rank.
        DataCache.CacheList(new List<JSONBasedClass> { new PeldeLixRank(rank) }, "ranks", 1, TIME_UNIT.Days);
        DataCache.CacheListedDictionary(new Dictionary<string, List<Item>> { { "hats", new List<Item> { new Item { id = "a" }, new Item { id = "b" } } } }, "dict", 3, TIME_UNIT.Hours);
        Reset();
        var ranks = DataCache.GetList<PeldeLixRank>("ranks");
        Assert.Equal("Ann", ranks[0].userName);
        Assert.Equal(12, ranks[0].score);
        Assert.Equal(new[] { "a", "b" }, DataCache.GetListedDictionary<Item>("dict")["hats"].ConvertAll(i => i.id));
        Assert.Null(DataCache.GetList<PeldeLixRank>("none"));
    }

    [Fact]
    public void SequenceRunsItsStepsInOrderOnScaledTime()
    {
        var log = new List<string>();
        Time.timeScale = 0.5f;
        // Timeline: 'a' runs at once inside Run; the one-second delay is scaled time, so at
        // timeScale 0.5 it takes two seconds of real time; then a frame delay holds 'c' back one
        // more step.
        Sequence.Create().AddMethod(() => log.Add("a")).AddDelay(1f).AddMethod(() => log.Add("b")).AddFrameDelay().AddMethod(() => log.Add("c")).Run();
        Assert.Equal(new[] { "a" }, log);
        Engine.Run(1.9f);
        Assert.Equal(new[] { "a" }, log);
        int frames = 0;
        // Stepping frame by frame from 1.9 seconds, 'b' must appear within 12 frames; the loop
        // gives up after 30.
        while (log.Count == 1 && frames++ < 30)
            Engine.Step();
        Assert.InRange(frames, 1, 12);
        Assert.Equal(new[] { "a", "b" }, log);
        Engine.Step();
        Assert.Equal(new[] { "a", "b", "c" }, log);
    }

    [Fact]
    public void SequenceRepeatsAndStopsBeforeItsNextStep()
    {
        int count = 0;
        var repeated = Sequence.Create().AddMethod(() => count++).AddDelay(0.1f);
        repeated.RunRepeat(3);
        Engine.Run(1f);
        Assert.Equal(3, count);
        Assert.False(repeated.IsRunning);

        bool ran = false;
        var stopped = Sequence.Create().AddDelay(0.5f).AddMethod(() => ran = true);
        stopped.Run();
        Assert.True(stopped.IsRunning);
        // StopNow during the 0.5 s delay keeps the following method from running at all.
        stopped.StopNow();
        Engine.Run(1f);
        Assert.False(ran);
        Assert.False(stopped.IsRunning);
    }

    [Fact]
    public void CountToRunsOnUnscaledTimeWithItsEasing()
    {
        Time.timeScale = 0f;
        float linear = -1, eased = -1;
        bool done = false;
        0f.CountTo(1f, 1f, v => linear = v, () => done = true);
        0f.CountTo(1f, 1f, v => eased = v, null, EasingFunctions.QuadraticEaseOut);
        Engine.Run(0.5f);
        Assert.InRange(linear, 0.45f, 0.55f);
        // QuadraticEaseOut at half time gives 1 - (1 - 0.5)² = 0.75, while linear gives about 0.5;
        // both move even though timeScale is 0, so counting uses unscaled time.
        Assert.InRange(eased, 0.7f, 0.8f);
        Assert.False(done);
        Engine.Run(0.6f);
        Assert.Equal(1f, linear);
        Assert.True(done);
        int now = 0;
        5.CountTo(9, 0, v => now = v);
        Assert.Equal(9, now);
    }

    [Fact]
    public void ThenInMainThreadRunsOnTheLoopAndPassesRejectionsToCatch()
    {
        int got = 0;
        Exception caught = null;
        var resolved = new Promise<int>();
        resolved.ThenInMainThread(v => got = v);
        resolved.Resolve(3);
        // Resolve alone does not call the callback; it runs on the next loop step.
        Assert.Equal(0, got);
        Engine.Step();
        Assert.Equal(3, got);

        var rejected = new Promise<int>();
        var error = new Exception("no");
        rejected.ThenInMainThread(v => got = v).Catch(e => caught = e);
        rejected.Reject(error);
        Engine.Step();
        Assert.Same(error, caught);

        var throwing = new Promise<int>();
        // The exception thrown inside the main-thread callback reaches CatchInMainThread, which
        // clears caught after two steps.
        throwing.ThenInMainThread(v => throw error).CatchInMainThread(e => caught = null);
        throwing.Resolve(1);
        Engine.Step(2);
        Assert.Null(caught);
    }

    [Fact]
    public void PoolGivesBackADespawnedObjectOnlyAfterAFrameAndByKey()
    {
        var prefab = Engine.NewPrefab("Bullet", null, typeof(StandardPoolObject)).GetComponent<StandardPoolObject>();
        var first = PoolingManager.Instance.Spawn(prefab, Vector3.one);
        Assert.True(first.gameObject.activeSelf);
        first.Despawn();
        Assert.False(first.gameObject.activeSelf);
        var second = PoolingManager.Instance.Spawn(prefab, Vector3.zero);
        // Within the same frame a despawned object is not handed out again, so a new one is made.
        Assert.NotSame(first, second);
        Engine.Step();
        Assert.NotSame(first, PoolingManager.Instance.Spawn(prefab, Vector3.zero, "other"));
        var again = PoolingManager.Instance.Spawn(prefab, new Vector3(2, 0, 0));
        Assert.Same(first, again);
        Assert.True(again.gameObject.activeSelf);
        Assert.Equal(new Vector3(2, 0, 0), again.transform.position);

        // Preloaded objects wait in the pool of the manager placed in the scene.
        var placed = new GameObject("ScenePool");
        // The component is added while the object is inactive, then activated; from then on the
        // new manager is the one Instance returns.
        placed.SetActive(false);
        var manager = placed.AddComponent<PoolingManager>();
        placed.SetActive(true);
        Assert.Same(manager, PoolingManager.Instance);
        manager.LoadMultiple(prefab, 2);
        // After three steps the two preloaded objects sit inactive under the placed manager, and
        // the next spawn takes one of them.
        Engine.Step(3);
        var preloaded = Engine.Objects.Where(o => o.transform.parent == placed.transform).ToList();
        Assert.Equal(2, preloaded.Count(o => !o.activeSelf));
        Assert.Contains(manager.Spawn(prefab).gameObject, preloaded);
    }

    [Fact]
    public void PatchesNewerThanTheSavedVersionRunInOrderOnce()
    {
        Engine.Version = "1.2";
        var ran = new List<string>();
        var patches = new Dictionary<string, Action> { { "1.2", () => ran.Add("1.2") }, { "0.9", () => ran.Add("0.9") }, { "1.1", () => ran.Add("1.1") } };
        PatchingApplier.RegisterPatches(patches, "1.0");
        // Patches run in ascending version order whatever the dictionary order: 0.9 is not newer
        // than the initial 1.0, while 1.1 and 1.2 are newer and not past the current 1.2; a second
        // call runs nothing.
        Assert.Equal(new[] { "1.1", "1.2" }, ran);
        PatchingApplier.RegisterPatches(patches, "1.0");
        Assert.Equal(2, ran.Count);
        Assert.Equal("1.2", DataCache.GetString("PATCH_VERSION"));

        // A first launch with no initial version remembers its own, so the next update patches.
        DataCache.RemoveOne("PATCH_VERSION");
        // With no saved and no initial version, this call runs nothing and saves 1.2; raising the
        // version to 1.3 then runs only the 1.3 patch.
        PatchingApplier.RegisterPatches(patches);
        Engine.Version = "1.3";
        patches.Add("1.3", () => ran.Add("1.3"));
        PatchingApplier.RegisterPatches(patches);
        Assert.Equal(new[] { "1.1", "1.2", "1.3" }, ran);
    }
}
