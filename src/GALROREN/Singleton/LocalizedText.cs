using UnityEngine;
using UnityEngine.UI;

namespace GALROREN.Singleton
{
    /// <summary>
    /// Fills the Text on its object with the text of key in the current language, each time it is
    /// enabled, at its start and when asked.
    /// </summary>
    public class LocalizedText : MonoBehaviour
    {
        public string key;

        private void OnEnable()
        {
            GetLocalizedText();
        }

        private void Start()
        {
            GetLocalizedText();
        }

        public void GetLocalizedText()
        {
            GetComponent<Text>().text = LocalizationManager.GetLocalizedText(key);
        }
    }
}
