/*
 * Tutorial step that highlights the action button. Once the player is near Target while the button
 * is visible, Show freezes time, shows the overlay and mask, and lifts the button onto the playing
 * canvas above a raycast blocker. The step ends by one of three paths: tapping the highlight
 * (Clicked, which also fires the action), pressing the Use input, or the action button becoming
 * inactive. Each path restores time, hides the overlay, returns the button to the control panel
 * and removes this component.
 */
using System.Collections;
using Assets.Scripts.CharacterControlling;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Tutorial
{
    public class ActionButtonTutorialPoint : TutorialPoint
    {
        public GameObject RaycastBlocker;

        private GameObject actionButton;


        /// <summary>
        /// True when there is no action button or it is active; false only while the button exists
        /// but is hidden, which holds the step back.
        /// </summary>
        public override bool Checker
        {
            get
            {
                if (UIController.Instance.ActionButton != null)
                {
                    if (UIController.Instance.ActionButton.activeSelf)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            set
            {
                base.Checker = value;
            }
        }

        private void OnEnable()
        {
            StartCoroutine(BlockerFitter());
        }

        /// <summary>
        /// Runs at the end of the first frame. It sends the blocker to the back of its siblings so
        /// later siblings draw over it, and it caches the action button. Until then actionButton is
        /// null, and Show falls back to the character's position.
        /// </summary>
        IEnumerator BlockerFitter()
        {
            yield return new WaitForEndOfFrame();
            RaycastBlocker.transform.SetAsFirstSibling();
            actionButton = UIController.Instance.ActionButton;
        }

        /// <summary>
        /// Unlike the other two exits, this one also triggers the action through UIController.
        /// </summary>
        public override void Clicked()
        {
            Time.timeScale = 1f;
            ThingsShowerInstantiated.SetActive(false);
            ShadedViewMaskController.gameObject.SetActive(false);
            Time.timeScale = 1f;
            RaycastBlocker.SetActive(false);
            if (actionButton != null)
            {
                actionButton.transform.SetParent(UIController.Instance.ControlPanel.transform);
            }
            ShadedViewMaskController.GetComponent<Image>().raycastTarget = true;
            UIController.Instance.Action();
            Destroy(this);
        }

        public override void Show()
        {
            Vector3 textPosition;

            if (actionButton != null)
            {
                var actionButtMain = actionButton.GetComponent<RectTransform>();

                // The text goes 4 units right and 4 units down from the button's first child.
                textPosition = actionButtMain.GetChild(0).position + new Vector3(4f, -4f);
            }
            else
            {
                textPosition = FSMCharacterControl.Instance.Transform.position;
            }

            // Time stops here. Update and the WaitUntil below are still polled every frame
            // regardless of time scale, which is how the step can end.
            Time.timeScale = 0f;
            ThingsShowerInstantiated.SetActive(true);
            ShadedViewMaskController.ActivatedWithPoint = this;
            ShadedViewMaskController.gameObject.SetActive(true);
            ThingsShowerInstantiated.GetComponent<RectTransform>().position = Target.position;
            ShadedViewMaskController.SetViews(Target.position,true,true, textPosition);
            RaycastBlocker.SetActive(true);

            if (actionButton != null)
            {
                // As the last sibling on the playing canvas, the button draws above the blocker
                // and the mask, so it can still be tapped.
                actionButton.transform.SetParent(UIController.Instance.CanvasPlayingTransform);
                actionButton.transform.SetAsLastSibling();
            }
            // An overlay with a TextGamepad child switches to the gamepad text, hides the arrow,
            // and drops the mask views.
            if (ThingsShowerInstantiated.transform.Find("TextGamepad") != null)
            {
                if (ThingsShowerInstantiated.transform.Find("Arrow") != null)
                {
                    ThingsShowerInstantiated.transform.Find("Arrow").gameObject.SetActive(false);
                }
                ThingsShowerInstantiated.transform.Find("TextGamepad").gameObject.SetActive(true);
                ShadedViewMaskController.RemoveViews();
            }
            StartCoroutine(WaitUntilActionUsed());
        }

        /// <summary>
        /// The base Update runs first, so its proximity check can show the step; the Use input ends
        /// the step only after Showed is set.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (CnControls.CnInputManager.GetButtonDown("Use") && Showed)
            {
                Time.timeScale = 1f;
                ThingsShowerInstantiated.SetActive(false);
                ShadedViewMaskController.gameObject.SetActive(false);
                Time.timeScale = 1f;
                RaycastBlocker.SetActive(false);
                if (actionButton != null)
                {
                    actionButton.transform.SetParent(UIController.Instance.ControlPanel.transform);
                }
                ShadedViewMaskController.GetComponent<Image>().raycastTarget = true;
                Destroy(this);
            }
        }

        IEnumerator WaitUntilActionUsed()
        {
            // Waits until the action button exists and is inactive; if there is no button, this
            // never completes.
            yield return new WaitUntil(() => UIController.Instance.ActionButton != null && !UIController.Instance.ActionButton.activeSelf);
            Time.timeScale = 1f;
            ThingsShowerInstantiated.SetActive(false);
            ShadedViewMaskController.gameObject.SetActive(false);
            Time.timeScale = 1f;
            RaycastBlocker.SetActive(false);
            if (actionButton != null)
            {
                actionButton.transform.SetParent(UIController.Instance.ControlPanel.transform);
            }
            ShadedViewMaskController.GetComponent<Image>().raycastTarget = true;
            Destroy(this);
        }
    }
}
