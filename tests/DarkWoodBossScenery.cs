/*
 * Builds the Dark Wood boss arena from plain game objects and adds helpers that move the player
 * and inspect the boss. Lay wires the zone, the intro animator, the boss and five
 * platform-plus-spider pairs into the fields of DarkWoodBossFightZone and DarkWoodBoss, filling
 * every per-platform array at the same index i. PlatformX is the one source of platform positions,
 * so Lay, Spider, Fight and the tests all agree on where platform i stands. Lay needs a running
 * level first, because it reaches AudioManager.Instance, and Place, Fight, Phase and Record only
 * make sense once Lay has returned.
 */
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Audio;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.DarkWoodBossFight;
using Assets.Scripts.FSM;
using Assets.Scripts.NPC;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The Dark Wood boss arena as the host lays it out in a level: the zone at x 26, the intro animator
/// holding the boss, five platforms at x 30, 33 ... 42 that fly up from y -6, a spider on each, the web
/// prefab, the darkness and the boss music.
/// </summary>
public static class DarkWoodBossScenery
{
    /// <summary>
    /// The trigger's centre x; Fight always walks the player here before any platform.
    /// </summary>
    public const float ZoneX = 26;

    /// <summary>
    /// Platforms sit 3 apart and are 2 wide, so neighbours never touch: i = 0 gives 30 (29 to 31),
    /// i = 4 gives 42.
    /// </summary>
    public static float PlatformX(int i)
    {
        return 30 + 3 * i;
    }

    public static DarkWoodBossFightZone Lay()
    {
        // The boss clip is set on the MusicObject before the zone exists; ApproachAndIntro expects
        // this clip name once the zone is entered.
        AudioManager.Instance.GetComponent<MusicObject>().BossFightMusic = Resources.Load<AudioClip>("Music/DarkWoodBoss");
        // Everything is built inside the Engine.Layout scope, and returning from inside the using
        // block still disposes that scope before the caller gets the zone.
        using (Engine.Layout())
        {
            var zoneBox = Build.With<BoxCollider2D>("BossFightZone");
            zoneBox.isTrigger = true;
            // A 1 by 3 trigger at x 26 spans x 25.5 to 26.5, so a player at ZoneX - 2.5 is still
            // outside it.
            zoneBox.size = new Vector2(1, 3);
            zoneBox.transform.position = new Vector3(ZoneX, Scenes.StandHeight, 0);
            var zone = zoneBox.gameObject.AddComponent<DarkWoodBossFightZone>();
            zone.Transform = zone.transform;
            zone.Animator = Build.With<Animator>("BossIntro");
            zone.Animator.transform.position = new Vector3(36, 0, 0);
            zone.Animator.SetClip("BossIntro", 1.5f);
            // The intro animator starts disabled; ApproachAndIntro expects BossIntro as its state
            // once the player has entered.
            zone.Animator.enabled = false;
            zone.AnimationToPlay = "BossIntro";
            // An empty array rather than null, so the zone has nothing extra to enable.
            zone.ComponentsToEnable = new MonoBehaviour[0];
            zone.GameObjectsToActivate = new[] { Build.Object("ArenaWalls") };
            // The arena walls start hidden; ApproachAndIntro expects them active after entry.
            zone.GameObjectsToActivate[0].SetActive(false);

            // The boss hangs under the intro animator at local (0, 4), which puts it at world (36,
            // 4); ApproachAndIntro expects it to have no parent once phase 1 starts.
            GameObject bossObject = Build.Object("DarkWoodBoss", zone.Animator.transform, typeof(SkeletonAnimation), typeof(DarkWoodBoss));
            bossObject.transform.localPosition = new Vector3(0, 4, 0);
            var boss = zone.Boss = bossObject.GetComponent<DarkWoodBoss>();
            boss.Transform = boss.transform;
            // 300 is the base of the tests' arithmetic: one 120 hit leaves 180, which fills the HP
            // bar to 180 / 300 = 0.6.
            boss.HitPoints = 300;
            boss.AnimationSystem = bossObject.GetComponent<SkeletonAnimation>();
            // Clips are defined before anything can start them by name.
            DefineBossAnimations(boss.AnimationSystem.skeletonData);
            boss.LightsOnlyGameObject = Build.Object("Lights", boss.transform, typeof(SkeletonAnimation));
            // The lights skeleton's renderer starts off; Darkness expects it on in phase 3.
            boss.LightsOnlyGameObject.GetComponent<MeshRenderer>().enabled = false;
            boss.LightsAnimationSystem = boss.LightsOnlyGameObject.GetComponent<SkeletonAnimation>();
            boss.DarknessGameObject = Build.Object("Darkness");
            boss.DarknessGameObject.SetActive(false);
            boss.DarknessMaterial = Resources.Load<Material>("Materials/Darkness");
            boss.SpitPrefab = Engine.CreatePrefab("spit_on_platform", BuildSpit);

            // Every per-platform array has five slots indexed by platform, while the clip names
            // count from 1: platform 0 uses "attack_1", "attack_vulnarable_1" and "spit_1".
            boss.RegularAttackOnPlatformAnimationNames = new string[5];
            boss.VulnarableAttackOnPlatformAnimationNames = new string[5];
            boss.SplitOnPlatformAnimationNames = new string[5];
            boss.PlatformAnimators = new Animator[5];
            boss.PlatformAdditionals = new PlatformAdditional[5];
            boss.PlatformTransforms = new Transform[5];
            boss.Spiders = new GameObject[5];
            zone.PlatformToPositions = new PlatformToPosition[5];
            for (int i = 0; i < 5; i++)
            {
                boss.RegularAttackOnPlatformAnimationNames[i] = "attack_" + (i + 1);
                boss.VulnarableAttackOnPlatformAnimationNames[i] = "attack_vulnarable_" + (i + 1);
                boss.SplitOnPlatformAnimationNames[i] = "spit_" + (i + 1);
                // Platforms have no parent, so their positions are world positions.
                GameObject platform = Build.Object("Platform" + i, null, typeof(BoxCollider2D), typeof(Animator), typeof(PlatformAdditional), typeof(PlatformToPosition));
                // Each platform starts 6 below the floor at its own x, and FlyTo keeps that x and
                // lifts it to y 0.25.
                platform.transform.position = new Vector3(PlatformX(i), -6, 0);
                var box = platform.GetComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.size = new Vector2(2, 0.5f);
                var additional = boss.PlatformAdditionals[i] = platform.GetComponent<PlatformAdditional>();
                additional.Index = i;
                additional.Boss = boss;
                additional.Collider = box;
                var flight = zone.PlatformToPositions[i] = platform.GetComponent<PlatformToPosition>();
                flight.Transform = platform.transform;
                flight.FlyTo = new Vector3(PlatformX(i), 0.25f, 0);
                boss.PlatformAnimators[i] = platform.GetComponent<Animator>();
                boss.PlatformAnimators[i].DefaultState = "Sway";
                boss.PlatformTransforms[i] = platform.transform;
                boss.Spiders[i] = Spider(i);
            }
            return zone;
        }
    }

    /// <summary>The boss's clips (art): claws hit at 0.5 s, the vulnerable claw stays stuck from 0.6 s
    /// to 3 s, the web is spat at 0.5 s.</summary>
    private static void DefineBossAnimations(Spine.SkeletonData data)
    {
        data.DefineAnimation("idle", 1f);
        data.DefineAnimation("idle_blue", 1f);
        data.DefineAnimation("death", 1.5f);
        for (int i = 1; i <= 5; i++)
        {
            // Each claw and spit clip is 1 s with its event at 0.5 s, while the vulnerable claw
            // runs 3 s with its vulnerable event at 0.6 s.
            data.DefineAnimation("attack_" + i, 1f).AddEvent(0.5f, "attack_hit");
            data.DefineAnimation("attack_vulnarable_" + i, 3f).AddEvent(0.5f, "attack_hit").AddEvent(0.6f, "vulnarable");
            data.DefineAnimation("spit_" + i, 1f).AddEvent(0.5f, "spit_create");
        }
    }

    private static void BuildSpit(GameObject spit)
    {
        // In Unity, trigger contacts need a Rigidbody2D on one side; a kinematic body is not
        // pulled down by gravity.
        spit.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        var box = spit.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        var web = spit.AddComponent<spit_on_platform>();
        web.AnimationSystem = spit.AddComponent<SkeletonAnimation>();
        // WebTrap waits 0.5 s after "disappear" starts and then expects the web object to be gone.
        web.AnimationSystem.skeletonData.DefineAnimation("hit", 0.3f);
        web.AnimationSystem.skeletonData.DefineAnimation("disappear", 0.5f);
    }

    /// <summary>A little spider, hidden, standing on platform i: its looks and its trigger.</summary>
    private static GameObject Spider(int i)
    {
        var spider = Build.With<DarkWoodLittleSpiderOnBoss>("Spider" + i);
        // A spider stands half a unit right of its platform's centre: platform 1 at x 33 puts its
        // spider at 33.5.
        spider.transform.position = new Vector3(PlatformX(i) + 0.5f, 0.8f, 0);
        spider.NormalLook = Build.Object("Normal", spider.transform);
        spider.DarkLook = Build.Object("Dark", spider.transform);
        // The dark look stays hidden until the darkness phase switches it on.
        spider.DarkLook.SetActive(false);
        var box = Build.With<BoxCollider2D>("Collider", spider.transform);
        box.isTrigger = true;
        box.size = new Vector2(0.6f, 0.6f);
        // The trigger lives on a child object and points back at the spider that owns it.
        box.gameObject.AddComponent<DarkWoodLittleSpiderOnBossCollider>().DarkWoodLittleSpiderOnBoss = spider;
        // Spiders start inactive; the phase 2 tests expect them to be switched on later.
        spider.gameObject.SetActive(false);
        return spider.gameObject;
    }

    /// <summary>Walks the player into the zone, onto a platform (or stays at the zone with -1) and
    /// waits until the boss is active.</summary>
    public static void Fight(int platform)
    {
        // 1.2 s at the zone and then 1.4 s more, 2.6 s in all, are the waits after which
        // ApproachAndIntro finds the boss in phase 1.
        Place(ZoneX);
        Engine.RunSeconds(1.2f);
        if (platform >= 0)
        {
            Place(PlatformX(platform));
        }
        Engine.RunSeconds(1.4f);
    }

    public static void Place(float x)
    {
        // Only the transform is moved, at stand height, so the player arrives at once without
        // walking.
        FSMCharacterControl.Instance.Transform.position = new Vector3(x, Scenes.StandHeight, 0);
    }

    public static StateID Phase(DarkWoodBoss boss)
    {
        // The boss keeps its state machine in a private field, so it is read by reflection.
        var fsm = (FSMSystem)typeof(DarkWoodBoss).GetField("fsm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boss);
        return fsm.CurrentStateID;
    }

    /// <summary>The animations a skeleton starts from now on (one started again at once counts once).</summary>
    public static List<string> Record(SkeletonAnimation skeleton)
    {
        var played = new List<string>();
        // The handler stays subscribed, so the returned list keeps growing while frames run after
        // this call.
        skeleton.AnimationState.Start += entry =>
        {
            // A clip that starts again right after itself is recorded once: idle, idle, attack_1
            // gives idle, attack_1.
            if (played.Count == 0 || played[played.Count - 1] != entry.animation.name)
            {
                played.Add(entry.animation.name);
            }
        };
        return played;
    }
}
