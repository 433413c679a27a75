/*
 * Unparents all child objects at Start, leaving them in place.
 */
using UnityEngine;

public class SouldHelperScript : MonoBehaviour
{
    void Start()
    {
        transform.DetachChildren();
    }
}
