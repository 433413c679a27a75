namespace Assets.Scripts.Enums
{
    /// <summary>
    /// Animation events CharacterAnimation hands on to CharacterControl.
    /// </summary>
    public enum CharacterEvent
    {
        Shooting,
        Hitting
    }
}
