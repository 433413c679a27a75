/*
 * Each frame moves this object onto the player character's position, caching its own Transform
 * first.
 */
using UnityEngine;
using Assets.Scripts.CharacterControlling;

public class DarkWoodBossSpitTarget : MonoBehaviour
{
    private Transform _transform;

    private void Start()
    {
        _transform = transform;
    }

    private void Update()
    {
        _transform.position = FSMCharacterControl.Instance.Transform.position;
    }
}
