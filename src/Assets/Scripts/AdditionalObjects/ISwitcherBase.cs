using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// A switch: the object it works, which the camera shows while it is switched.
    /// </summary>
    public interface ISwitcherBase
    {
        GameObject GetAttachedGameObject();
    }
}
