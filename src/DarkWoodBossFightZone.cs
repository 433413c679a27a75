/*
 * Starts a boss fight when the player enters this trigger. Before entry, Update widens the camera
 * as the player comes near. On entry it parents the main camera to the animator, moves platforms,
 * activates objects, switches the music and removes its own box collider. Several timed coroutines
 * then run the intro sequence, ending with Boss.Activate after 2.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Audio;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.NPC;
using UnityEngine;

public class DarkWoodBossFightZone : MonoBehaviour
{
    public Animator Animator;
    public string AnimationToPlay;

    public DarkWoodBoss Boss;

    public PlatformToPosition[] PlatformToPositions;

    public MonoBehaviour[] ComponentsToEnable;

    public GameObject[] GameObjectsToActivate;

    private bool _isActivated;

    public Transform Transform;

    private SoundAdditionalEvent _soundEvent;
    public SoundAdditionalEvent SoundEvent
    {
        get
        {
            // Created on first access. Initialize is called with this object on every read.
            if (_soundEvent==null)
            {
                _soundEvent = new SoundAdditionalEvent();
            }
            _soundEvent.Initialize(gameObject);
            return _soundEvent;
        }
    }

    private void Update()
    {
        if (!_isActivated)
        {
            if (Vector2.Distance(FSMCharacterControl.Instance.Transform.position, Transform.position) <5)
            {
                // The orthographic size grows from 5 to 7 as the distance drops from 5 to 0. For
                // example, a distance of 2.5 gives 5 + Lerp(0, 2, 0.5) = 6.
                CameraFollowSquare.Instance.Camera.orthographicSize = 5+ Mathf.Lerp(0,2,1- Vector2.Distance(FSMCharacterControl.Instance.Transform.position, Transform.position)/5);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // Setting this flag ends the proximity zoom in Update.
            _isActivated = true;
            Camera.main.transform.SetParent(Animator.transform);
            SoundEvent.Invoke("In");

            foreach (var platform in PlatformToPositions)
            {
                platform.MoveTo();
            }

            foreach (var gameObj in GameObjectsToActivate)
            {
                gameObj.SetActive(true);
            }
                
            Animator.enabled = true;

            AudioManager.Instance.GetComponent<MusicObject>().SetBossFightMusic();
            
            // Removing the trigger collider keeps the sequence from starting twice.
            Destroy(GetComponent<BoxCollider2D>());
            StartCoroutine(Fight());
            StartCoroutine(Enabling());
            StartCoroutine(Shaker());
            StartCoroutine(AnimatorDisable());
            StartCoroutine(BossActivator());

        }
    }

    /// <summary>
    /// Runs last, 2.5 seconds after entry.
    /// </summary>
    IEnumerator BossActivator()
    {
        yield return new WaitForSeconds(2.5f);
        Boss.Activate();
    }

    IEnumerator AnimatorDisable()
    {
        yield return new WaitForSeconds(1.5f);
        Animator.enabled = false;
        // After the intro animation stops, the boss is placed at local y 2.8.
        Boss.transform.localPosition = new Vector3(Boss.transform.localPosition.x, 2.8f, Boss.transform.localPosition.z);
    }

    IEnumerator Shaker()
    {
        // Yields once before starting the camera shake.
        yield return new WaitForSeconds(0f);
        CameraFollowSquare.Instance.ShakeCamera(1.5f,2f,false,0f);
    }

    IEnumerator Enabling()
    {
        yield return new WaitForSeconds(1f);
        foreach (MonoBehaviour component in ComponentsToEnable)
        {
            component.enabled = true;
        }
    }

    IEnumerator Fight()
    {
        // Waits to the end of the entry frame, then clears the player's vertical velocity, binds
        // the boss health UI and plays the intro animation.
        yield return new WaitForEndOfFrame();
        FSMCharacterControl.Instance.Velocity.y = 0;
        UIController.Instance.SetBossHpView(Boss);
        Animator.Play(AnimationToPlay);
    }
}
