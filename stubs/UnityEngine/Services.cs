// Stand-ins for Unity's services: Unity Ads (UnityEngine.Advertisements), Unity IAP
// (UnityEngine.Purchasing) and Unity Analytics (UnityEngine.Analytics). Ads are ready once
// initialised and a shown ad ends as watched unless a test says otherwise. The store answers
// unpaid: a purchase fails and a restore finds nothing, unless a test's own call makes it pay.
// Analytics keep each event and print it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        /// <summary>Stand-in: how the next ads shown end (a test may make them skipped or failed).</summary>
        public static ShowResult nextResult = ShowResult.Finished;
        /// <summary>Stand-in: the placements shown, in order.</summary>
        public static List<string> shown = new List<string>();

        public static void Initialize(string gameId, bool testMode = false) { isInitialized = true; }
        public static bool IsReady(string placementId = null) => isInitialized;
        public static void Show() { Show(null, null); }

        public static void Show(string placementId, ShowOptions options)
        {
            if (!isInitialized) { options?.resultCallback?.Invoke(ShowResult.Failed); return; }
            shown.Add(placementId ?? "video");
            Engine.Print("Ad shown: " + (placementId ?? "video") + " (" + nextResult + ")");
            options?.resultCallback?.Invoke(nextResult);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition { public string id; public ProductType type; }

    public class Product { public ProductDefinition definition; }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>Stand-in: every event sent, with its values.</summary>
        public static List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Engine.Print("Analytics: " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value))));
            return AnalyticsResult.Ok;
        }
    }
}
