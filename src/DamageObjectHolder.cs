/*
 * Gives a spawned object a fixed lifetime and an optional early removal on trigger contact. Update
 * counts elapsed time and destroys the object once DestroyOnTime is passed. A trigger entry may
 * instead start CustomDestroy, which releases attached particle objects before destroying this
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageObjectHolder : MonoBehaviour
{
    public float DestroyOnTime;
    public int Damage;

    public bool RemoveDamageOnCollision;
    
    public bool IgnoreFloating = true;

    public bool DestructionNeededOnLvlLoad;

    private float _timeAlive;

    public ParticleSystem ParticleSystemToDestroy;
    public GameObject ParticleSystemGameObject;

    void Start()
    {
        _timeAlive = 0;
    }

    void Update()
    {
        _timeAlive += Time.deltaTime;

        if (_timeAlive>DestroyOnTime)
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        
        // Colliders named "Floating" are skipped when IgnoreFloating is set.
        if (IgnoreFloating&&other.name.Equals("Floating"))
        {
            return;
        }
        
        // Each condition that holds starts its own CustomDestroy run.
        if (ParticleSystemGameObject!=null)
        {
            StartCoroutine(CustomDestroy());
        }
        
        if (RemoveDamageOnCollision)
        {
            StartCoroutine(CustomDestroy());                
        }

    }
    
    public IEnumerator CustomDestroy()
    {

        // Waits until the end of the current frame before tearing down.
        yield return new WaitForEndOfFrame();
        
        if (ParticleSystemGameObject!=null)
        {
            ParticleSystemGameObject.SetActive(true);    
        }
        
        // Children are unparented so they outlive this object's destruction.
        transform.DetachChildren();

        if (ParticleSystemToDestroy!=null)
        {
            // Emission stops and the particle object is destroyed 1 second later, letting live
            // particles play out. Its scale is reset to one after detaching.
            ParticleSystemToDestroy.Stop(false);
            Destroy(ParticleSystemToDestroy.gameObject, 1f);
            ParticleSystemToDestroy.transform.localScale = Vector3.one;        
        }

        
        Destroy(gameObject);

    }
}
