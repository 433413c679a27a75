/*
 * A state machine state in which the character stays in place and plays a hit animation when
 * attack is pressed, at most once every 0.3 seconds, and otherwise plays a looping idle animation.
 * Reason does no checks, so this state starts no transition of its own.
 */
using Assets.Scripts.FSM;

namespace Assets.Scripts.CharacterControlling
{
    public class CharacterSpittedState : FSMState
    {
        private FSMCharacterControl _character;
        private float _lastHitTime;

        public CharacterSpittedState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterSpit;
        }

        public override void Reason()
        {
        }

        public override void Act()
        {
            // The press is cleared only when a hit plays. A press made within 0.3 s of the last
            // hit stays set and fires once that window ends.
            if (_character.WasAttackPressed && UnityEngine.Time.time - _lastHitTime > 0.3f)
            {
                _lastHitTime = UnityEngine.Time.time;
                _character.AnimationSystem.AnimationState.SetAnimation(0, "16_hit_1", false);
                _character.WasAttackPressed = false;
                return;
            }

            // The name check restarts idle only once after the window, not on every frame.
            if (UnityEngine.Time.time - _lastHitTime > 0.3f && !_character.AnimationSystem.AnimationName.Equals("01_idle"))
            {
                _character.AnimationSystem.AnimationState.SetAnimation(0, "01_idle", true);
            }

            // Not reached on the frame that starts a hit, because that branch returns early.
            _character.Move(0);
        }

        public override void DoBeforeEntering()
        {
            _character.AnimationSystem.AnimationState.SetAnimation(0, "01_idle", true);
        }
    }
}
