/*
 * Forwards renderer visibility callbacks to public Action fields, which start empty so they can be
 * invoked without subscribers.
 */
using System;

using UnityEngine;


public class GALRORENOnVisibleEvent : MonoBehaviour
{
    public Action onBecameVisible = delegate () { };
    public Action onBecameInvisible = delegate () { };

    private void OnBecameInvisible()
    {
        onBecameInvisible();
    }

    private void OnBecameVisible()
    {
        onBecameVisible();
    }
}
