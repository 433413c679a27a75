/*
 * Player projectile that travels along Direction at Speed and is destroyed after 3 seconds. On
 * trigger entry, the first matching case wins: a living NPC part, then an object named "Shield",
 * then a Breakable-tagged object. Each of these spawns its effect or reaction and destroys the
 * shell. OnEnable also schedules mirroring of the particle system for shells facing left.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.NPC;
using UnityEngine;

public class PlayerShell : MonoBehaviour
{
    public Vector2 Direction;
    public float Speed;
    public Transform Transform;
    private float _time;
    public Animator Animator;
    public ParticleSystem ParticleSystem;
    public GameObject HitEffectPrefab;

    private void OnEnable()
    {
        Transform = transform;
        _time = 0;
        InitializeParticleSystem();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        NPCAdditionalPart npcConnected = other.GetComponent<NPCAdditionalPart>();
        if (npcConnected!=null)
        {
            NPC npc = npcConnected.ConnectedNpc;
            if (npc!=null && npc.HitPoints>0)
            {
                // Only NPCs that are not of type Person take damage; a Person gets a shield effect
                // instead. The shell is destroyed in both cases. Hit effects are placed at z = -3.
                if (npc.Type!=NPCtype.Person)
                {
                    GameObject hitEffect = Instantiate(HitEffectPrefab, new Vector3(Transform.position.x,Transform.position.y,-3),
                        Quaternion.identity);
                    hitEffect.GetComponent<BulletHitHolder>().Hit = BulletHitHolder.HitType.Hit;
                    
                    npc.ApplyDamageWithDelay(1, 0f);
                    
                }
                else
                {
                    GameObject hitEffect = Instantiate(HitEffectPrefab, new Vector3(Transform.position.x,Transform.position.y,-3),
                        Quaternion.identity);
                    hitEffect.GetComponent<BulletHitHolder>().Hit = BulletHitHolder.HitType.Shield;
                }
                
                Destroy(gameObject);
                return;
            }
        }

        // Reached when the collider has no NPC part, or its NPC is null or has no hit points left.
        if (other.gameObject.name.Equals("Shield"))
        {
            other.GetComponent<BulletShield>().HitLightUp(Transform.position);
            Destroy(gameObject);
            return;
        }

        if (other.CompareTag("Breakable"))
        {
            GameObject hitEffect = Instantiate(HitEffectPrefab, new Vector3(Transform.position.x,Transform.position.y,-3),
                Quaternion.identity);
            hitEffect.GetComponent<BulletHitHolder>().Hit = BulletHitHolder.HitType.Shield;
            other.GetComponent<DoorBreak>().Destruct();
            Destroy(gameObject);
            return;
        }
    }

    void Update()
    {
        _time += Time.deltaTime;

        if (_time>3)
        {
            Destroy(gameObject);
        }
        
        // Translate defaults to local space, so Direction is relative to the shell's own rotation.
        Transform.Translate(Direction*Time.deltaTime*Speed);
    }

    public void InitializeParticleSystem()
    {
        StartCoroutine(ParticleInitializer());
    }

    IEnumerator ParticleInitializer()
    {
        // OnEnable runs inside Instantiate. Waiting until the end of the frame lets the spawner
        // set the scale first.
        yield return new WaitForEndOfFrame();
        
        // A negative x scale means the shell faces left. The particle emitter's offset, tilt and
        // horizontal velocity are mirrored to match.
        if (Transform.localScale.x<0)
        {
            ParticleSystem.ShapeModule shape = ParticleSystem.shape;
            shape.position = new Vector3(-shape.position.x, shape.position.y, shape.position.z);
            shape.rotation = new Vector3(0,0,-shape.rotation.z);
            
            ParticleSystem.VelocityOverLifetimeModule velocityModule = ParticleSystem.velocityOverLifetime;
            velocityModule.xMultiplier = -velocityModule.xMultiplier;
        }
    }
}
