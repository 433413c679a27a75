// Stand-in for UnityEngine.Experimental.UIElements (Unity engine, up to 2018.4): Button and its base
// VisualElement, named only in [RequireComponent(typeof(Button))]. They are not components, so
// AddComponent does not add them, as in Unity.
namespace UnityEngine.Experimental.UIElements
{
    public class VisualElement
    {
    }

    public class Button : VisualElement
    {
    }
}
