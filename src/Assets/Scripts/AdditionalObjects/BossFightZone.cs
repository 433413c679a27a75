using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// The arena of the village boss: the player entering it starts the fight once. The boss rides
    /// within its collider's bounds.
    /// </summary>
    public class BossFightZone : MonoBehaviour
    {
        public Village_Boss_NPC Boss;

        public Collider2D Zone;

        private bool _activated;

        public Bounds Bounds
        {
            get { return Zone.bounds; }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (_activated || !other.CompareTag("Player"))
            {
                return;
            }
            _activated = true;
            Boss.Activate();
            UIController.Instance.SetBossHpView(Boss);
        }
    }
}
