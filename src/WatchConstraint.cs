/*
 * Spine constraint that, outside the editor, moves its transform to the player's position on each
 * update while IsActive and CanRotate are set. When inactive, it returns the transform to the
 * position recorded at Start. That position is stored as a Vector2, so restoring it sets z to 0.
 */
using Assets.Scripts.CharacterControlling;
using Spine.Unity;
using UnityEngine;

public class WatchConstraint : SkeletonUtilityConstraint
{
    
    public Transform Transform;
    
    public bool IsActive;

    public bool CanRotate = true;
    
    private void Start()
    {
        Transform = transform;
        _originalBonePos = Transform.position;
    }

    private Vector2 _originalBonePos;
    
    public override void DoUpdate()
    {
        if (Application.isEditor)
        {
            return;
        }
        
        if (IsActive)
        {
            if (CanRotate)
            {
                Transform.position = FSMCharacterControl.Instance.Transform.position;
            }
        }
        else
        {
            // Skipped inside the editor, so the transform stays put there.
            Transform.position = _originalBonePos;
        }
    }
}
