namespace Assets.Scripts.FSM
{
    /// <summary>
    /// Ids of the states of the player, the bosses and the enemies. None is what an unlisted
    /// transition leads to; CharacterNull is the same value under the name the player code uses.
    /// </summary>
    public enum StateID
    {
        None = 0,
        CharacterNull = None,
        CharacterIdle,
        CharacterRun,
        CharacterJump,
        CharacterJumpIce,
        CharacterDmgd,
        CharacterFight,
        CharacterShoot,
        CharacterClimb,
        CharacterLadder,
        CharacterBoxHandle,
        CharacterLiana,
        CharacterMushroom,
        CharacterSlowingDirt,
        CharacterIce,
        CharacterSpit,
        Idle,
        Afk,
        FollowingPath,
        ChasingPlayer,
        Dmg,
        FightState1,
        FightState2,
        FightState3,
        VillageRiding,
        VillageRocket,
        VillageReloading
    }
}
