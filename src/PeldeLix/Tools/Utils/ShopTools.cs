/*
 * Helpers for shop screens: opening a link, and telling whether a tile is active and on the
 * current page of each HorizontalScrollSnap above it.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace PeldeLix.Tools.Utils
{
	public static class ShopTools
	{
		public static void openURL(string url) {
			Application.OpenURL(url);
		}

		/// <summary>
		/// Shown on screen: active, and on the page its scroll views show.
		/// </summary>
		public static bool IsFullyVisible(RectTransform rectTransform) {
			if (!rectTransform.gameObject.activeInHierarchy)
				return false;
			for (Transform t = rectTransform; t.parent != null; t = t.parent) {
				var scrollView = t.parent.GetComponent<HorizontalScrollSnap>();
				if (scrollView == null)
					continue;
				int page = Array.IndexOf(scrollView.ChildObjects, t.gameObject);
				// A parent that is not among the scroll view's ChildObjects gives index -1 and
				// does not hide the tile.
				if (page >= 0 && page != scrollView._currentPage)
					return false;
			}
			return true;
		}
	}
}
