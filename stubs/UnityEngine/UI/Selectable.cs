// Stand-in for UnityEngine.UI's controls (Unity's uGUI package): Selectable, Button (clicked through
// the pointer events, see Pointer.cs) and Slider.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        private bool _interactable = true;

        /// <summary>Turning it off drops the selection if this object held it, as in Unity.</summary>
        public bool interactable
        {
            get { return _interactable; }
            set
            {
                if (_interactable == value)
                {
                    return;
                }
                _interactable = value;
                EventSystem system = EventSystem.current;
                if (!value && system != null && system.currentSelectedGameObject == gameObject)
                {
                    system.SetSelectedGameObject(null);
                }
            }
        }

        /// <summary>
        /// Unity's IsInteractable also returns false while a parent CanvasGroup blocks interaction.
        /// This stub reads only the interactable flag.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return _interactable;
        }

        /// <summary>A press selects the object while it is interactable.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Unity selects only on a left-button press, and only when navigation is not None.
            // This stub ignores the event's button and has no navigation.
            if (IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        /// <summary>Invokes onClick while the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Button also acts only on left-button clicks, but this stub never reads
            // eventData.
            if (IsActive() && IsInteractable())
            {
                _onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _minValue;
        private float _maxValue = 1f;
        private float _value;
        private SliderEvent _onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                Set(_value);
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                Set(_value);
            }
        }

        /// <summary>Clamped to minValue..maxValue; a change raises onValueChanged.</summary>
        public float value
        {
            get { return _value; }
            set { Set(value); }
        }

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, _minValue, _maxValue);
            if (_value == newValue)
            {
                return;
            }
            _value = newValue;
            _onValueChanged.Invoke(newValue);
        }
    }
}
