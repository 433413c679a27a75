namespace Assets.Scripts.Enums
{
    /// <summary>
    /// The moves CharacterControl asks CharacterAnimation to show.
    /// </summary>
    public enum MoveType
    {
        Idle,
        Walk,
        Jump,
        Jump_Second,
        Falling,
        Land,
        Attack,
        Jump_Hit,
        Shoot,
        DamageRecieve,
        Death,
        Climbing,
        Push,
        Pull
    }
}
