/// <summary>
/// Which screen or phase the game is in; the menus show one group of canvases per status.
/// </summary>
public enum GameStatus
{
    MainMenu,
    Shop,
    ShopArena,
    Settings,
    LevelSelection,
    InGame,
    EndGame,
    EndGameLost,
    EndRound,
    EndArena,
    EndLevel
}
