// The host side of the UI stand-in (not a Unity API; the host program and the tests call it): sends
// an object the pointer events Unity's input module would send when the pointer hovers, presses,
// releases or clicks on it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class Pointer
    {
        /// <summary>A tap on the object: Down, Up, then IPointerClickHandler (a Button invokes its
        /// onClick). True if a click handler received it.</summary>
        public static bool Click(GameObject target)
        {
            PointerEventData data = Begin(target);
            if (data == null)
            {
                return false;
            }
            Press(target, data);
            Release(target, data);
            return target.activeInHierarchy && ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        /// <summary>A press: the selection is dropped unless the pressed object is the selected one
        /// (a Selectable then selects itself), and IPointerDownHandler is sent. True if received.</summary>
        public static bool Down(GameObject target)
        {
            PointerEventData data = Begin(target);
            return data != null && Press(target, data);
        }

        /// <summary>A release: IPointerUpHandler. True if received.</summary>
        public static bool Up(GameObject target)
        {
            PointerEventData data = Begin(target);
            return data != null && Release(target, data);
        }

        /// <summary>The pointer comes onto the object from empty space: it and each of its parents get
        /// IPointerEnterHandler. True if any received it.</summary>
        public static bool Enter(GameObject target)
        {
            PointerEventData data = Begin(target);
            return data != null && ExecuteUpward<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
        }

        /// <summary>The pointer leaves the object for empty space: it and each of its parents get
        /// IPointerExitHandler. True if any received it.</summary>
        public static bool Exit(GameObject target)
        {
            PointerEventData data = Begin(target);
            return data != null && ExecuteUpward<IPointerExitHandler>(target, h => h.OnPointerExit(data));
        }

        /// <summary>A drag across the object: begin, one drag step per delta (the pointer's move in
        /// screen pixels), end. True if a drag handler received it.</summary>
        public static bool Drag(GameObject target, params Vector2[] deltas)
        {
            PointerEventData data = Begin(target);
            if (data == null || !ExecuteHierarchy<IBeginDragHandler>(target, h => h.OnBeginDrag(data)))
            {
                return false;
            }
            foreach (Vector2 delta in deltas)
            {
                data.delta = delta;
                ExecuteHierarchy<IDragHandler>(target, h => h.OnDrag(data));
            }
            data.delta = Vector2.zero;
            ExecuteHierarchy<IEndDragHandler>(target, h => h.OnEndDrag(data));
            return true;
        }

        /// <summary>The event data, or null when nothing can receive events: the object is gone or
        /// inactive (the pointer cannot hit it), or no EventSystem is enabled.</summary>
        private static PointerEventData Begin(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return null;
            }
            if (EventSystem.current == null)
            {
                Debug.LogWarning("No EventSystem is enabled: pointer events on '" + target.name + "' reach nothing.");
                return null;
            }
            return new PointerEventData(EventSystem.current);
        }

        private static bool Press(GameObject target, PointerEventData data)
        {
            EventSystem system = EventSystem.current;
            GameObject selectable = HandlerObject<Selectable>(target);
            if (selectable != system.currentSelectedGameObject)
            {
                system.SetSelectedGameObject(null);
            }
            return ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
        }

        private static bool Release(GameObject target, PointerEventData data)
        {
            return target.activeInHierarchy && ExecuteHierarchy<IPointerUpHandler>(target, h => h.OnPointerUp(data));
        }

        /// <summary>The active, enabled components of the object that handle T.</summary>
        private static List<T> Handlers<T>(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return new List<T>();
            }
            return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
        }

        /// <summary>The object itself or its nearest parent with a handler of T.</summary>
        private static GameObject HandlerObject<T>(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>Calls every handler of the object; an exception is logged and the rest still run,
        /// as in Unity.</summary>
        private static bool Execute<T>(GameObject go, Action<T> call)
        {
            List<T> handlers = Handlers<T>(go);
            foreach (T handler in handlers)
            {
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>Sends to the nearest object, from the target up its parents, that handles T.</summary>
        private static bool ExecuteHierarchy<T>(GameObject target, Action<T> call)
        {
            GameObject handler = HandlerObject<T>(target);
            return handler != null && Execute(handler, call);
        }

        /// <summary>Sends to the target and every parent.</summary>
        private static bool ExecuteUpward<T>(GameObject target, Action<T> call)
        {
            bool received = false;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                received |= Execute(t.gameObject, call);
            }
            return received;
        }
    }
}
