using UnityEngine;
using System.Collections.Generic;
using System.IO;
using RSG;
using PeldeLix.Libs.JSON;
using PeldeLix.Tools.NET;
using PeldeLix.API.NET;

namespace PeldeLix.Module.Language
{
	/// <summary>
	/// Main class to responsible of translate text tag.
	/// Singleton
	/// </summary>
	public class LocalizedTranslate
	{
		private static LocalizedTranslate _instance;
		private Dictionary<string, WordTranslation> translates;
		private bool backfailed;
		private string routeToBack;

		/// <summary>
		/// Initializes an instance of the <see cref="LocalizedTranslate"/> class.
		/// Read JSON file in streaming asset folder or on the back.
		/// </summary>
		/// <param name="path">Path.</param>
		private LocalizedTranslate(string route, string path)
		{
			routeToBack = route;
			translates = new Dictionary<string, WordTranslation>();
			// The remote source is tried first; the bundled file is read only when that request
			// fails or is rejected, and the remote source is tried again on later lookups.
			LoadBack(route).Catch((err) =>
			{
				backfailed = true;
				LoadLocalFile(path);
			}).Catch((err) =>
			{
				Debug.LogError(err.Message);
			});
		}

		public static LocalizedTranslate Init(string route, string path = null)
		{
			// Returns null when nothing exists yet and no source was given. Later calls return the
			// existing instance and ignore their arguments.
			if (_instance == null && route == null && path == null)
				return null;
			if (_instance == null)
				_instance = new LocalizedTranslate(route, path);
			return _instance;
		}

		public static string GetLocalized(string key, string language = null)
		{
			if (_instance == null)
				throw new System.Exception("LocalizedTranslate not initialized.");
			if (language == null)
				language = LanguageConverter.GetSystemLanguageFormated();
			// Retries the remote source on each lookup while backfailed is set; the promise is not
			// awaited, so this lookup still uses the current data.
			if (_instance.backfailed)
				_instance.LoadBack(_instance.routeToBack);
			WordTranslation translation;
			if (_instance.translates.TryGetValue(key, out translation))
				return translation.TryGetTranslation(language);
			// Unknown keys are returned as-is, so a missing entry shows its key on screen.
			return key;
		}

		public static bool isInitialized()
		{
			return _instance != null;
		}

		private void LoadLocalFile(string path)
		{
			string filePath = Application.streamingAssetsPath + "/" + path;
			if (!File.Exists(filePath))
				throw new System.Exception("Cannot find Translation.json in StreamingAssets folder.");

			JSONNode node = JSONNode.Parse(File.ReadAllText(filePath));

			if (node == null)
				throw new System.Exception("Invalid Path.");

			FillDictionary(node.AsObject);
		}

		private IPromise<APIResponse> LoadBack(string route = null)
		{
			if (route == null)
				return Promise<APIResponse>.Rejected(new System.Exception("Route null."));
			return WebRequest.PostRequest(route).Then((JSONNode jsnode) =>
			{
				APIResponse response = new APIResponse(jsnode.AsObject);
				backfailed = false;
				FillDictionary(response.Data);
				return response;
			});
		}

		private void FillDictionary(JSONObject js)
		{
			// Each load replaces the whole table rather than merging into it.
			translates.Clear();
			foreach (string k in js.Keys)
			{
				// Add throws on a duplicate key.
				translates.Add(k, new WordTranslation(js[k].AsObject));
			}
		}
	}
}
