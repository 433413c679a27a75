/*
 * Builds the boss fights' scene objects for tests. Each builder opens an Engine.Layout scope and
 * creates objects with the Build and Engine helpers. It fills the boss component's fields with
 * child objects, prefabs and values, then returns the boss for a test to drive. VillageArena links
 * the boss to its fight zone, the door it closes, the corn rain and its shell prefab. WinterArena
 * places the boss under a holder above a WinterBossPlatformsFly and gives it eye bones and lasers.
 */
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.NPC;
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine;

/// <summary>
/// The boss arenas as the level scenes hold them, laid out into a loaded level: the village boss's
/// arena (trigger x 15..45, boss driving in from x 42 to 40, door, corn rain) and the winter boss
/// over two flying platforms; the Spine animations get the lengths and events the fights need.
/// </summary>
public static class BossScenery
{
    public static Village_Boss_NPC VillageArena()
    {
        using (Engine.Layout())
        {
            // This bit mask holds only the Map layer, the same layer the door is put on below.
            int map = 1 << LayerMask.NameToLayer("Map");
            GameObject go = Build.Object("Village_Boss", null, typeof(SkeletonAnimation), typeof(SkeletonUtility),
                typeof(CapsuleCollider2D), typeof(CharacterController2D), typeof(Village_Boss_NPC));
            // The boss starts at x 42: right of the drive-in point at x 40 and inside the zone's
            // span.
            go.transform.position = new Vector3(42, 1, 0);
            go.GetComponent<CapsuleCollider2D>().size = new Vector2(3, 2);
            go.GetComponent<CharacterController2D>().platformMask = map;
            var boss = go.GetComponent<Village_Boss_NPC>();
            boss.RunSpeed = 10;
            boss.CornRainTime = 3;
            boss.HitPoints = 4;
            boss.Damage = 1;
            boss.Type = NPCtype.Large;
            boss.AnimationSystem = go.GetComponent<SkeletonAnimation>();
            Spine.SkeletonData art = boss.AnimationSystem.skeletonData;
            // Each definition sets a clip length in seconds plus timed Spine events. The reveal
            // raises Invulnerable at 0.1 s and Vulnerable at 1.2 s of its 1.333 s.
            art.DefineAnimation("02b - Intro_Shooter_Reveal", 1.333f).AddEvent(0.1f, "Invulnerable").AddEvent(1.2f, "Vulnerable");
            // Within one second, in this order: FirstShoot at 0.2, Shoot at 0.4 and 0.6,
            // ShootingFinished at 0.9.
            art.DefineAnimation("03 - Shooting", 1f).AddEvent(0.2f, "FirstShoot").AddEvent(0.4f, "Shoot").AddEvent(0.6f, "Shoot").AddEvent(0.9f, "ShootingFinished");
            art.DefineAnimation("04 - Reload", 1f);
            art.DefineAnimation("05 - Leroy_Jenkins_prepare", 0.5f);
            art.DefineAnimation("06 - Leroy_Jenkins", 0.4f);
            art.DefineAnimation("07 - Leroy_Jenkins_stop", 0.5f);
            // RocketParticles comes 0.3 s before Launch.
            art.DefineAnimation("08 - Big_Rocket", 1.5f).AddEvent(0.3f, "RocketParticles").AddEvent(0.6f, "Launch");
            art.DefineAnimation("09 - Damage", 0.3f);
            // The Death event falls halfway through the 1 s clip.
            art.DefineAnimation("10 - Death", 1f).AddEvent(0.5f, "Death");

            // A trigger child tagged NPCPart, the same 3 x 2 size as the capsule, carrying
            // NPCAdditionalPart.
            var part = Build.With<BoxCollider2D>("Body", go.transform);
            part.isTrigger = true;
            part.size = new Vector2(3, 2);
            part.tag = "NPCPart";
            part.gameObject.AddComponent<NPCAdditionalPart>();

            boss.SplashAnimation = Build.With<SkeletonAnimation>("Splash", go.transform);
            boss.ShootTransformForSplash = Build.Object("Muzzle", go.transform).transform;
            boss.BaseTransformForSplash = Build.Object("Base", go.transform).transform;
            boss.GunpointTransforms = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                boss.GunpointTransforms[i] = Build.Object("Gunpoint" + i, go.transform).transform;
                // The gunpoints sit at local (-1, 1) and (-1, 1.5), left of the boss's centre.
                boss.GunpointTransforms[i].localPosition = new Vector3(-1, 1 + 0.5f * i, 0);
            }
            boss.TargetBone = Build.Object("Target", go.transform).transform;
            // The Watch object carries a SkeletonUtilityBone next to its WatchConstraint.
            boss.WatchConstraint = Build.Object("Watch", go.transform, typeof(SkeletonUtilityBone), typeof(WatchConstraint)).GetComponent<WatchConstraint>();
            boss.RocketBones = new[] { Build.With<SkeletonUtilityBone>("Rocket", go.transform) };
            boss.RocketParticleSystem = Build.With<ParticleSystem>("RocketParticles", go.transform);
            boss.TailParticleGameObject = Build.Object("Tail", go.transform);
            // The tail object starts inactive.
            boss.TailParticleGameObject.SetActive(false);
            boss.BossMaterials = new[] { Resources.Load<Material>("Materials/VillageBoss") };
            var wheel = Build.Object("Wheel", go.transform, typeof(Rigidbody2D), typeof(SkeletonUtilityBone), typeof(BoxCollider2D));
            // The wheel starts kinematic and unsimulated, with its collider off. It is the only
            // entry of both PartsToMove and CollidersToEnalbeForDeath.
            wheel.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            wheel.GetComponent<Rigidbody2D>().simulated = false;
            wheel.GetComponent<BoxCollider2D>().enabled = false;
            boss.PartsToMove = new[] { wheel.GetComponent<Rigidbody2D>() };
            boss.CollidersToEnalbeForDeath = new Collider2D[] { wheel.GetComponent<BoxCollider2D>() };

            // The shell prefab is a 0.4 trigger tagged DamageObject. Its holder destroys it after
            // 3 s and on level load, and its CornShellFollow shares that same holder.
            boss.ShellFollowPrefab = Engine.CreatePrefab("CornShell", shell =>
            {
                var box = shell.AddComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.size = new Vector2(0.4f, 0.4f);
                shell.tag = "DamageObject";
                var holder = shell.AddComponent<DamageObjectHolder>();
                holder.DestroyOnTime = 3;
                holder.DestructionNeededOnLvlLoad = true;
                var follow = shell.AddComponent<CornShellFollow>();
                follow.DmgHolder = holder;
                follow.smoothDampTime = 40;
            });
            // The drive-in point has no parent, so its world position stays put while the boss
            // moves.
            boss.PositionToReachTransform = Build.Object("DriveInPoint").transform;
            boss.PositionToReachTransform.position = new Vector3(40, 1, 0);

            var zone = Build.Object("BossFightZone", null, typeof(BoxCollider2D), typeof(BossFightZone));
            // Centre (30, 5) and size 30 x 10 give a trigger over x 15..45 and y 0..10.
            zone.transform.position = new Vector3(30, 5, 0);
            zone.GetComponent<BoxCollider2D>().isTrigger = true;
            zone.GetComponent<BoxCollider2D>().size = new Vector2(30, 10);
            boss.FightZone = zone.GetComponent<BossFightZone>();
            boss.FightZone.Boss = boss;
            boss.FightZone.Zone = zone.GetComponent<BoxCollider2D>();

            var door = Build.Object("Door", null, typeof(Animator), typeof(BoxCollider2D), typeof(DoorOpenedByAction)).GetComponent<DoorOpenedByAction>();
            // At x 14.5 with width 1, the door covers x 14..15, the strip just left of the zone,
            // and y 0..4.
            door.transform.position = new Vector3(14.5f, 2, 0);
            door.gameObject.layer = LayerMask.NameToLayer("Map");
            door.GetComponent<BoxCollider2D>().size = new Vector2(1, 4);
            door.Animator = door.GetComponent<Animator>();
            door.DoorCollider = door.GetComponent<BoxCollider2D>();
            // Activate is called during layout, before any frame runs.
            door.Activate();
            boss.DoorToClose = door;

            var rain = Build.With<CornRain>("CornRain");
            rain.SubrainsCount = 1;
            // Corn falls from y 12, above the zone's top at 10, across x 16..44, which lies within
            // the zone's width.
            rain.MinPosition = new Vector2(16, 12);
            rain.MaxPosition = new Vector2(44, 12);
            rain.CornPrefabs = new[] { Engine.CreatePrefab("Corn", corn =>
            {
                corn.AddComponent<Rigidbody2D>();
                corn.AddComponent<BoxCollider2D>().isTrigger = true;
                corn.tag = "DamageObject";
                var holder = corn.AddComponent<DamageObjectHolder>();
                holder.DestroyOnTime = 2;
                holder.DestructionNeededOnLvlLoad = true;
            }) };
            // The rain object starts inactive; the boss holds it as CornRainObject.
            rain.gameObject.SetActive(false);
            boss.CornRainObject = rain.gameObject;
            return boss;
        }
    }

    /// <summary>The winter boss hovering at (5, 10) under a holder, over two flying platforms: A at
    /// x -1.4 and B (the higher) at x 8.6, each 6.5 long from its pivot; two eye lasers.</summary>
    public static WinterBoss WinterArena(int hitPoints = 6)
    {
        using (Engine.Layout())
        {
            var fly = Build.With<WinterBossPlatformsFly>("Platforms");
            // The platforms may travel from x -30 to 30.
            fly.MinX = -30;
            fly.MaxX = 30;
            fly.PlatformTransforms = new[] { Build.Object("PlatformA").transform, Build.Object("PlatformB").transform };
            fly.PlatformTransforms[0].position = new Vector3(-1.4f, -0.1f, 0);
            fly.PlatformTransforms[1].position = new Vector3(8.6f, 0.5f, 0);

            // The boss is a child of a BossHolder made here. Its world position is set after
            // parenting, so the holder does not shift it.
            GameObject go = Build.Object("WinterBoss", Build.Object("BossHolder").transform, typeof(SkeletonAnimation), typeof(SkeletonUtility), typeof(WinterBoss));
            go.transform.position = new Vector3(5, 10, 0);
            var boss = go.GetComponent<WinterBoss>();
            // Transform is assigned by hand here, like the other fields the boss reads.
            boss.Transform = go.transform;
            boss.HitPoints = hitPoints;
            boss.Platforms = fly;
            boss.AnimationSystem = go.GetComponent<SkeletonAnimation>();
            Spine.SkeletonData art = boss.AnimationSystem.skeletonData;
            foreach (string attack in new[] { "attack_eyes", "attack_eyes_left" })
            {
                // Both eye attacks last 1.2 s, with the laser active from 0.3 s to 1 s: a 0.7 s
                // window.
                art.DefineAnimation(attack, 1.2f).AddEvent(0.3f, "laser_active").AddEvent(1f, "laser_inactive");
            }
            art.DefineAnimation("hit", 0.3f);
            boss.EyeBones = new[] { Build.With<SkeletonUtilityBone>("EyeL", go.transform), Build.With<SkeletonUtilityBone>("EyeR", go.transform) };
            boss.EyeConstraints = new[] { Build.Object("Eyes", go.transform, typeof(SkeletonUtilityBone), typeof(SkeletonUtilityEyeConstraint)).GetComponent<SkeletonUtilityEyeConstraint>() };
            boss.Lasers = new Laser[2];
            for (int i = 0; i < 2; i++)
            {
                boss.Lasers[i] = Build.With<Laser>("Laser" + i, go.transform);
                // The two lasers sit at local x -0.5 and 0.5.
                boss.Lasers[i].transform.localPosition = new Vector3(i - 0.5f, 0, 0);
                // ~0 sets every bit, so the laser mask includes every layer.
                boss.Lasers[i].PlayerMask = ~0;
                // Both lasers start inactive.
                boss.Lasers[i].gameObject.SetActive(false);
            }
            boss.BossMaterials = new[] { Resources.Load<Material>("Materials/WinterBoss") };
            return boss;
        }
    }
}
