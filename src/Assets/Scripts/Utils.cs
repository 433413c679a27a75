using UnityEngine;

namespace Assets.Scripts
{
    public static class Utils
    {
        /// <summary>
        /// Sets the local scale so that the world scale becomes globalScale under the current parents.
        /// </summary>
        public static void SetGlobalScale(Transform transform, Vector3 globalScale)
        {
            Vector3 parentScale = transform.parent == null ? Vector3.one : transform.parent.lossyScale;
            transform.localScale = new Vector3(
                parentScale.x == 0 ? 0 : globalScale.x / parentScale.x,
                parentScale.y == 0 ? 0 : globalScale.y / parentScale.y,
                parentScale.z == 0 ? 0 : globalScale.z / parentScale.z);
        }
    }
}
