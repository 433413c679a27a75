using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// A striking part of an enemy (the golem's fists): its trigger, tagged "DamageObject", is only
    /// on between SetActive and SetInactive, and hurts the player it touches while on.
    /// </summary>
    public class DamagePart : MonoBehaviour
    {
        public Collider2D Collider;

        private void Awake()
        {
            if (Collider == null)
            {
                Collider = GetComponent<Collider2D>();
            }
            SetInactive();
        }

        public void SetActive()
        {
            Collider.enabled = true;
        }

        public void SetInactive()
        {
            Collider.enabled = false;
        }
    }
}
