// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): position, rotation and scale
// in a parent/child hierarchy, local and world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized]
        internal Transform parentTransform;
        [NonSerialized]
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Vector3 position
        {
            get { return parentTransform == null ? _localPosition : parentTransform.TransformPoint(_localPosition); }
            set { _localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? _localRotation : parentTransform.rotation * _localRotation; }
            set { _localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? _localScale : Vector3.Scale(parentTransform.lossyScale, _localScale); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = _localRotation * Vector3.Scale(_localScale, position) + _localPosition;
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parentTransform == null ? position : parentTransform.InverseTransformPoint(position);
            Vector3 v = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(SafeDivide(v.x, _localScale.x), SafeDivide(v.y, _localScale.y), SafeDivide(v.z, _localScale.z));
        }

        private static float SafeDivide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform)
            {
                return;
            }
            for (Transform t = parent; t != null; t = t.parentTransform)
            {
                if (t == this)
                {
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            int sceneHandle = root.gameObject.sceneHandle;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else if (parent != null)
            {
                // A root that goes under another object joins that object's scene.
                gameObject.sceneHandle = 0;
            }
            parentTransform = parent == null ? null : parent;
            if (parentTransform != null)
            {
                parentTransform.children.Add(this);
            }
            else
            {
                gameObject.sceneHandle = sceneHandle;
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
                _localScale = new Vector3(SafeDivide(worldScale.x, parentScale.x), SafeDivide(worldScale.y, parentScale.y), SafeDivide(worldScale.z, parentScale.z));
            }
            Engine.Reconcile(gameObject);
        }

        public void DetachChildren()
        {
            foreach (Transform child in children.ToList())
            {
                child.SetParent(null, true);
            }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        /// <summary>A direct child by name; a name with '/' walks down a path.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                current = current.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public int GetSiblingIndex()
        {
            // For a root object this gives 0, while Unity gives the root's place among the scene's
            // root objects. Likewise, SetSiblingIndex below leaves roots where they are, while
            // Unity reorders them.
            return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(Mathf.Clamp(index, 0, parentTransform.children.Count), this);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            // This enumerates a copy of the child list taken at this moment. Children added or
            // removed during a foreach therefore do not change the loop, unlike Unity, whose
            // enumerator reads the live child list by index.
            return children.ToList().GetEnumerator();
        }
    }

    /// <summary>A UI transform; its anchored position is its local position (anchors and pivot stay
    /// at the centre).</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }

    public class UnityException : Exception
    {
        public UnityException(string message)
            : base(message)
        {
        }
    }
}
