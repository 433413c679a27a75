using System;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.NPC;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The enemies of issue 11 as a level holds them, added to the level after it starts: a body on
/// the map (tagged "NPC", its pivot at its feet, a positive x scale facing left) with its
/// controller and skeleton, and a trigger part tagged "NPCPart".
/// </summary>
public static class EnemyScenery
{
    /// <summary>The large golem (2 x 3) with its path, its fists in front (a DamagePart reaching 2.8
    /// ahead) and its shield.</summary>
    public static Wasteland_Golem_Large Golem(float x, bool facingRight, params Vector3[] path)
    {
        using (Engine.Layout())
        {
            GameObject go = Body("Golem", x, new Vector2(2, 3), facingRight, typeof(Wasteland_Golem_Large));
            var golem = go.GetComponent<Wasteland_Golem_Large>();
            golem.AnimationSystem = go.GetComponent<SkeletonAnimation>();
            golem.AnimationSystem.skeletonData.DefineAnimation("attack_1", 0.8f);
            golem.AnimationSystem.skeletonData.DefineAnimation("attack_2", 0.8f);
            golem.path = path;
            var fists = Build.With<BoxCollider2D>("Fists", go.transform);
            fists.tag = "DamageObject";
            fists.isTrigger = true;
            fists.size = new Vector2(1.8f, 1);
            fists.transform.localPosition = new Vector3(-1.9f, 1.2f);
            golem.DamageParts = new[] { fists.gameObject.AddComponent<DamagePart>() };
            golem.ShieldGameObject = Build.Object("Shield", go.transform);
            return golem;
        }
    }

    /// <summary>The winter bear (1.6 x 2).</summary>
    public static WinterBear Bear(float x, bool facingRight, float y = 0)
    {
        using (Engine.Layout())
        {
            GameObject go = Body("Bear", x, new Vector2(1.6f, 2), facingRight, typeof(WinterBear));
            go.transform.position = new Vector3(x, y + 0.02f);
            var bear = go.GetComponent<WinterBear>();
            bear.AnimationSystem = go.GetComponent<SkeletonAnimation>();
            bear.AnimationSystem.skeletonData.DefineAnimation("attack", 0.6f);
            return bear;
        }
    }

    private static GameObject Body(string name, float x, Vector2 size, bool facingRight, Type npc)
    {
        GameObject go = Build.Object(name, null, typeof(CapsuleCollider2D), typeof(CharacterController2D), typeof(SkeletonAnimation), npc);
        go.tag = "NPC";
        go.transform.position = new Vector3(x, 0.02f);
        go.transform.localScale = new Vector3(facingRight ? -1 : 1, 1, 1);
        var capsule = go.GetComponent<CapsuleCollider2D>();
        capsule.size = size;
        capsule.offset = new Vector2(0, size.y / 2);
        go.GetComponent<CharacterController2D>().platformMask = 1 << LayerMask.NameToLayer("Map");
        var part = Build.With<BoxCollider2D>("Body", go.transform);
        part.tag = "NPCPart";
        part.isTrigger = true;
        part.size = size;
        part.offset = capsule.offset;
        part.gameObject.AddComponent<NPCAdditionalPart>();
        return go;
    }
}
