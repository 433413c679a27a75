using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// The tutorial overlay: it darkens the screen but for one or two spotlights, remembers the
    /// tutorial point that opened it, and hands a click on it to that point.
    /// </summary>
    public class ShadedViewMaskController : MonoBehaviour, IPointerClickHandler
    {
        public RectTransform FirstView;

        public RectTransform SecondView;

        [HideInInspector]
        public TutorialPoint ActivatedWithPoint;

        public void SetViews(Vector3 firstTarget, bool first, bool second, Vector3 secondTarget)
        {
            FirstView.position = firstTarget;
            SecondView.position = secondTarget;
            FirstView.gameObject.SetActive(first);
            SecondView.gameObject.SetActive(second);
        }

        public void RemoveViews()
        {
            FirstView.gameObject.SetActive(false);
            SecondView.gameObject.SetActive(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (ActivatedWithPoint != null)
            {
                ActivatedWithPoint.Clicked();
            }
        }
    }
}
