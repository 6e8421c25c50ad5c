/*
 * The leaf JSON values (string, number and bool), each immutable and overriding the conversions it
 * can answer.
 */
using System.Globalization;

namespace PeldeLix.Libs.JSON
{
	public class JSONString : JSONNode
	{
		private readonly string value;

		public JSONString(string value)
		{
			this.value = value;
		}

		/// <summary>
		/// Only the exact text "true" reads as true.
		/// </summary>
		public override bool AsBool { get { return value == "true"; } }
		/// <summary>
		/// Text must be a plain integer: "12" gives 12, but "1.5" or "abc" gives 0.
		/// </summary>
		public override int AsInt { get { int i; return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : 0; } }
		public override double AsDouble { get { double d; return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; } }
		public override string AsString { get { return value; } }

		public override string ToString()
		{
			return Quote(value);
		}
	}

	public class JSONNumber : JSONNode
	{
		private readonly double value;

		public JSONNumber(double value)
		{
			this.value = value;
		}

		public override bool AsBool { get { return value != 0; } }
		/// <summary>
		/// Casts toward zero, so 2.9 gives 2 and -2.9 gives -2.
		/// </summary>
		public override int AsInt { get { return (int)value; } }
		public override double AsDouble { get { return value; } }

		public override string ToString()
		{
			// Round-trip format with invariant culture, so reading the text back gives the same
			// double.
			return value.ToString("R", CultureInfo.InvariantCulture);
		}
	}

	public class JSONBool : JSONNode
	{
		private readonly bool value;

		public JSONBool(bool value)
		{
			this.value = value;
		}

		public override bool AsBool { get { return value; } }
		public override int AsInt { get { return value ? 1 : 0; } }

		public override string ToString()
		{
			return value ? "true" : "false";
		}
	}
}
