using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// A soul to collect (tagged "Soul"). A soul inside a CoinBox is Boxed and counted by its box.
    /// </summary>
    public class CoinSoul : MonoBehaviour
    {
        public bool Boxed;

        [HideInInspector]
        public bool WasCollected;
    }
}
