/*
 * Builds a squashed child copy of this object's sprite, drawn with its own material and placed
 * below the original. Start creates the copy once. If isStatic is set, the component destroys
 * itself after setup, so the copy keeps the sprite it was given. Otherwise FixedUpdate copies the
 * original's current sprite each physics step. When a CharacterAnimation is found on this object
 * or a parent, FixedUpdate also tilts the copy against the ground slope and, during Climb, mirrors
 * and shifts it.
 */
using System;
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.NPC;
namespace GARNOVO.SpriteLighting
{
    [RequireComponent(typeof(SpriteRenderer))]
	public class SpriteMimic : MonoBehaviour
	{
		[SerializeField] protected Material mimicMaterial;
		[SerializeField] protected SpriteRenderer originalRenderer;
        [SerializeField] protected bool isStatic = true;
        [SerializeField] protected bool needFlips = true;
        protected SpriteRenderer mimicRenderer;
        private CharacterAnimation _controller;
        private Assets.Scripts.CharacterControlling.CharacterController2D _controller2D;
        private void Start()
        {
            if (originalRenderer == null)
                originalRenderer = GetComponent<SpriteRenderer>();

            GameObject go = new GameObject();
            Transform goTransform = go.transform;
            goTransform.parent = transform;

            // The copy is scaled to 5% of its height, or to 8% and a wider 1.2 for objects tagged
            // Player, so it becomes a thin strip.
            goTransform.localScale = new Vector3(1.0f, 0.05f, 1.0f);

            if (gameObject.CompareTag("Player"))
                goTransform.localScale = new Vector3(1.2f, 0.08f, 1.0f);

            goTransform.localRotation = Quaternion.identity;

            // The branches below overwrite this with a local offset.
            goTransform.position = originalRenderer.transform.position;

            // With a BoxCollider2D present, a Person NPC drops by 48% of this object's sprite
            // height and other NPC types drop by a fixed 1.3. Objects without an NPC component
            // drop by 51%. For example, a sprite height of 2 gives -0.96 or -1.02.
            if(originalRenderer.transform.GetComponent<Assets.Scripts.NPC.NPC>() != null) {
            if (originalRenderer.transform.GetComponent<Assets.Scripts.NPC.NPC>().Type == NPCtype.Person) {
                    goTransform.localPosition = transform.GetComponent<BoxCollider2D>() != null ?
                        new Vector3(0, -transform.GetComponent<SpriteRenderer>().size.y * 0.48f, 0) : new Vector3(0, 0, 0);
                } else {
                    goTransform.localPosition = transform.GetComponent<BoxCollider2D>() != null ?
                        new Vector3(0, -1.3f, 0) : new Vector3(0, 0, 0);
                }
            } else {
                goTransform.localPosition = new Vector3(0, -transform.GetComponent<SpriteRenderer>().size.y * 0.51f, 0);
            }

            if (originalRenderer.gameObject.name.Equals("obstacle"))
            {
                // Objects named obstacle keep the computed y plus 0.1 and move to z -1.
                goTransform.localPosition = new Vector3(0, goTransform.localPosition.y + 0.1f, -1.0f);
            }

            mimicRenderer = go.AddComponent<SpriteRenderer>();
            mimicRenderer.material = mimicMaterial;
            mimicRenderer.sprite = originalRenderer.sprite;
            _controller = transform.GetComponentInParent<CharacterAnimation>();
            _controller2D = transform.GetComponent<Assets.Scripts.CharacterControlling.CharacterController2D>();
            // Destroy is deferred, so the flipY step below still executes.
            if (isStatic)
                Destroy(this);
            if(needFlips)
                mimicRenderer.flipY = true;
        }

        private void Reset()
        {
            if (originalRenderer == null)
                originalRenderer = GetComponent<SpriteRenderer>();
        }
        void FixedUpdate()
        {
            // Once a CharacterAnimation is found, a CharacterController2D must be on this same
            // object, because its collision state is read without a check.
            if (_controller != null) {
                if (_controller.CurrentAnimation.Equals(Assets.Scripts.Enums.Animations.Climb)) {
                    mimicRenderer.flipX = true;
                    mimicRenderer.transform.eulerAngles = new Vector3(0, 0, -_controller2D.collisionState.slopeAngle);
                    // The limits are exclusive, so an angle of exactly 5 or -5 uses the middle
                    // offset.
                    if (_controller.CurrentAngle > 5)
                        mimicRenderer.transform.localPosition = new Vector3(-0.12f, -1.3104f, 0);
                    else if(_controller.CurrentAngle < -5)
                        mimicRenderer.transform.localPosition = new Vector3(0.04f, -1.2912f, 0);
                    else 
                        mimicRenderer.transform.localPosition = new Vector3(0.25f, -1.305f, 0);

                } else {
                    mimicRenderer.transform.eulerAngles = new Vector3(0, 0, -_controller2D.collisionState.slopeAngle);
                    mimicRenderer.flipX = false;
                    mimicRenderer.transform.localPosition = new Vector3(0, -1.305f, 0);
                }
            }
           // This runs even without a controller, so non-static copies follow the original's
           // sprite changes.
           mimicRenderer.sprite = originalRenderer.sprite;
        }
	}
}
