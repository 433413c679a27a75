using System.Collections.Generic;
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// The player's sword: while IsActive its colliders (tagged "SwordColliders") are on and hurt
    /// each NPC they touch once per swing; WasHitted tells whether the swing hit.
    /// </summary>
    public class SwordController : MonoBehaviour
    {
        public Collider2D[] Colliders;

        public int Damage = 1;

        [HideInInspector]
        public bool WasHitted;

        private bool _isActive;

        private readonly List<NPC.NPC> _hitThisSwing = new List<NPC.NPC>();

        private readonly Collider2D[] _touching = new Collider2D[16];

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (value && !_isActive)
                {
                    _hitThisSwing.Clear();
                }
                _isActive = value;
                foreach (Collider2D sword in Colliders)
                {
                    sword.enabled = value;
                }
            }
        }

        private void Awake()
        {
            IsActive = false;
        }

        /// <summary>
        /// Trigger messages go to the colliders' own objects and the player's body, not to the sword
        /// above them, so the sword looks for what its colliders overlap.
        /// </summary>
        private void Update()
        {
            if (!_isActive)
            {
                return;
            }
            var filter = new ContactFilter2D { useTriggers = true };
            foreach (Collider2D sword in Colliders)
            {
                int count = sword.OverlapCollider(filter, _touching);
                for (int i = 0; i < count; i++)
                {
                    Hit(_touching[i]);
                }
            }
        }

        private void Hit(Collider2D other)
        {
            if (!other.CompareTag("NPCPart"))
            {
                return;
            }
            NPC.NPC npc = other.GetComponent<NPCAdditionalPart>().ConnectedNpc;
            if (npc == null || npc.HitPoints <= 0 || _hitThisSwing.Contains(npc))
            {
                return;
            }
            _hitThisSwing.Add(npc);
            WasHitted = true;
            npc.ApplyDamageWithDelay(Damage, 0f);
        }
    }
}
