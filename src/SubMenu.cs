/// <summary>
/// Menu screens; names are parsed from buttons and sent to analytics as flow names.
/// </summary>
public enum SubMenu
{
    AppStart,
    Army,
    Shop,
    GameSelection,
    Settings,
    WinResult,
    LevelUp,
    Challenge,
    MainMenu,
    PlayerProfile,
    Login,
    LoseResult,
    Training,
    StoryMode
}
