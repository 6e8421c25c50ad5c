using System;
using System.Net.Http;
using System.Text;
using RSG;
using PeldeLix.Libs.JSON;
using PeldeLix.Tools.Unity;
using UnityEngine;

namespace PeldeLix.Tools.NET
{
	/// <summary>
	/// Posts JSON to the game's server, found through the GAME_SERVER_URL setting. The promise
	/// settles on the main loop: it resolves with the answer's JSON, or rejects on an error answer
	/// (with the server's message) or no answer.
	/// </summary>
	public static class WebRequest
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		public static IPromise<JSONNode> PostRequest(string route, JSONObject body = null)
		{
			MainThreadExecutor.initUnityThread();
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server))
				return Promise<JSONNode>.Rejected(new Exception("GAME_SERVER_URL is not set."));
			HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, server.TrimEnd('/') + route);
			message.Content = new StringContent((body ?? new JSONObject()).ToString(), Encoding.UTF8, "application/json");
			message.Headers.Add("Player", PlayerId());
			Promise<JSONNode> promise = new Promise<JSONNode>();
			Send(message, promise);
			return promise;
		}

		/// <summary>
		/// The player's id for the server, made on first use and kept on the device.
		/// </summary>
		static string PlayerId()
		{
			string id = PlayerPrefs.GetString("PeldeLixPlayerId");
			if (id == string.Empty)
			{
				id = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString("PeldeLixPlayerId", id);
			}
			return id;
		}

		static async void Send(HttpRequestMessage message, Promise<JSONNode> promise)
		{
			JSONNode answer = null;
			Exception error = null;
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(message))
				{
					answer = JSONNode.Parse(await response.Content.ReadAsStringAsync());
					if (!response.IsSuccessStatusCode)
						error = new Exception(answer != null && answer["message"] != null ? (string)answer["message"] : "HTTP " + (int)response.StatusCode);
					else if (answer == null)
						error = new Exception("The server's answer is not JSON.");
				}
			}
			catch (Exception e)
			{
				error = e;
			}
			MainThreadExecutor.executeInUpdate(() =>
			{
				if (error != null)
					promise.Reject(error);
				else
					promise.Resolve(answer);
			});
		}
	}
}
