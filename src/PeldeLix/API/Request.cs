using System;
using RSG;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;

namespace PeldeLix.API
{
	public static class Request
	{
		public static IPromise<APIResponse> Post(string route, JSONObject body = null)
		{
			throw new NotImplementedException();
		}
	}
}
