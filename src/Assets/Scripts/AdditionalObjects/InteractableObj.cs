using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// A lever (tagged "Interactable Objects"). While the player stands at it the action button
    /// shows; pressing it once hands the lever to the camera, which pans to the attached object and
    /// switches the lever there.
    /// </summary>
    public class InteractableObj : MonoBehaviour, ISwitcherBase
    {
        public GameObject AttachedObject;

        public Animator Animator;

        private bool _pressed;

        public GameObject GetAttachedGameObject()
        {
            return AttachedObject;
        }

        public void Active()
        {
            if (!_pressed)
            {
                UIController.Instance.SetActionButtonActive(this);
            }
        }

        public void Inactive()
        {
            UIController.Instance.SetActionButtonInactive();
        }

        public void ButtonPressed()
        {
            if (_pressed)
            {
                return;
            }
            _pressed = true;
            CameraFollowSquare.Instance.EventTrigger = this;
        }

        /// <summary>
        /// Turns the lever and works the door it is attached to: on opens it, off closes it.
        /// </summary>
        public void Switch(bool state)
        {
            if (Animator != null)
            {
                Animator.Play(state ? "On" : "Off");
            }
            DoorOpenedByAction door = AttachedObject == null ? null : AttachedObject.GetComponent<DoorOpenedByAction>();
            if (door == null)
            {
                return;
            }
            if (state)
            {
                door.Activate();
            }
            else
            {
                door.ActivateWithReverseAnimation();
            }
        }
    }
}
