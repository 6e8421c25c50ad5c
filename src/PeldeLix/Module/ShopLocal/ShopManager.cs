using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace PeldeLix.Module.ShopLocal
{
	/// <summary>
	/// The shop: its items, their tiles, the selected item and the unlocked count.
	/// </summary>
	public class ShopManager : MonoBehaviour
	{
		public static string UnlockedItemNotification = "UnlockedItemNotification";
		public static string selectedKey = "SelectedShopItem";
		public static string scrollviewStartingPageIndex = "ShopStartingPage";

		public static ShopManager Instance { get; private set; }

		public List<ShopItem> shopItems;
		public List<InAppPurchase> inAppPurchases;
		public ShopItem playersItem { get; set; }
		public int nbUnlocked { get; set; }
		public int newItemsToSee { get; set; }
		public HorizontalScrollSnap scrollView { get; private set; }
		public IEnumerable<ShopItemUI> shopItemsUI { get { throw new NotImplementedException(); } }

		protected void Start()
		{
			throw new NotImplementedException();
		}

		public void SetScrollView(HorizontalScrollSnap scrollView)
		{
			throw new NotImplementedException();
		}

		public void SetSkinsUnlockedText(Text text)
		{
			throw new NotImplementedException();
		}

		public void updateAllAchievements()
		{
			throw new NotImplementedException();
		}

		public void updateUnlockedBar()
		{
			throw new NotImplementedException();
		}

		public void UpdateShopUI()
		{
			throw new NotImplementedException();
		}

		public virtual void UpdateSelectedItemUI(ShopItem item)
		{
		}

		public virtual void UpdateShopNewItemFeedback(bool active)
		{
		}
	}
}
