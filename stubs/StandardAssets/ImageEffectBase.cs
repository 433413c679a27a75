// Stand-in for UnityStandardAssets.ImageEffects.ImageEffectBase (Unity Standard Assets, Effects): the base of a camera's image effects; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class ImageEffectBase : MonoBehaviour
    {
    }
}
