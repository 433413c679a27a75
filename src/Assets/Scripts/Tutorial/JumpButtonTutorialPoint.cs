/*
 * Tutorial step for the jump button, with the same flow as the action-button step: freeze time,
 * highlight the button, then release it. The button is found by the name JumpButt each time it is
 * needed. When NeedOnJumpCheck is set, the step appears only while the character's state machine
 * is in the jump state. It ends on a highlight tap, the Jump input, or FSMCharacterControl
 * reporting a jump press. The last two remove this component, while a tap instead registers the
 * jump button with the character controller and leaves the component in place.
 */
using System.Collections;
using Assets.Scripts.FSM;
using Assets.Scripts.CharacterControlling;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Tutorial
{
    public class JumpButtonTutorialPoint : TutorialPoint
    {
        public GameObject RaycastBlocker;

        public bool NeedOnJumpCheck;

        /// <summary>
        /// Without NeedOnJumpCheck this always allows the step; with it, the step is allowed only
        /// while the current state is CharacterJump.
        /// </summary>
        public override bool Checker
        {
            get
            {
                if (NeedOnJumpCheck)
                {
                    if (FSMCharacterControl.Instance.Fsm.CurrentStateID == StateID.CharacterJump)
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
        /// Sends the blocker behind its siblings at the end of the first frame, so the raised jump
        /// button and the overlay draw over it.
        /// </summary>
        IEnumerator BlockerFitter()
        {
            yield return new WaitForEndOfFrame();
            RaycastBlocker.transform.SetAsFirstSibling();
        }

        public override void Clicked()
        {
            Time.timeScale = 1f;
            ThingsShowerInstantiated.SetActive(false);
            ShadedViewMaskController.gameObject.SetActive(false);
            Time.timeScale = 1f;
            RaycastBlocker.SetActive(false);
            // GameObject.Find returns only active objects; a null result simply skips the
            // reparenting.
            var jumpButt = GameObject.Find("JumpButt");
            if (jumpButt != null)
            {
                jumpButt.transform.SetParent(UIController.Instance.ControlPanel.transform);
            }
            ShadedViewMaskController.GetComponent<Image>().raycastTarget = true;
            FSMCharacterControl.Instance.RegisterJumpButton();
        }

        public override void Update()
        {
            base.Update();
            if (CnControls.CnInputManager.GetButtonDown("Jump") && Showed)
            {
                Time.timeScale = 1f;
                ThingsShowerInstantiated.SetActive(false);
                ShadedViewMaskController.gameObject.SetActive(false);
                Time.timeScale = 1f;
                RaycastBlocker.SetActive(false);
                var jumpButt = GameObject.Find("JumpButt");
                if (jumpButt != null)
                {
                    jumpButt.transform.SetParent(UIController.Instance.ControlPanel.transform);
                }
                ShadedViewMaskController.GetComponent<Image>().raycastTarget = true;
                Destroy(this);
            }
        }

        public override void Show()
        {
            var jumpButt = GameObject.Find("JumpButt");
            Vector3 textPosition;

            if (jumpButt != null)
            {
                var jumpButtMain = jumpButt.GetComponent<RectTransform>();

                // The text anchors at the button's first child; without the button it is placed 4
                // units right and 4 units down from the character.
                textPosition = jumpButtMain.GetChild(0).position;
            }
            else
            {
                textPosition = FSMCharacterControl.Instance.Transform.position + new Vector3(4f, -4f);
            }

            Time.timeScale = 0f;
            ThingsShowerInstantiated.SetActive(true);
            ShadedViewMaskController.ActivatedWithPoint = this;
            ShadedViewMaskController.gameObject.SetActive(true);
            // The overlay and the mask view are both centred on the text position, not on Target.
            ThingsShowerInstantiated.GetComponent<RectTransform>().position = textPosition;
            ShadedViewMaskController.SetViews(textPosition, true, false, Vector2.zero);
            RaycastBlocker.SetActive(true);
            if (jumpButt != null)
            {
                jumpButt.transform.SetParent(UIController.Instance.CanvasPlayingTransform);
                jumpButt.transform.SetAsLastSibling();
            }
            if (ThingsShowerInstantiated.transform.Find("TextGamepad") != null)
            {
                if (ThingsShowerInstantiated.transform.Find("Arrow") != null)
                {
                    ThingsShowerInstantiated.transform.Find("Arrow").gameObject.SetActive(false);
                }
                ThingsShowerInstantiated.transform.Find("TextGamepad").gameObject.SetActive(true);
                ShadedViewMaskController.RemoveViews(); 
            }
            // Polled every frame, so it still runs while time is frozen; it completes once
            // WasJumpPressed is true.
            StartCoroutine(WaitUntilJumpPressed());
        }

        IEnumerator WaitUntilJumpPressed()
        {
            yield return new WaitUntil(() => FSMCharacterControl.Instance.WasJumpPressed);
            Time.timeScale = 1f;
            ThingsShowerInstantiated.SetActive(false);
            ShadedViewMaskController.gameObject.SetActive(false);
            Time.timeScale = 1f;
            RaycastBlocker.SetActive(false);
            var jumpButt = GameObject.Find("JumpButt");
            if (jumpButt != null)
            {
                jumpButt.transform.SetParent(UIController.Instance.ControlPanel.transform);
            }
            ShadedViewMaskController.GetComponent<Image>().raycastTarget = true;
            Destroy(this);
        }
    }
}
