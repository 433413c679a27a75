/*
 * Moves the object toward TargetVector by a fixed step each frame and turns it to face that point.
 * Once it is within 0.1 units, measured on x and y only, it starts DmgHolder's CustomDestroy
 * coroutine.
 */
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class CornShellFollow : MonoBehaviour
    {
        public Vector3 TargetVector;
        
        [HideInInspector]
        public Transform Transform;
        public DamageObjectHolder DmgHolder;
        
        private Vector3 _smoothDampVelocity;
        
        public float smoothDampTime = 0.2f;
        
        private void Awake()
        {
            Transform = gameObject.transform;
        }

        private void Update()
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            // smoothDampTime is used as a speed here, not a damping time: 0.2 moves the object at
            // most 0.2 units per second.
            Transform.position =
                Vector3.MoveTowards(Transform.position, TargetVector, Time.deltaTime * smoothDampTime);
            var rot = Quaternion.LookRotation((TargetVector - Transform.position).normalized);
            rot.y = 0;
            Transform.rotation = rot.normalized;
            if (Vector2.Distance(Transform.position, TargetVector) < 0.1f)
            {
                DmgHolder.StartCoroutine(DmgHolder.CustomDestroy());
            }
        }
    }
}
