/*
 * Holds one key's translations as a map from language code to text, built from a JSON object whose
 * values are each cast to string. Looking up a missing language returns the "en" entry instead,
 * which must exist or the indexer throws.
 */
using System;
using System.Collections.Generic;
using PeldeLix.Libs.JSON;

namespace PeldeLix.Module.Language
{
	public class WordTranslation : JSONBasedClass
	{
		Dictionary<string, string> translations;

		public WordTranslation(JSONObject json)
		{
			Init(json);
		}

		public string TryGetTranslation(string key)
		{
			string translation;
			if (translations.TryGetValue(key, out translation))
				return translation;
			return translations["en"];
		}

		public void Init(JSONObject json)
		{
			translations = new Dictionary<string, string>();
			foreach(string k in json.Keys)
			{
				// A repeated language key in the JSON would make Add throw.
				translations.Add(k, (string)json[k]);
			}
		}

		public JSONObject ToJSON()
		{
			throw new NotSupportedException();
		}

		public string GetPageIndex(string pageIndexKey)
		{
			throw new NotSupportedException();
		}

		public override string ToString()
		{
			string value = string.Empty;
			// For example, {"en":"Hi","fr":"Salut"} gives "{en, Hi} {fr, Salut} ", with a trailing
			// space.
			foreach (KeyValuePair<string, string> kv in translations)
				value += "{" + kv.Key + ", " +kv.Value + "} ";
			return value;
		}
	}
}
