using Assets.Scripts.CharacterControlling;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// An eye laser of the winter boss, aimed by its rotation at a point Offset from a platform.
    /// While it is on, the player crossing its beam (Length long, along its right) is hurt.
    /// </summary>
    public class Laser : MonoBehaviour
    {
        public Vector3 Offset;

        public float Length = 30f;

        public LayerMask PlayerMask;

        [HideInInspector]
        public Transform Transform;

        private void Awake()
        {
            Transform = transform;
        }

        private void Update()
        {
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(Transform.position, Transform.right, Length, PlayerMask))
            {
                if (hit.collider.CompareTag("Player"))
                {
                    FSMCharacterControl.Instance.ApplyDamage(1);
                    return;
                }
            }
        }
    }
}
