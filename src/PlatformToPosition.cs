/*
 * Moves a transform to FlyTo over one second when MoveTo is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformToPosition : MonoBehaviour
{
    public Transform Transform;
    public Vector3 FlyTo;

    public void MoveTo()
    {
        StartCoroutine(MovementToPoint(FlyTo, 1f));
    }
    
    private IEnumerator MovementToPoint(Vector3 moveTo, float t)
    {
        Vector3 startPosition = Transform.position;
        float timer = 0f;
        while (timer < t)
        {
            
            // When both x and y change, y follows the average of a sine ease-out and a linear
            // curve, so it leads x and the path arcs. At half time, y is at (0.707 + 0.5) / 2 ≈
            // 0.60 of the way. Otherwise the move is a straight lerp.
            if (startPosition.x!=moveTo.x&&startPosition.y!=moveTo.y)
            {
                Transform.position = new Vector3(Mathf.Lerp(startPosition.x, moveTo.x, timer/t),
                    Mathf.Lerp(startPosition.y, moveTo.y, (Mathf.Sin(timer/t* Mathf.PI / 2)+timer/t)/2),
                    Mathf.Lerp(startPosition.z, moveTo.z, timer/t));    
            }
            else
            {
                Transform.position = Vector3.Lerp(startPosition, moveTo, timer / t);    
            }
            
            
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Snaps exactly to the target, because the loop ends as soon as the timer reaches t.
        Transform.position = moveTo;
    }
}
