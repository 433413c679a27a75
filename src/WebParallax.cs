/*
 * Scrolls two layers, front and back, each built from two upward-moving pieces, at their own
 * speeds. Each layer leapfrogs the same way. When the trailing piece reaches the first piece's
 * starting height, the other piece is sent back to the second piece's starting position and a flag
 * flips. The pieces thus cycle endlessly without any piece leaving the loop.
 */
using UnityEngine;

public class WebParallax : MonoBehaviour
{
    public float FrontWebMoveSpeed;
    public float BackWebMoveSpeed;
    
    public Transform FrontWebPart1;
    public Transform FrontWebPart2;
    
    public Transform BackWebPart1;
    public Transform BackWebPart2;
    
    private Vector3 _initialFrontPart1Position;
    private Vector3 _initialFrontPart2Position;
    
    private Vector3 _initialBackPart1Position;
    private Vector3 _initialBackPart2Position;

    private void Start()
    {
        _initialFrontPart1Position = FrontWebPart1.localPosition;
        _initialFrontPart2Position = FrontWebPart2.localPosition;
        
        _initialBackPart1Position = BackWebPart1.localPosition;
        _initialBackPart2Position = BackWebPart2.localPosition;
    }

    /// <summary>
    /// Each flag records which piece of its layer the other is catching up to. True means Part2 is
    /// climbing toward Part1's start.
    /// </summary>
    private bool _frontFirstUp = true;
    private bool _backFirstUp = true;

    void Update()
    {
        float deltaFront = FrontWebMoveSpeed * Time.deltaTime;
        FrontWebPart1.localPosition += Vector3.up * deltaFront;
        FrontWebPart2.localPosition += Vector3.up * deltaFront;
        
        float deltaBack = BackWebMoveSpeed * Time.deltaTime;
        BackWebPart1.localPosition += Vector3.up * deltaBack;
        BackWebPart2.localPosition += Vector3.up * deltaBack;

        
        // For example, with Part1 starting at 0 and Part2 at -10, once Part2 reaches 0 Part1 is
        // moved to -10 plus this frame's step. From then on, Part1 is the one that trails.
        if (_frontFirstUp&&FrontWebPart2.localPosition.y>=_initialFrontPart1Position.y)
        {
            // This frame's delta is added because the other piece has already moved this frame, so
            // the gap between them stays constant.
            FrontWebPart1.localPosition = _initialFrontPart2Position + Vector3.up * deltaFront;
            _frontFirstUp = false;
        }

        if (!_frontFirstUp&&FrontWebPart1.localPosition.y>=_initialFrontPart1Position.y)
        {
            FrontWebPart2.localPosition = _initialFrontPart2Position  + Vector3.up * deltaFront;
            _frontFirstUp = true;
        }
        
        // The back layer runs the same cycle independently, using its own speed and flag.
        if (_backFirstUp&&BackWebPart2.localPosition.y>=_initialBackPart1Position.y)
        {
            BackWebPart1.localPosition = _initialBackPart2Position + Vector3.up * deltaBack;
            _backFirstUp = false;
        }

        if (!_backFirstUp&&BackWebPart1.localPosition.y>=_initialBackPart1Position.y)
        {
            BackWebPart2.localPosition = _initialBackPart2Position  + Vector3.up * deltaBack;
            _backFirstUp = true;
        }
    }
}
