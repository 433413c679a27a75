using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// A projectile of an NPC (tagged "DamageObject"); it only hurts while the NPC that fired it is
    /// alive.
    /// </summary>
    public class NPCShellHolder : MonoBehaviour
    {
        public NPC AttachedToNpc;
    }
}
