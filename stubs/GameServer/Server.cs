// Stand-in for the game's server (the PeldeLix back end), which is not here: a program of its own
// that answers, over plain HTTP on 127.0.0.1, every route the game's API client posts to (scores
// and ranks, the online shop and its asset bundles, translations). It keeps what it is sent in
// memory (scores per game, purchases, ownership, activation) and serves the products, bundles and
// translations of GameServer.json beside it.
// Start: dotnet run --project stubs/GameServer -- PORT
//
// Protocol: every route takes a JSON object (POST) and answers {"data": {...}}; an error answers
// with an HTTP error status and {"message": "..."}. The player is named by the "Player" header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public class Server : IDisposable
    {
        /// <summary>Shared with the client's PeldeLix.API.Encryption.</summary>
        const string Salt = "peldelix-score";
        const int PageSize = 20;

        readonly HttpListener listener = new HttpListener();
        readonly JsonObject data;
        /// <summary>Game, then player, then the player's best score.</summary>
        readonly Dictionary<string, Dictionary<string, int>> scores = new Dictionary<string, Dictionary<string, int>>();
        readonly Dictionary<string, string> names = new Dictionary<string, string>();
        /// <summary>Player, then "category/product", then how many the player holds.</summary>
        readonly Dictionary<string, Dictionary<string, int>> owned = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>Player, then category, then the activated product.</summary>
        readonly Dictionary<string, Dictionary<string, string>> activated = new Dictionary<string, Dictionary<string, string>>();
        readonly List<JsonObject> purchases = new List<JsonObject>();

        class Refusal : Exception
        {
            public readonly int Status;
            public Refusal(int status, string message) : base(message) { Status = status; }
        }

        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer PORT");
                return 1;
            }
            using (new Server(port))
            {
                Console.WriteLine("Game server on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        public Server(int port)
        {
            string dir = Path.GetDirectoryName(typeof(Server).Assembly.Location);
            data = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "GameServer.json"))).AsObject();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Listen);
        }

        public void Dispose() { listener.Close(); }

        async Task Listen()
        {
            while (listener.IsListening)
            {
                try { Answer(await listener.GetContextAsync()); }
                catch (Exception) { }
            }
        }

        void Answer(HttpListenerContext context)
        {
            int status = 200;
            JsonObject answer;
            try
            {
                string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JsonObject body = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text).AsObject();
                string player = context.Request.Headers["Player"] ?? "anonymous";
                lock (this)
                    answer = new JsonObject { ["data"] = Route(context.Request.Url.AbsolutePath, body, player) };
            }
            catch (Refusal r) { status = r.Status; answer = new JsonObject { ["message"] = r.Message }; }
            catch (Exception e) { status = 400; answer = new JsonObject { ["message"] = e.Message }; }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        JsonNode Route(string route, JsonObject body, string player)
        {
            string category = (string)body["category_id"];
            switch (route)
            {
                case "/score/send": return SendScore(body, player);
                // The game has no accounts, so the server knows no friendships: a player's friends
                // list holds only the player, and the mixed list (everybody and friends) is everybody.
                case "/score/get/ranks":
                case "/score/get/ranks/global": return Ranks(Game(body), player, false, (string)body["startIndex"]);
                case "/score/get/ranks/friends": return Ranks(Game(body), player, true, (string)body["startIndex"]);
                case "/shop/product/get/all": return new JsonObject { ["products"] = Categories(player, false, (c, p) => true) };
                case "/shop/product/get/all/ownership": return new JsonObject { ["products"] = Categories(player, true, (c, p) => true) };
                case "/shop/product/get/one": return new JsonObject { ["product"] = Serve(player, category, Find(body)) };
                case "/shop/product/get/category": return List(player, (c, p) => c == category);
                case "/shop/product/get/category/level":
                    int level = (int)body["level"];
                    return List(player, (c, p) => c == category && (int)p["level"] == level);
                case "/shop/product/get/mine": return new JsonObject { ["products"] = Categories(player, true, (c, p) => Owned(player, c, p) > 0) };
                case "/shop/product/get/mine/category": return List(player, (c, p) => c == category && Owned(player, c, p) > 0);
                case "/shop/product/get/mine/category/activated": return List(player, (c, p) => c == category && IsActivated(player, c, p));
                case "/shop/product/buy": return Buy(body, player);
                case "/shop/product/activate":
                    JsonObject toActivate = Find(body);
                    if (Owned(player, category, toActivate) == 0) throw new Refusal(403, "Product not owned.");
                    Of(activated, player)[category] = (string)toActivate["product_id"];
                    return new JsonObject { ["product"] = Serve(player, category, toActivate) };
                case "/shop/product/use":
                    JsonObject used = Find(body);
                    int left = Owned(player, category, used) - 1;
                    if (left < 0) throw new Refusal(403, "Product not owned.");
                    Of(owned, player)[category + "/" + (string)used["product_id"]] = left;
                    if (left == 0 && IsActivated(player, category, used)) Of(activated, player).Remove(category);
                    return new JsonObject { ["product"] = Serve(player, category, used) };
                case "/shop/asset/get":
                    string bundle = (string)body["bundle"];
                    JsonNode content = bundle == null ? null : data["bundles"][bundle];
                    if (content == null) throw new Refusal(404, "No asset bundle " + bundle + ".");
                    return new JsonObject { ["bundle"] = bundle, ["bytes"] = Convert.ToBase64String(Encoding.UTF8.GetBytes((string)content)) };
                case "/translations": return data["translations"].DeepClone();
            }
            throw new Refusal(404, "No route " + route + ".");
        }

        static Dictionary<string, V> Of<V>(Dictionary<string, Dictionary<string, V>> table, string player)
        {
            if (!table.ContainsKey(player)) table[player] = new Dictionary<string, V>();
            return table[player];
        }

        static int Game(JsonObject body) { return body["gameID"] == null ? -1 : (int)body["gameID"]; }

        static string ScoreKey(int score, double timestamp)
        {
            string text = Salt + ":" + score.ToString(System.Globalization.CultureInfo.InvariantCulture) + ":" + timestamp.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        /// <summary>Keeps the player's best score of the game; answers the first page of ranks.</summary>
        JsonNode SendScore(JsonObject body, string player)
        {
            int score = (int)body["score"];
            if ((string)body["scoreKey"] != ScoreKey(score, (double)body["timestamp"]))
                throw new Refusal(403, "Wrong score key.");
            var board = Of(scores, Game(body).ToString());
            if (!names.ContainsKey(player)) names[player] = "Player " + (names.Count + 1);
            board[player] = board.ContainsKey(player) ? Math.Max(board[player], score) : score;
            return Ranks(Game(body), player, false, null);
        }

        /// <summary>
        /// A page of ranks after startIndex (best first, no "rank": the client numbers them), each
        /// with its page_index, the startIndex of the page after it; "mine" is the player's own.
        /// </summary>
        JsonNode Ranks(int game, string player, bool friends, string startIndex)
        {
            var order = Of(scores, game.ToString()).Where(kv => !friends || kv.Key == player)
                .OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key).ToList();
            int start = startIndex == null ? 0 : int.Parse(startIndex);
            var ranks = new JsonArray();
            for (int i = start; i < order.Count && i < start + PageSize; i++)
                ranks.Add(Rank(order[i], i));
            var answer = new JsonObject { ["ranks"] = ranks };
            int mine = order.FindIndex(kv => kv.Key == player);
            if (mine >= 0)
            {
                JsonObject rank = Rank(order[mine], mine);
                rank["rank"] = mine + 1;
                answer["mine"] = rank;
            }
            return answer;
        }

        JsonObject Rank(KeyValuePair<string, int> entry, int index)
        {
            return new JsonObject { ["user_id"] = entry.Key, ["username"] = names[entry.Key], ["best_score"] = entry.Value, ["page_index"] = (index + 1).ToString() };
        }

        IEnumerable<KeyValuePair<string, JsonObject>> Products()
        {
            foreach (var category in data["products"].AsObject())
                foreach (JsonNode p in category.Value.AsArray())
                    yield return new KeyValuePair<string, JsonObject>(category.Key, p.AsObject());
        }

        JsonObject Find(JsonObject body)
        {
            string category = (string)body["category_id"], id = (string)body["product_id"];
            foreach (var p in Products())
                if (p.Key == category && (string)p.Value["product_id"] == id) return p.Value;
            throw new Refusal(404, "No product " + id + " in " + category + ".");
        }

        int Owned(string player, string category, JsonObject product)
        {
            int count;
            return Of(owned, player).TryGetValue(category + "/" + (string)product["product_id"], out count) ? count : 0;
        }

        bool IsActivated(string player, string category, JsonObject product)
        {
            string id;
            return Of(activated, player).TryGetValue(category, out id) && id == (string)product["product_id"];
        }

        /// <summary>The product as sent: its category, and the player's ownership unless left out.</summary>
        JsonObject Serve(string player, string category, JsonObject product, bool ownership = true)
        {
            JsonObject served = product.DeepClone().AsObject();
            served["category_id"] = category;
            if (ownership)
            {
                served["owned"] = Owned(player, category, product);
                served["activated"] = IsActivated(player, category, product);
            }
            return served;
        }

        JsonObject Categories(string player, bool ownership, Func<string, JsonObject, bool> filter)
        {
            var categories = new JsonObject();
            foreach (var p in Products().Where(p => filter(p.Key, p.Value)))
            {
                if (categories[p.Key] == null) categories[p.Key] = new JsonArray();
                categories[p.Key].AsArray().Add(Serve(player, p.Key, p.Value, ownership));
            }
            return categories;
        }

        JsonObject List(string player, Func<string, JsonObject, bool> filter)
        {
            return new JsonObject { ["product"] = new JsonArray(Products().Where(p => filter(p.Key, p.Value)).Select(p => (JsonNode)Serve(player, p.Key, p.Value)).ToArray()) };
        }

        /// <summary>Records the purchase and what was paid, in coins or premium, and adds the quantity.</summary>
        JsonNode Buy(JsonObject body, string player)
        {
            JsonObject product = Find(body);
            string category = (string)body["category_id"], currency = (string)body["currency"];
            int quantity = body["quantity"] == null ? 1 : (int)body["quantity"];
            if (quantity < 1) throw new Refusal(400, "Bad quantity.");
            if (currency != "coins" && currency != "premium") throw new Refusal(400, "Bad currency.");
            int paid = quantity * (int)product[currency == "coins" ? "price" : "premium_price"];
            purchases.Add(new JsonObject { ["player"] = player, ["category_id"] = category, ["product_id"] = (string)product["product_id"], ["quantity"] = quantity, ["currency"] = currency, ["paid"] = paid });
            Of(owned, player)[category + "/" + (string)product["product_id"]] = Owned(player, category, product) + quantity;
            return new JsonObject { ["product"] = Serve(player, category, product), ["currency"] = currency, ["paid"] = paid };
        }
    }
}
