using Assets.Scripts.CharacterControlling;
using UnityEngine;

/// <summary>
/// Keeps the given transform on the player's position every frame.
/// </summary>
public class TargetLookAt : MonoBehaviour {

	public Transform Transform;
	// Update is called once per frame
	void Update ()
	{
		Transform.position = FSMCharacterControl.Instance.Transform.position;
	}
}
