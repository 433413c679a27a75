/*
 * Base for tutorial steps. Start spawns the overlay from ThingsShowerPrefab under the mask
 * controller's parent. Each Update then calls Show when the character is within ToTargetDistance
 * of Target and Checker allows it.
 */
using Assets.Scripts.CharacterControlling;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public abstract class TutorialPoint : MonoBehaviour
    {
        public Transform Transform;
        public Transform Target;
        public string TutorialKey;
        public ShadedViewMaskController ShadedViewMaskController;
        public GameObject ThingsShowerPrefab;

        public GameObject ThingsShowerInstantiated;

        private void Start()
        {
            Initialize();
        }

        public float ToTargetDistance = 3f;

        public bool Showed = false;

        public virtual bool Checker
        {
            get { return true; }
            set { }
        }

        private void Initialize()
        {
            ThingsShowerInstantiated = Instantiate(ThingsShowerPrefab, ShadedViewMaskController.transform.parent, false);
        }
        public abstract void Show();

        public virtual void Update()
        {
            if (Target == null) return;
            
            // Distance is measured in 2D, ignoring z. Show runs on every frame this condition
            // holds, and Showed only records that it has happened.
            if(Vector2.Distance(FSMCharacterControl.Instance.Transform.position,Target.position) < ToTargetDistance && Checker)
            {
                Showed = true;
                Show();
            }
        }
        public abstract void Clicked();

    }
}
