using Assets.Scripts.CharacterControlling;
using UnityEngine;

namespace Assets.Scripts.DarkWoodBossFight
{
    /// <summary>
    /// A little spider the Dark Wood boss releases onto a platform. A sword hit kills it; touching
    /// it costs the player a life. In the dark phase it shows its dark look.
    /// </summary>
    public class DarkWoodLittleSpiderOnBoss : MonoBehaviour
    {
        public GameObject NormalLook;

        public GameObject DarkLook;

        private bool _isDark;

        public bool IsDark
        {
            get { return _isDark; }
            set
            {
                _isDark = value;
                NormalLook.SetActive(!value);
                DarkLook.SetActive(value);
            }
        }

        /// <summary>
        /// What the spider's collider touched.
        /// </summary>
        public void OnCollider(Collider2D other)
        {
            if (other.CompareTag("SwordColliders"))
            {
                gameObject.SetActive(false);
            }
            else if (other.CompareTag("Player") || other.CompareTag("GameController"))
            {
                FSMCharacterControl.Instance.ApplyDamage(1);
            }
        }
    }
}
