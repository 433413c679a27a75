/*
 * A trigger collider on the player that reacts to touching NPC parts and damage objects. If the
 * player touches a living, damaging NPC part from above while the current state offers a jump
 * transition, it forces a jump, limited to once every 0.2 s, and may run a squash-and-stretch
 * coroutine on that NPC. From other directions the contact damages the player. Damage objects hurt
 * the player unless they carry a shell holder whose NPC is missing or dead. The player's
 * BouncingSomeone flag stops a second bounce animation from starting while one is running.
 */
using UnityEngine;
using Assets.Scripts.NPC;
using Assets.Scripts.FSM;
using System.Collections;

namespace Assets.Scripts.CharacterControlling
{
    public class PlayerAdditinalCollider : MonoBehaviour
    {
        public FSMCharacterControl Player;
        private Transform _transform;

        private void Start()
        {
            _transform = transform;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only other trigger colliders are handled. Solid colliders return at once.
            if (!other.isTrigger)
                return;

            if (other.CompareTag("NPCPart"))
            {
                var connectedNpc = other.GetComponent<NPCAdditionalPart>().ConnectedNpc;
                // NPCs with Damage below 1 are ignored: the player can neither bounce on them nor
                // be hurt by them.
                if (connectedNpc.Damage < 1)
                {
                    return;
                }
                // A stomp needs the player capsule's center above the part's center, a jump
                // transition from the current state, and an NPC that is still alive.
                if (Player.Controller.CapsuleCollider.bounds.center.y > other.bounds.center.y
                    && Player.Fsm.CurrentState.GetOutputState(Transition.CharacterJump) != StateID.CharacterNull
                    && connectedNpc.HitPoints > 0)
                {
                    // Contacts within 0.2 s of the last NPC jump are ignored, so touching several
                    // overlapping parts gives only one jump.
                    if (Time.time - Player.LastNpcJumpTime > 0.2f)
                    {
                        if (connectedNpc.CanBounce && !Player.BouncingSomeone)
                            StartCoroutine(Bouncer(connectedNpc));
                        // The player is marked as touching ground below, and NotGroundedTime is
                        // reset, before the jump transition is requested.
                        Player.Controller.collisionState.below = true;
                        Player.LastNpcJumpTime = Time.time;
                        Player.NotGroundedTime = 0;
                        Player.SetTransition(Transition.CharacterJump);
                    }
                }
                else
                {
                    // Static parts and dead NPCs deal no contact damage from the sides or below.
                    if (!other.gameObject.isStatic && connectedNpc.HitPoints > 0)
                        Player.ApplyDamage(1, false);
                }
            }

            if (other.CompareTag("DamageObject"))
            {
                var shellHolder = other.GetComponent<NPCShellHolder>();
                if (shellHolder != null)
                {
                    if (shellHolder.AttachedToNpc == null || shellHolder.AttachedToNpc.HitPoints <= 0)
                        return;
                }
                // The second argument is true only for damage objects that have no shell holder.
                Player.ApplyDamage(1, shellHolder == null);
            }
        }

        /// <summary>
        /// Scales only Y, relative to the start scale: up to 1.2, down to 0.9, then back to 1. Each
        /// leg moves the coefficient by 10 × deltaTime, so it takes about 0.1 s; at 60 fps that is
        /// about 6 frames. Lerp clamps any overshoot past 0 or 1.
        /// </summary>
        private IEnumerator Bouncer(NPC.NPC npc)
        {
            Player.BouncingSomeone = true;
            var bounceTransform = npc.Object.transform;
            var initialSize = bounceTransform.localScale;

            var coefficient = 0f;
            while (coefficient < 1)
            {
                coefficient += Time.deltaTime * 10f;
                bounceTransform.localScale = new Vector3(bounceTransform.localScale.x,
                    initialSize.y * Mathf.Lerp(1f, 1.2f, coefficient), initialSize.z);
                yield return new WaitForEndOfFrame();
            }

            while (coefficient > 0)
            {
                coefficient -= Time.deltaTime * 10f;
                bounceTransform.localScale = new Vector3(bounceTransform.localScale.x,
                    initialSize.y * Mathf.Lerp(0.9f, 1.2f, coefficient), initialSize.z);
                yield return new WaitForEndOfFrame();
            }

            while (coefficient < 1)
            {
                coefficient += Time.deltaTime * 10f;
                bounceTransform.localScale = new Vector3(bounceTransform.localScale.x,
                    initialSize.y * Mathf.Lerp(0.9f, 1f, coefficient), initialSize.z);
                yield return new WaitForEndOfFrame();
            }

            // Restores the whole start scale, X included, then clears the flag so another bounce
            // can start.
            bounceTransform.localScale = initialSize;
            Player.BouncingSomeone = false;
        }
    }
}
