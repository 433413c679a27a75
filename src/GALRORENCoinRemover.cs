/*
 * Destroys its own GameObject three seconds after the character's death event fires, listening
 * only while enabled.
 */
using Assets.Scripts.CharacterControlling;


using System.Collections;

using UnityEngine;


public class GALRORENCoinRemover : MonoBehaviour
{
    private void OnEnable()
    {
        FSMCharacterControl.Instance.deathEvent += RemoveUnusedCoins;
    }

    private void OnDisable()
    {
        FSMCharacterControl.Instance.deathEvent -= RemoveUnusedCoins;
    }

    private void RemoveUnusedCoins()
    {
        StartCoroutine(WaitAndDestroy(3));
    }

    private IEnumerator WaitAndDestroy(float time)
    {
        // WaitForSeconds uses scaled time, so a zero timeScale postpones the destroy.
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
    }
}
