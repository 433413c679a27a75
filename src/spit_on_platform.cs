/*
 * Trap that holds the player when the player enters its trigger, switching the character into the
 * Spit state. While the player is held, three sword hits, or any change in the player's lives,
 * release the player. The trap then plays "disappear", and once that animation completes it
 * returns the character to idle and destroys itself.
 */
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

public class spit_on_platform : MonoBehaviour
{
    private bool _playerTaken;

    /// <summary>
    /// Sword hits needed to release the player.
    /// </summary>
    private int _hitPoints = 3;

    public SkeletonAnimation AnimationSystem;

    private bool _alive = true;

    /// <summary>
    /// Player lives recorded when the player was taken. Update compares against this value to
    /// detect a hit.
    /// </summary>
    private int _playerhp;
    

    void Start()
    {
        // Subscribes HandleComplete so the object is destroyed only after "disappear" finishes
        // playing.
        AnimationSystem.AnimationState.Complete += HandleComplete;
        _playerhp = FSMCharacterControl.Instance.Lives;
    }

    /// <summary>
    /// True while the player is held. It is cleared on release, unlike _playerTaken.
    /// </summary>
    private bool taken;
    void Update()
    {
        // When the held player's lives change, the trap counts the player as hit and lets go.
        if (_playerhp != FSMCharacterControl.Instance.Lives&& _alive && taken)
        {
            // Unparents the trap before it plays "disappear".
            transform.SetParent(null);
            _alive = false;
            taken = false;
            FSMCharacterControl.Instance.SetTransition(Transition.CharacterIdle);
            AnimationSystem.AnimationState.SetAnimation(0, "disappear",false);
        }
    }

    

    void HandleComplete(TrackEntry entry)
    {
        // Ends the trap only on completion of "disappear"; "hit" and other animations are ignored.
        if (entry.animation.name.Equals("disappear"))
        {
            FSMCharacterControl.Instance.SetTransition(Transition.CharacterIdle);
            Destroy(gameObject);
        }
    }

    private void TakePlayer()
    {
        // The character is switched to the Spit state only on the first capture, because
        // _playerTaken is never cleared. Later entries only refresh the recorded lives and set
        // taken again.
        if (!_playerTaken)
        {
            FSMCharacterControl.Instance.Spit = gameObject;
            FSMCharacterControl.Instance.SetTransition(Transition.CharacterSpit);    
        }
        _playerhp = FSMCharacterControl.Instance.Lives;
        taken = true;
        _playerTaken = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Player"))
        {
            TakePlayer();
            return;
        }

        if (taken)
        {
            // While holding the player, any other trigger entry re-issues the Spit transition.
            FSMCharacterControl.Instance.SetTransition(Transition.CharacterSpit);
            if (_alive&&other.gameObject.name.Equals("SwordColliders"))
            {
                // Starting from 3, the third sword hit brings the count to 0 and releases the
                // player. Earlier hits play "hit".
                _hitPoints--;
                if (_hitPoints<=0)
                {
                    FSMCharacterControl.Instance.SetTransition(Transition.CharacterIdle);
                    transform.SetParent(null);
                    _alive = false;
                    taken = false;
                    AnimationSystem.AnimationState.SetAnimation(0, "disappear",false);
                }
                else
                {
                    AnimationSystem.AnimationState.SetAnimation(0, "hit",false);        
                }
            }    

        }
        
    }
}
