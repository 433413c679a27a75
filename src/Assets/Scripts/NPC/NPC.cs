using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// What every enemy and boss offers the player and the HUD: its hit points and contact damage,
    /// whether it can be bounced on, its kind, and the ways to hurt it and to drive its state
    /// machine.
    /// </summary>
    public abstract class NPC : MonoBehaviour
    {
        public abstract bool CanBounce { get; }

        public abstract GameObject Object { get; }

        public abstract int Damage { get; set; }

        public abstract NPCtype Type { get; set; }

        public abstract float LastDamageTime { get; set; }

        public abstract int HitPoints { get; set; }

        public abstract void SetTransition(Transition t);

        public abstract void MoveFromPlayerRunHit(Vector3 vel);

        /// <summary>
        /// Takes dmg hit points off after delay seconds.
        /// </summary>
        public abstract void ApplyDamageWithDelay(int dmg, float delay);
    }
}
