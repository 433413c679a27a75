namespace Assets.Scripts.Enums
{
    /// <summary>
    /// Where the main menu is: the title, the chapter wheel, a chapter's level list, the settings
    /// (a row being edited), a confirmation popup or the about window.
    /// </summary>
    public enum MainMenuStates
    {
        FirstMenu,
        Chapter,
        Level,
        Settings,
        SettingsButton,
        Confirming,
        About
    }
}
