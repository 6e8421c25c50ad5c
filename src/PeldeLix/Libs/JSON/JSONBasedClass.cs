namespace PeldeLix.Libs.JSON
{
	/// <summary>
	/// A class that can be written to JSON and built again from it (used by the data cache for
	/// lists of objects).
	/// </summary>
	public interface JSONBasedClass
	{
		void Init(JSONObject json);

		JSONObject ToJSON();
	}
}
