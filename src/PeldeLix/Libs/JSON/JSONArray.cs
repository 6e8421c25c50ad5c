/*
 * An ordered JSON list. Children hands back a copy, so callers can't change the array through it,
 * and ToString writes null items as null.
 */
using System.Collections.Generic;
using System.Linq;

namespace PeldeLix.Libs.JSON
{
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> items = new List<JSONNode>();

		public IEnumerable<JSONNode> Children { get { return items.ToList(); } }

		public int Count { get { return items.Count; } }

		public void Add(JSONNode item)
		{
			items.Add(item);
		}

		public override string ToString()
		{
			return "[" + string.Join(",", items.Select(Write)) + "]";
		}
	}
}
