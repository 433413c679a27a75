using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// A collider of an NPC's body (tagged "NPCPart"): what touches it touches ConnectedNpc.
    /// </summary>
    public class NPCAdditionalPart : MonoBehaviour
    {
        public NPC ConnectedNpc;

        private void Awake()
        {
            if (ConnectedNpc == null)
            {
                ConnectedNpc = GetComponentInParent<NPC>();
            }
        }
    }
}
