using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// The parts of the win screen: the check marks for the enemies and the souls, their sprites,
    /// and the platform that holds the stars.
    /// </summary>
    public class WinScreenHolder : MonoBehaviour
    {
        public Image EnemiesFallImage;

        public Image SoulsCollectedImage;

        public Sprite OkImage;

        public Sprite NotOkImage;

        public GameObject StarPlatform;
    }
}
