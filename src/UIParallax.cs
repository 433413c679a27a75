/*
 * Shifts three UI layers by different amounts, driven by device rotation on Android and iPhone or
 * by mouse movement elsewhere, so nearer layers move farther. Each frame builds a target from a
 * layer's current anchored position plus scaled input, clamps it, then eases the layer toward it
 * with SmoothDamp. Start and OnDestroy turn the gyroscope on and off on mobile.
 */
using UnityEngine;

public class UIParallax : MonoBehaviour 
{
    public RectTransform Front;
    public RectTransform HalfedFront;
    public RectTransform Back;

    /// <summary>
    /// The Damp vectors carry SmoothDamp velocity from frame to frame, so they must stay fields
    /// rather than locals.
    /// </summary>
    Vector2 _frontUpdate, _frontUpdateDamp, _halfedFrontUpdate, _halfedFrontDamp, _backUpdate, _backDamp;

    private void Start()
    {
        // включем гироскопы, если у нас мобила
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            Input.gyro.enabled = true;
    }
    private void OnDestroy()
    {
        // отключаем гироскопы
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            Input.gyro.enabled = false;
    }

    private void Update()
    {
        // для мобил используем гироскоп
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Rotation about y moves along x and vice versa; weights are 40, 15 (20*0.75) and 5
            // (10*0.5), so a rate of 0.5 shifts the targets by 20, 7.5 and 2.5.
            _frontUpdate = new Vector2(Front.anchoredPosition.x + Input.gyro.rotationRate.y * 40, Front.anchoredPosition.y + Input.gyro.rotationRate.x * 40);
            _halfedFrontUpdate = new Vector2(HalfedFront.anchoredPosition.x + Input.gyro.rotationRate.y * 20 * 0.75f, HalfedFront.anchoredPosition.y + Input.gyro.rotationRate.x * 20 * 0.75f);
            _backUpdate = new Vector2(Back.anchoredPosition.x + Input.gyro.rotationRate.y * 10 * 0.5f, Back.anchoredPosition.y + Input.gyro.rotationRate.x * 10 * 0.5f);
        }
        // для всех остальных - мышью
        else
        {
            // Input is subtracted so layers move against the cursor, with weights 8, 4 and 1;
            // Mouse X of 2 moves the targets by -16, -8 and -2.
            _frontUpdate = new Vector2(Front.anchoredPosition.x - Input.GetAxis("Mouse X") * 8,  Front.anchoredPosition.y - Input.GetAxis("Mouse Y") * 8);
            _halfedFrontUpdate = new Vector2(HalfedFront.anchoredPosition.x - Input.GetAxis("Mouse X") * 4, HalfedFront.anchoredPosition.y - Input.GetAxis("Mouse Y") * 4);
            _backUpdate = new Vector2(Back.anchoredPosition.x - Input.GetAxis("Mouse X"), Back.anchoredPosition.y - Input.GetAxis("Mouse Y"));
        }

        // ограничиваем смещение слоев
        _frontUpdate.x = Mathf.Clamp(_frontUpdate.x, -100, 100);
        // Targets build on the current position, so offsets accumulate and stay put when input
        // stops; these bounds cap the total drift.
        _frontUpdate.y = Mathf.Clamp(_frontUpdate.y, -100, 100);
        _halfedFrontUpdate.x = Mathf.Clamp(_halfedFrontUpdate.x, -75, 75);
        _halfedFrontUpdate.y = Mathf.Clamp(_halfedFrontUpdate.y, -75, 75);
        _backUpdate.x = Mathf.Clamp(_backUpdate.x, -75, 75);
        _backUpdate.y = Mathf.Clamp(_backUpdate.y, -75, 75);

        // Eases over about 0.1 seconds, at no more than 100 units per second.
        Front.anchoredPosition       = Vector2.SmoothDamp(Front.anchoredPosition,  _frontUpdate, ref _frontUpdateDamp, .1f, 100, Time.deltaTime);
        HalfedFront.anchoredPosition = Vector2.SmoothDamp(HalfedFront.anchoredPosition, _halfedFrontUpdate, ref _halfedFrontDamp, .1f, 100, Time.deltaTime);
        Back.anchoredPosition        = Vector2.SmoothDamp(Back.anchoredPosition, _backUpdate, ref _backDamp, .1f, 100, Time.deltaTime);
    }
}
