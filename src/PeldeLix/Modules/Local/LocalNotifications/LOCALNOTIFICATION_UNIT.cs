namespace PeldeLix.Modules.Local.LocalNotifications
{
	/// <summary>
	/// Unit of the delay before a local notification fires.
	/// </summary>
	public enum LOCALNOTIFICATION_UNIT
	{
		Seconds,
		Minutes,
		Hours,
		Days,
		Months,
		Years
	}
}
