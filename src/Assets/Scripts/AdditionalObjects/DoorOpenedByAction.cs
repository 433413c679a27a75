using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// A door that a switch opens: opened, its solid collider is off; the reverse animation closes
    /// it again.
    /// </summary>
    public class DoorOpenedByAction : MonoBehaviour
    {
        public Animator Animator;

        public Collider2D DoorCollider;

        public bool IsOpened;

        public void Activate()
        {
            SetOpened(true);
        }

        public void ActivateWithReverseAnimation()
        {
            SetOpened(false);
        }

        private void SetOpened(bool opened)
        {
            IsOpened = opened;
            if (Animator != null)
            {
                Animator.Play(opened ? "Open" : "Close");
            }
            if (DoorCollider != null)
            {
                DoorCollider.enabled = !opened;
            }
        }
    }
}
