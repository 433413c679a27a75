/*
 * Plain data holder for two points, their connected transforms, and a stored first-point position.
 */
using UnityEngine;

public class DeformerHelp : MonoBehaviour
{
	public Transform FirstPoint;

	public Vector3 InitialFpPosition;

	public Transform FirstPointConnect;

	public Transform SecondPoint;

	public Transform SecondPointConnect;
}
