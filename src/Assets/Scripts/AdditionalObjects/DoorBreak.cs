using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// A door (tagged "Breakable") that a player's shot breaks.
    /// </summary>
    public class DoorBreak : MonoBehaviour
    {
        public GameObject BreakEffect;

        public void Destruct()
        {
            if (BreakEffect != null)
            {
                Instantiate(BreakEffect, transform.position, Quaternion.identity);
            }
            Destroy(gameObject);
        }
    }
}
