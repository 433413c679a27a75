namespace Assets.Scripts.Enums
{
    /// <summary>
    /// What the level's HUD shows: play, the pause screen, a question, the win screen or the death screen.
    /// </summary>
    public enum InGameMenuStates
    {
        Playing,
        Pause,
        ConfirmingScreen,
        WinScreen,
        DeathScreen
    }
}
