using PeldeLix.Libs.JSON;

namespace PeldeLix.API.NET
{
	/// <summary>
	/// A server's answer.
	/// </summary>
	public class APIResponse
	{
		public JSONObject Data { get; private set; }

		public APIResponse(JSONObject json)
		{
			Data = json["data"].AsObject;
		}
	}
}
