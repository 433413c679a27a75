namespace Assets.Scripts.Enums
{
    /// <summary>
    /// The animation CharacterAnimation shows, and the effects it spawns.
    /// </summary>
    public enum Animations
    {
        Idle,
        Walk,
        Jump,
        Jump_Second,
        Falling,
        First_Hit,
        Second_Hit,
        Third_Hit,
        Final_Hit,
        Shoot,
        ShockWave,
        RecievingDamage,
        Push,
        Pull,
        Climb
    }
}
