/// <summary>
/// Switches that bend the rules: with immortality on, the player takes no damage.
/// </summary>
public static class GALRORENCheater
{
    public static bool immortality;
}
