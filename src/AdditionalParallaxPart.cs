/*
 * Shifts this object by its background's camera delta, scaled per axis, and marks it movable once
 * a camera sees it.
 */
using UnityEngine;

public class AdditionalParallaxPart : MonoBehaviour
{
	private Transform _transform;

	public Background AttachedTo;

	public Vector2 SpeedMod;

	public bool Movable;

	private void Start()
	{
		_transform = transform;
	}

	public void Move()
	{
		// Delta (2,1) with SpeedMod (0.5,0) gives shift (1,0,0).
		Vector3 shift = new Vector3(AttachedTo.CameraDelta.x * SpeedMod.x, AttachedTo.CameraDelta.y * SpeedMod.y);
		_transform.position += shift;
	}

	private void OnBecameVisible()
	{
		Movable = true;
	}
}
