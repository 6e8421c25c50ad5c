using System;
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Module.ShopLocal
{
	/// <summary>
	/// A shop item's tile.
	/// </summary>
	public class ShopItemUI : MonoBehaviour
	{
		public ShopItem shopItem;
		public Text PremiumPackPriceText;
		public bool markedToPlayUnlock { get; set; }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public int getPage()
		{
			throw new NotImplementedException();
		}

		public void UpdateUI()
		{
			throw new NotImplementedException();
		}

		public void setUIType(ShopItemUIType type)
		{
			throw new NotImplementedException();
		}
	}
}
