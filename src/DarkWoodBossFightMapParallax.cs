/*
 * Scrolls two wall pieces upward forever by leapfrogging them. Both pieces rise each frame. When
 * the trailing piece reaches the leader's starting height, the leader is moved back to the
 * trailer's starting position, and the roles swap. On Start, levitating platforms begin their
 * animation at random points.
 */
using UnityEngine;

public class DarkWoodBossFightMapParallax : MonoBehaviour
{
    public float WallMoveSpeed;

    public Transform WallPart1;
    public Transform WallPart2;

    private Vector3 _initialWallPart1Position;
    private Vector3 _initialWallPart2Position;

    public Animator[] Levitators;
    private void Start()
    {
        _initialWallPart1Position = WallPart1.localPosition;
        _initialWallPart2Position = WallPart2.localPosition;

        for (int i = 0; i < Levitators.Length; i++)
        {
            // A random normalized start time puts the platforms out of phase with one another.
            Levitators[i].Play("PlatformLevitation", 0, Random.Range(0f, 1f));
        }
    }

    /// <summary>
    /// True while WallPart1 is the upper piece, the one the other piece is catching up to.
    /// </summary>
    private bool _wallFirstUp = true;

    void Update()
    {
        float delta = WallMoveSpeed * Time.deltaTime;
        WallPart1.localPosition += Vector3.up * delta;
        WallPart2.localPosition += Vector3.up * delta;

        if (_wallFirstUp&&WallPart2.localPosition.y>=_initialWallPart1Position.y)
        {
            // The delta is added again so the moved piece keeps pace with the other, which has
            // already moved this frame.
            WallPart1.localPosition = _initialWallPart2Position + Vector3.up * delta;
            _wallFirstUp = false;
        }

        if (!_wallFirstUp&&WallPart1.localPosition.y>=_initialWallPart1Position.y)
        {
            WallPart2.localPosition = _initialWallPart2Position  + Vector3.up * delta;
            _wallFirstUp = true;
        }
    }
}
