using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// The chapter wheel of the main menu. It turns by drag or by the gamepad roadmap; let go, it settles
/// on the nearest chapter in BabyRightRound. The chapter under the pointer (at the top) is
/// OnChapterChangedEvent's 1-based argument, raised when it changes.
/// </summary>
public class RotatingBall : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Serializable]
    public class ChapterChangedEvent : UnityEvent<int>
    {
    }

    public RectTransform rectTransform;

    public int ChaptersCount = 5;

    /// <summary>
    /// Degrees per second while settling.
    /// </summary>
    public float SettleSpeed = 90f;

    /// <summary>
    /// Degrees turned per unit of horizontal drag.
    /// </summary>
    public float DragFactor = 0.2f;

    public ChapterChangedEvent OnChapterChangedEvent = new ChapterChangedEvent();

    public SoundLoopAdditionalEvent SoundEvent = new SoundLoopAdditionalEvent();

    public SoundSpeedAdditionalEvent SoundSpeedEvent = new SoundSpeedAdditionalEvent();

    [HideInInspector]
    public bool _soundActive;

    [HideInInspector]
    public bool isDrag;

    private int _chapter;

    private float SectorAngle
    {
        get { return 360f / ChaptersCount; }
    }

    private void Awake()
    {
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
        SoundEvent.Initialize(gameObject);
        SoundSpeedEvent.Initialize(gameObject);
    }

    private void Update()
    {
        int chapter = ChapterAt(rectTransform.eulerAngles.z);
        if (chapter != _chapter)
        {
            _chapter = chapter;
            OnChapterChangedEvent.Invoke(chapter);
        }
    }

    private int ChapterAt(float angle)
    {
        return (int)Mathf.Round(angle / SectorAngle) % ChaptersCount + 1;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        StopCoroutine("BabyRightRound");
        isDrag = true;
        if (!_soundActive)
        {
            _soundActive = true;
            SoundEvent.Invoke("rotate", true);
            SoundSpeedEvent.Invoke("rotate", 1f);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        rectTransform.RotateAround(rectTransform.position, Vector3.forward, eventData.delta.x * DragFactor);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        StartRightRoundAn();
    }

    /// <summary>
    /// Lets the wheel settle on the nearest chapter.
    /// </summary>
    public void StartRightRoundAn()
    {
        StopCoroutine("BabyRightRound");
        StartCoroutine("BabyRightRound");
    }

    /// <summary>
    /// Stops settling and turning at once: the wheel snaps to the nearest chapter and falls silent.
    /// </summary>
    public void StopRoundProcess()
    {
        StopCoroutine("BabyRightRound");
        SetAngle(NearestChapterAngle());
        StopSound();
    }

    private IEnumerator BabyRightRound()
    {
        float target = NearestChapterAngle();
        while (true)
        {
            float angle = rectTransform.eulerAngles.z;
            float left = Mathf.DeltaAngle(angle, target);
            if (Mathf.Abs(left) < 0.01f)
            {
                break;
            }
            float step = Mathf.MoveTowards(0f, left, SettleSpeed * Time.deltaTime);
            SetAngle(angle + step);
            // The turning sound slows down with the wheel.
            SoundSpeedEvent.Invoke("rotate", Mathf.Clamp(Mathf.Abs(left) / SectorAngle * 2f, 0.5f, 1f));
            yield return null;
        }
        SetAngle(target);
        StopSound();
    }

    private float NearestChapterAngle()
    {
        return Mathf.Round(rectTransform.eulerAngles.z / SectorAngle) * SectorAngle;
    }

    private void SetAngle(float angle)
    {
        Vector3 euler = rectTransform.eulerAngles;
        rectTransform.eulerAngles = new Vector3(euler.x, euler.y, angle);
    }

    private void StopSound()
    {
        isDrag = false;
        if (_soundActive)
        {
            _soundActive = false;
            SoundEvent.Invoke("rotate", false);
        }
    }
}
