/*
 * Hands its Time and Value to the camera's timed resize.
 */
using UnityEngine;

public class CameraAnimationHelper : MonoBehaviour
{
  public float Time;
  public float Value;

  public void Event()
  {
    CameraFollowSquare.Instance.SetToSizeInTime(Time, Value);
  }
}
