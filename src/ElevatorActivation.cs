/*
 * Turns on the linked spline walker when an object tagged GameController enters this trigger while
 * the walker is inactive.
 */
using Assets.Scripts.BezierLines;
using UnityEngine;

public class ElevatorActivation : MonoBehaviour
{
	public SplineWalker SplineWalker;

	public void OnTriggerEnter2D(Collider2D collision)
	{
		if (!SplineWalker.IsActive && collision.tag.Equals("GameController"))
		{
			SplineWalker.IsActive = true;
		}
	}
}
