namespace PeldeLix.Module.PatternSpawner
{
	/// <summary>
	/// The law that picks a pattern's difficulty.
	/// </summary>
	public enum LAW_TYPE
	{
		FirstLaw
	}
}
