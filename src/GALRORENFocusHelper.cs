/*
 * Singleton that moves the UI selection onto an empty child object, so no real button stays
 * selected. SetDummyAsSelected starts a short delayed coroutine, and a change of active scene
 * cancels any pending one.
 */
using GALROREN.Singleton;


using System.Collections;

using UnityEngine;

using UnityEngine.EventSystems;

using UnityEngine.SceneManagement;


public class GALRORENFocusHelper : GALRORENMonoBehaviourSingleton<GALRORENFocusHelper>
{
    private GameObject dummyButton;

    private void Start()
    {
        CreateDummyButton();
        SceneManager.activeSceneChanged += OnSceneChanged;
    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= OnSceneChanged;
    }

    private void CreateDummyButton()
    {
        dummyButton = new GameObject("dummyButton");
        dummyButton.transform.SetParent(transform);
    }

    public void SetDummyAsSelected()
    {        
        // Stopping earlier runs means a burst of calls ends in a single selection change, 0.05 s
        // after the last call.
        StopAllCoroutines();
        StartCoroutine(SetSellectionToDummy());
    }

    private IEnumerator SetSellectionToDummy()
    {
        // The dummy is recreated if it has been destroyed since Start.
        if (dummyButton == null)
        {
            CreateDummyButton();
        }

        // The delay is in scaled time, so with timeScale 0 the selection does not happen.
        yield return new WaitForSeconds(0.05f);
        EventSystem.current.SetSelectedGameObject(dummyButton);
    }

    private void OnSceneChanged(Scene current, Scene next)
    {
        StopAllCoroutines();     
    }
}
