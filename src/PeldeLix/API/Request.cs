using RSG;
using PeldeLix.API.NET;
using PeldeLix.Libs.JSON;
using PeldeLix.Tools.NET;

namespace PeldeLix.API
{
	/// <summary>
	/// Calls a route of the game's server with a JSON body (an empty object when none).
	/// </summary>
	public static class Request
	{
		/// <summary>
		/// Resolves on the main loop with the answer, or rejects on an error answer or no answer.
		/// </summary>
		public static IPromise<APIResponse> Post(string route, JSONObject body = null)
		{
			return WebRequest.PostRequest(route, body).Then(answer => new APIResponse(answer.AsObject));
		}
	}
}
