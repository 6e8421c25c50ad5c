/*
 * An ordered JSON object. A list keeps the key order for writing while a dictionary holds the
 * values for lookup, so both must change together.
 */
using System.Collections.Generic;
using System.Linq;

namespace PeldeLix.Libs.JSON
{
	/// <summary>
	/// Keys keep the order they were added in; setting a key adds or replaces it.
	/// </summary>
	public class JSONObject : JSONNode
	{
		private readonly List<string> keys = new List<string>();
		private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				return values.TryGetValue(key, out node) ? node : null;
			}
			set
			{
				// Only a new key joins the order list; replacing a value keeps its place, and a
				// null value is stored and written as null.
				if (!values.ContainsKey(key))
					keys.Add(key);
				values[key] = value;
			}
		}

		public IEnumerable<string> Keys { get { return keys.ToList(); } }

		public bool Has(string key)
		{
			return values.ContainsKey(key);
		}

		public void Add(string key, JSONNode value)
		{
			this[key] = value;
		}

		public override string ToString()
		{
			return "{" + string.Join(",", keys.Select(k => Quote(k) + ":" + Write(values[k]))) + "}";
		}
	}
}
