using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// The effect where a player's shot hit: the hit look on an enemy, the shield look elsewhere.
    /// </summary>
    public class BulletHitHolder : MonoBehaviour
    {
        public enum HitType
        {
            Hit,
            Shield
        }

        public GameObject HitLook;

        public GameObject ShieldLook;

        private HitType _hit;

        public HitType Hit
        {
            get { return _hit; }
            set
            {
                _hit = value;
                HitLook.SetActive(value == HitType.Hit);
                ShieldLook.SetActive(value == HitType.Shield);
            }
        }
    }
}
