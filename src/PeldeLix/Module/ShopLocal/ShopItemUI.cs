using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace PeldeLix.Module.ShopLocal
{
	/// <summary>
	/// A shop item's tile: its image, a lock or a selection frame, what is left to unlock it (ads
	/// to watch, achievement progress, the pack's price, shown under the lock) and a "new" badge
	/// while its unlock waits to be seen.
	/// </summary>
	public class ShopItemUI : MonoBehaviour
	{
		public ShopItem shopItem;
		public Image itemImage;
		public GameObject lockedObject;
		public GameObject selectedObject;
		public GameObject newBadge;
		public Text remainingRewardedText;
		public Image progressImage;
		public Text PremiumPackPriceText;

		private bool marked;

		public bool markedToPlayUnlock {
			get { return marked; }
			set {
				marked = value;
				newBadge.SetActive(value);
			}
		}

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>
		/// The index of the scroll view page that holds the tile.
		/// </summary>
		public int getPage() {
			for (Transform t = transform; t.parent != null; t = t.parent) {
				var scrollView = t.parent.GetComponent<HorizontalScrollSnap>();
				if (scrollView != null)
					return Mathf.Max(0, Array.IndexOf(scrollView.ChildObjects, t.gameObject));
			}
			return 0;
		}

		public void UpdateUI() {
			itemImage.sprite = shopItem.itemImages[0];
			if (remainingRewardedText != null)
				remainingRewardedText.text = "X" + shopItem.getRemainingRewarded();
			if (progressImage != null)
				progressImage.fillAmount = shopItem.achievement.getPercentageOfProgression();
			if (PremiumPackPriceText != null)
				PremiumPackPriceText.text = shopItem.priceText;
			if (!shopItem.isUnlocked())
				setUIType(ShopItemUIType.Locked);
			else
				setUIType(ShopManager.Instance.playersItem == shopItem ? ShopItemUIType.Select : ShopItemUIType.Unlocked);
		}

		public void setUIType(ShopItemUIType type) {
			lockedObject.SetActive(type == ShopItemUIType.Locked);
			selectedObject.SetActive(type == ShopItemUIType.Select);
		}
	}
}
