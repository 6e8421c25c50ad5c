/*
 * Specializes the shop module with empty UI hooks and, after base startup, reports every
 * item-unlocked notification to the game center manager as a copter unlock.
 */
using UnityEngine;
using PeldeLix.Module.ShopLocal;
using PeldeLix.Module.Display;
using PeldeLix.Module.Notification;

public class ShopManager : PeldeLix.Module.ShopLocal.ShopManager
{
    public override void UpdateSelectedItemUI(ShopItem sc)
    {
    }

    public override void UpdateShopNewItemFeedback(bool active)
    {
    }

    void Start()
    {
		base.Start();
        NotificationCenter.Default.Subscribe<ShopItem>(UnlockedItemNotification, (ShopItem item) => {
				GameManager.Instance.gameCenterManager.UnlockedCopter();
			});
		
    }
}
