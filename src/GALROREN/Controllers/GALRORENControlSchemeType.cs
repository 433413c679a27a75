namespace GALROREN.Controllers
{
    /// <summary>
    /// The kind of device the player used last.
    /// </summary>
    public enum GALRORENControlSchemeType
    {
        Keyboard,
        Joystick
    }
}
