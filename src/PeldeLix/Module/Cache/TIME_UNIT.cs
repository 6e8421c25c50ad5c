namespace PeldeLix.Module.Cache
{
	/// <summary>
	/// Unit of a cache entry's lifetime.
	/// </summary>
	public enum TIME_UNIT
	{
		Milliseconds,
		Seconds,
		Minutes,
		Hours,
		Days
	}
}
