/*
 * Freezes the game, highlights Target and an optional SecondTarget through the shaded mask, and
 * places the hint object over Target. Pressing Jump while Showed is true hides the hint and mask,
 * resumes time and removes this step.
 */
using CnControls;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Tutorial
{
    public class PlaceTargerTutorialPoint : TutorialPoint
    {
        public Transform SecondTarget;

        public override void Clicked()
        {
            ThingsShowerInstantiated.SetActive(false);
            ShadedViewMaskController.gameObject.SetActive(false);
            // Undoes the pause set in Show; Destroy(this) removes only this component, not its
            // GameObject.
            Time.timeScale = 1;
            Destroy(this);
        }

        public override void Show()
        {
            Time.timeScale = 0;
            ThingsShowerInstantiated.SetActive(true);
            ShadedViewMaskController.ActivatedWithPoint = this;
            ShadedViewMaskController.gameObject.SetActive(true);
            ThingsShowerInstantiated.GetComponent<RectTransform>().position = Target.position;
            // Without SecondTarget the mask gets false and Vector3.zero, so only Target's view is
            // requested.
            ShadedViewMaskController.SetViews(Target.position,true,SecondTarget != null,SecondTarget != null?SecondTarget.position : Vector3.zero);
            
            // A hint with a TextGamepad child swaps its arrow for that text and clears the mask
            // views just set.
            if(ThingsShowerInstantiated.transform.Find("TextGamepad") != null)
            {
                if(ThingsShowerInstantiated.transform.Find("Arrow") != null) 
                    ThingsShowerInstantiated.transform.Find("Arrow").gameObject.SetActive(false);
                ThingsShowerInstantiated.transform.Find("TextGamepad").gameObject.SetActive(true);
                ShadedViewMaskController.RemoveViews();
            }
        }

        public override void Update()
        {
            base.Update();
            if (CnInputManager.GetButtonDown("Jump") && Showed)
            {
                Clicked();
            }
        }
    }
}
