// Stand-in for spine-unity's inspector attributes (spine-unity 3.7): SpineEvent marks a field that names a Spine event; markers only.
using UnityEngine;

namespace Spine.Unity
{
    public abstract class SpineAttributeBase : PropertyAttribute
    {
        public string dataField = "";
        public string startsWith = "";
        public bool includeNone = true;
        public bool fallbackToTextField;
    }

    public class SpineEvent : SpineAttributeBase
    {
        public bool audioOnly;

        public SpineEvent(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false, bool audioOnly = false)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
            this.includeNone = includeNone;
            this.fallbackToTextField = fallbackToTextField;
            this.audioOnly = audioOnly;
        }
    }
}
