namespace PeldeLix.Module.Rank
{
	/// <summary>
	/// Which ranks a list holds: everybody, friends, or both mixed.
	/// </summary>
	public enum PELDELIX_RANKTYPE
	{
		GLOBAL,
		FRIENDS,
		MIXED
	}
}
