/*
 * Shop entry for a copter skin that adds analytics reports to the base ShopItem hooks for
 * selection, unlock and watched rewarded ads, calling the base behaviour first each time.
 */
using System.Collections.Generic;
using UnityEngine;
using PeldeLix.Module.ShopLocal;
using PeldeLix.Module.Invoke;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "ShopCopter", order = 0)]
public class ShopCopter : ShopItem {

    public override void AfterSelected() {
        base.AfterSelected();
        GameManager.Instance.analyticsManager.SelectCopter(this);
    }

    public override void AfterUnlock() {
        base.AfterUnlock();
        GameManager.Instance.analyticsManager.SkinUnlock(this);
        Debug.LogError("aaaaaa");
    }

    protected override void afterWatchedRewarded(int remainingBeforeWatching) {
        base.afterWatchedRewarded(remainingBeforeWatching);
        Dictionary<string, object> values = new Dictionary<string, object>();
        values.Add("Copter", name);
        // Reports the count left after this view, e.g. 3 remaining before watching is sent as 2.
        values.Add("Remaining", remainingBeforeWatching - 1);
        GameManager.Instance.analyticsManager.printRewarded("Shop", values);
        Debug.LogError("bbbbb");
    }

    public override void afterMarkedToUnlock() {
        base.afterMarkedToUnlock();
    }

    public override void PlayUnlock(bool updateMarker = true) {
        base.PlayUnlock(updateMarker);
    }
}
