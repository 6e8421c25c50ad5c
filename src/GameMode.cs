/// <summary>
/// Normal is 0, so a player who never chose a mode plays normal levels.
/// </summary>
public enum GameMode
{
    Normal,
    Hardcore
}
