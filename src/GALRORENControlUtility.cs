/*
 * Fetches the first Rewired player into the caller's field only when unset and Rewired is ready.
 */
using Rewired;

using UnityEngine;


public class GALRORENControlUtility: MonoBehaviour
{
    public static bool HasPlayer(ref Player _player)
    {
        if (_player == null && ReInput.isReady)
        {
            _player = Rewired.ReInput.players.GetPlayer(0);
        }

        return _player != null;
    }
}
