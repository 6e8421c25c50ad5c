using System;
using RSG;
using PeldeLix.Libs.JSON;

namespace PeldeLix.Tools.NET
{
	public static class WebRequest
	{
		public static IPromise<JSONNode> PostRequest(string route)
		{
			throw new NotImplementedException();
		}
	}
}
