using System;
using UnityEngine;

namespace PeldeLix.Tools.Utils
{
	public static class ShopTools
	{
		public static void openURL(string url)
		{
			throw new NotImplementedException();
		}

		public static bool IsFullyVisible(RectTransform rectTransform)
		{
			throw new NotImplementedException();
		}
	}
}
