/*
 * Builds a level scene in code and offers a helper that starts a real level for tests. LevelScene
 * calls Ground three times for the floor and two end walls, then adds the player, camera, HUD
 * canvas, save menu, and a soul, checkpoint and finish set on the floor. Every Ground call shares
 * one tilemap object, found by its "Map" tag. Player separately turns the "Map" layer into a bit
 * mask that its controller, cling mask and four ground constraints all use. LevelCanvas builds a
 * tree of UI objects and stores them into UIController fields, and the pause buttons' gamepad
 * order decides which array slots those fields read back. StartLevel drives InfoLoadManager and
 * runs frames until the active scene's path matches the level's link.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using CreativeSpore.SuperTilemapEditor;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static partial class Scenes
{
    /// <summary>How high the player's centre (its pivot) stands above the ground.</summary>
    public const float StandHeight = 0.9f;

    /// <summary>A level: the light, a floor walled at both ends, the player at x 0, the camera,
    /// the HUD, and a soul, a checkpoint and the finish on the floor to the right.</summary>
    public static void LevelScene()
    {
        // Only the intensity is set; every other light setting keeps its component default.
        Build.With<Light>("Directional light").intensity = 0.8f;
        // The floor is one row of 80 cells at y -1, covering x -12 to 68, so its top surface lies
        // at y 0 and its collider is centred at (28, -0.5).
        Ground(-12, -1, 80);
        // The left wall is 1 cell wide and 12 high, standing at x -12 to -11 on top of the floor's
        // first cell.
        Ground(-12, 0, 1, 12);
        // The right wall stands at x 67 to 68, over the floor's last cell, which closes the
        // walkable span between the walls.
        Ground(67, 0, 1, 12);
        // With the floor top at y 0, a pivot at StandHeight puts the capsule's bottom exactly on
        // the ground.
        Player(new Vector3(0, StandHeight, 0));
        LevelCamera();
        LevelCanvas();
        Build.With<SaveLoadMenu>("SaveLoadMenu");
        // The soul, checkpoint and finish sit 4 units apart at the player's centre height, so
        // walking right meets them in this order.
        Soul(new Vector3(4, StandHeight, 0));
        Checkpoint(new Vector3(8, StandHeight, 0));
        Finish(new Vector3(12, StandHeight, 0));
    }

    /// <summary>For tests: starts a level as the player reaches it, through the menu (loaded first
    /// when InfoLoadManager is missing) and InfoLoadManager.LoadLevel; runs until the level's first
    /// frame has run.</summary>
    public static void StartLevel(int chapter, int level)
    {
        // A test that starts outside the menu has no InfoLoadManager yet, so the menu scene is
        // loaded to provide one.
        if (InfoLoadManager.Instance == null)
        {
            SceneManager.LoadScene(MainMenu);
            // SceneManager.LoadScene only takes effect on the next frame, so one frame is run
            // before Instance is read again.
            Engine.RunFrame();
        }
        InfoLoadManager.Instance.LoadLevel(chapter, level);
        // The level's link is the scene path compared below, which shows when the requested level
        // has actually become active.
        string path = InfoLoadManager.Instance.GetLink(chapter, level);
        // The wait is capped at 600 frames; if the path never matches, the loop still ends and the
        // method goes on without raising an error.
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().path != path; i++)
        {
            Engine.RunFrame();
        }
        // The loop stops on the frame the path first matches, and this extra frame lets the new
        // scene run its first frame before the test continues.
        Engine.RunFrame();
    }

    /// <summary>Lays ground on the map (tagged and on the layer "Map", cells of 1 unit from the
    /// origin; made on first use): the tiles of width x height cells from cell (x, y) and one solid
    /// collider over them.</summary>
    public static BoxCollider2D Ground(int x, int y, int width, int height = 1)
    {
        // The first call creates the map, and later calls find it by tag, so every piece of ground
        // shares one tilemap and one layer.
        GameObject map = GameObject.FindGameObjectWithTag("Map");
        if (map == null)
        {
            map = Build.Object("Map", null, typeof(STETilemap));
            map.tag = "Map";
            // Collider children copy this layer on their own, because setting a parent's layer
            // does not change its children.
            map.layer = LayerMask.NameToLayer("Map");
        }
        // The cells are visited row by row: i % width gives the column and i / width the row. For
        // width 1 and height 12, i = 0..11 gives x + 0 and y + 0..11.
        for (int i = 0; i < width * height; i++)
        {
            // Every cell gets the same tile data value.
            map.GetComponent<STETilemap>().SetTileData(x + i % width, y + i / width, 1);
        }
        // Each call adds one box covering its whole rectangle instead of one collider per tile.
        var ground = Build.With<BoxCollider2D>("Ground", map.transform);
        ground.gameObject.layer = map.layer;
        ground.size = new Vector2(width, height);
        // The cells span x to x + width, so the box centre is at half the width. For Ground(67, 0,
        // 1, 12) that gives (67.5, 6). The position is local, so it matches the tiles in map
        // space.
        ground.transform.localPosition = new Vector3(x + width / 2f, y + height / 2f, 0);
        return ground;
    }

    /// <summary>The player as the level holds it, its centre at position (StandHeight above its
    /// feet): controller, capsule, kinematic body, skeleton with the animations its states play,
    /// sword, foot constraints, arm, body and gun bones, shell and effect prefabs, and the child
    /// trigger that meets NPCs and damage.</summary>
    public static FSMCharacterControl Player(Vector3 position)
    {
        // Everything about the player is built inside this scope, and the scope is disposed when
        // the player is returned.
        using (Engine.Layout())
        {
            // This single bit mask for the "Map" layer is shared by the controller's platform
            // mask, the cling mask and every ground constraint, so they all see the same ground.
            int map = 1 << LayerMask.NameToLayer("Map");
            // The components are added in one call, and the GetComponent calls below fetch these
            // same instances to wire them together.
            GameObject go = Build.Object("Player", null, typeof(Rigidbody2D), typeof(CapsuleCollider2D),
                typeof(CharacterController2D), typeof(SkeletonAnimation), typeof(SkeletonUtility), typeof(FSMCharacterControl));
            go.tag = "Player";
            go.transform.position = position;
            // A kinematic body is moved by code rather than by gravity or collisions.
            go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var capsule = go.GetComponent<CapsuleCollider2D>();
            // A height of 2 × StandHeight = 1.8 with the pivot at its centre puts the capsule's
            // bottom 0.9 below position, right on the floor.
            capsule.size = new Vector2(0.8f, 2 * StandHeight);
            var controller = go.GetComponent<CharacterController2D>();
            controller.CapsuleCollider = capsule;
            controller.platformMask = map;

            var player = go.GetComponent<FSMCharacterControl>();
            player.AnimationSystem = go.GetComponent<SkeletonAnimation>();
            // The animations are defined on the skeleton data here. The event names set just below
            // must match the events keyed in DefinePlayerAnimations: step, sword_on, sword_off,
            // shoot and dirt_stretch.
            DefinePlayerAnimations(player.AnimationSystem.skeletonData);
            player.StepEventName = "step";
            player.SwordActivateEvent = "sword_on";
            player.SwordDeactivateEvent = "sword_off";
            player.ShootEventName = "shoot";
            player.DirtStretchEventName = "dirt_stretch";
            player.PlatformsToClingMask = map;
            player.PlatformsMaterial = Resources.Load<Material>("Materials/Platforms");
            player.AdditionalObjectsMaterial = Resources.Load<Material>("Materials/AdditionalObjects");

            // A bone is placed y above the feet, which is y − StandHeight from the pivot, and the
            // constraint keeps y as its ground offset. For left_leg the local position is (−0.15,
            // −0.45) and the offset is 0.45.
            CustomGroundConstraint Ik(string bone, float x, float y)
            {
                var ik = Bone(bone, go.transform, new Vector3(x, y - StandHeight), typeof(CustomGroundConstraint)).GetComponent<CustomGroundConstraint>();
                ik.groundMask = map;
                ik.groundOffset = y;
                return ik;
            }
            // The legs sit 0.45 above the feet and the feet at ground level, with the left bones
            // at x −0.15 and the right ones at +0.15.
            player.LeftLegIkConstraint = Ik("left_leg", -0.15f, 0.45f);
            player.LeftFootIkConstraint = Ik("left_foot", -0.15f, 0);
            player.RightLegIkConstraint = Ik("right_leg", 0.15f, 0.45f);
            player.RightFootIkConstraint = Ik("right_foot", 0.15f, 0);
            // The gun arm sits 0.2 forward and 0.3 above the centre, and the barrel child sits a
            // further 0.6 along that bone.
            player.ShootArmBone = Bone("gun_arm", go.transform, new Vector3(0.2f, 0.3f)).GetComponent<SkeletonUtilityBone>();
            player.GunBarrelTransform = Build.Object("GunBarrel", player.ShootArmBone.transform).transform;
            player.GunBarrelTransform.localPosition = new Vector3(0.6f, 0, 0);
            // The body bone sits where the climbing clip leaves it: on the ledge, over the hands.
            player.BodyBoneTransform = Bone("body", go.transform, new Vector3(0.4f, 1.4f)).transform;

            // The sword is a child of the player, and its single trigger box is centred 0.8 in
            // front. Colliders holds only that box.
            player.Sword = Build.With<SwordController>("Sword", go.transform);
            var blade = Build.With<BoxCollider2D>("SwordColliders", player.Sword.transform);
            blade.gameObject.tag = "SwordColliders";
            blade.isTrigger = true;
            blade.size = new Vector2(1.2f, 1.4f);
            blade.transform.localPosition = new Vector3(0.8f, 0, 0);
            player.Sword.Colliders = new Collider2D[] { blade };

            // This child has its own kinematic body and trigger box. At 0.9 by 1.9 it is slightly
            // wider and taller than the 0.8 by 1.8 capsule, so it overlaps anything touching the
            // capsule.
            GameObject hitbox = Build.Object("AdditionalCollider", go.transform, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(PlayerAdditinalCollider));
            hitbox.tag = "GameController";
            hitbox.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            hitbox.GetComponent<BoxCollider2D>().isTrigger = true;
            hitbox.GetComponent<BoxCollider2D>().size = new Vector2(0.9f, 2 * StandHeight + 0.1f);
            // The trigger gets a back-reference to the controller it reports to.
            hitbox.GetComponent<PlayerAdditinalCollider>().Player = player;

            // Each prefab is created by Engine.CreatePrefab, which is given a callback that adds
            // the prefab's components.
            player.FxAnimPrefab = Engine.CreatePrefab("FxAnim", fx => { fx.AddComponent<SpriteRenderer>(); fx.AddComponent<Animator>(); });
            // The hit effect is not stored on the player and is reached only through the shell's
            // HitEffectPrefab. It destroys itself after 0.5.
            GameObject bulletHit = Engine.CreatePrefab("BulletHit", hit =>
            {
                var holder = hit.AddComponent<BulletHitHolder>();
                holder.HitLook = Build.Object("Hit", hit.transform);
                holder.ShieldLook = Build.Object("Shield", hit.transform);
                hit.AddComponent<DestroyOnTime>().Lifetime = 0.5f;
            });
            // The shell is a kinematic 0.5 by 0.3 trigger with speed 15 that carries its own
            // animator, particle system and hit prefab.
            player.ShellPrefab = Engine.CreatePrefab("PlayerShell", shell =>
            {
                shell.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                shell.AddComponent<BoxCollider2D>().isTrigger = true;
                shell.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.3f);
                var playerShell = shell.AddComponent<PlayerShell>();
                playerShell.Speed = 15;
                playerShell.Animator = shell.AddComponent<Animator>();
                playerShell.ParticleSystem = shell.AddComponent<ParticleSystem>();
                playerShell.HitEffectPrefab = bulletHit;
            });
            return player;
        }
    }

    /// <summary>The player's animations (art data: lengths in seconds and keyed events).</summary>
    private static void DefinePlayerAnimations(Spine.SkeletonData data)
    {
        // These clips get only a name and a length in seconds, with no keyed events.
        foreach (var clip in new[] { ("01_idle", 2f), ("05_jump", 0.5f), ("06_fall_loop", 0.5f), ("07_double_jump", 0.5f),
            ("08_edge_climbing", 0.833f), ("09_edge_standing", 1.5f), ("11_ice_skating", 1f), ("12_liana_idle", 1f),
            ("13_liana_moving_up", 0.667f), ("13_liana_moving_down", 0.667f), ("14_box_push", 1f), ("15_box_pull", 1f),
            ("19_hit_legs_only", 0.4f), ("23_death", 1.2f) })
        {
            data.DefineAnimation(clip.Item1, clip.Item2);
        }
        // The three run clips share one 0.667 s cycle with a step at 0.167 and another at 0.5,
        // giving two footsteps per loop.
        foreach (string run in new[] { "02_run", "03_run_up", "04_run_down" })
        {
            data.DefineAnimation(run, 0.667f).AddEvent(0.167f, "step").AddEvent(0.5f, "step");
        }
        // Each melee clip turns the sword on at 0.1 and off at 0.3 within its 0.4 s length, so the
        // blade is live for 0.2 s.
        foreach (string hit in new[] { "16_hit_1", "17_hit_2", "18_hit_3", "20_jump_hit" })
        {
            data.DefineAnimation(hit, 0.4f).AddEvent(0.1f, "sword_on").AddEvent(0.3f, "sword_off");
        }
        // Both shooting clips fire once, 0.1 s into a 0.467 s clip.
        data.DefineAnimation("21_shot_idle", 0.467f).AddEvent(0.1f, "shoot");
        data.DefineAnimation("22_shot_running_hand_only", 0.467f).AddEvent(0.1f, "shoot");
        // Dirt walking stretches twice per 0.8 s cycle, at 0.2 and at 0.6.
        data.DefineAnimation("10_dirt_walking", 0.8f).AddEvent(0.2f, "dirt_stretch").AddEvent(0.6f, "dirt_stretch");
    }

    /// <summary>
    /// The bone object is given any requested components. A SkeletonUtilityBone among them is
    /// reused, and otherwise one is added. Its bone name is the object's own name, so name must
    /// match a bone in the skeleton.
    /// </summary>
    private static GameObject Bone(string name, Transform parent, Vector3 localPosition, params Type[] components)
    {
        GameObject bone = Build.Object(name, parent, components);
        bone.transform.localPosition = localPosition;
        (bone.GetComponent<SkeletonUtilityBone>() ?? bone.AddComponent<SkeletonUtilityBone>()).boneName = name;
        return bone;
    }

    /// <summary>A soul to collect: tagged "Soul", a CoinSoul with a trigger.</summary>
    public static CoinSoul Soul(Vector3 position)
    {
        // The soul is a 0.6 square trigger.
        return Trigger("Soul", position, new Vector2(0.6f, 0.6f)).AddComponent<CoinSoul>();
    }

    /// <summary>A checkpoint: tagged "Checkpoint", a trigger box with a CheckpointHolder and its
    /// skeleton; the player respawns at its position.</summary>
    public static GameObject Checkpoint(Vector3 position)
    {
        // The checkpoint is a 0.5 by 2 trigger. Its holder is linked to a SkeletonAnimation added
        // on the same object.
        GameObject checkpoint = Trigger("Checkpoint", position, new Vector2(0.5f, 2f));
        checkpoint.AddComponent<CheckpointHolder>().AttachedSpineAnimation = checkpoint.AddComponent<SkeletonAnimation>();
        return checkpoint;
    }

    /// <summary>The level's end: a trigger tagged "Finish".</summary>
    public static GameObject Finish(Vector3 position)
    {
        return Trigger("Finish", position, new Vector2(1f, 3f));
    }

    /// <summary>
    /// The object's name and its tag are the same string, and the box is placed in world space at
    /// position.
    /// </summary>
    private static GameObject Trigger(string tag, Vector3 position, Vector2 size)
    {
        var box = Build.With<BoxCollider2D>(tag);
        box.gameObject.tag = tag;
        box.isTrigger = true;
        box.size = size;
        box.transform.position = position;
        return box.gameObject;
    }

    /// <summary>
    /// The camera stands at z −10 and the background sprite at z 10, so the level at z 0 lies
    /// between them. Zoffset repeats the camera's −10.
    /// </summary>
    private static void LevelCamera()
    {
        GameObject camera = Build.Object("Main Camera", null, typeof(Camera), typeof(MotionBlur), typeof(CameraFollowSquare), typeof(Background));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        // Motion blur is present but starts disabled.
        camera.GetComponent<MotionBlur>().enabled = false;
        var follow = camera.GetComponent<CameraFollowSquare>();
        follow.MaxCameraSize = 8;
        follow.Zoffset = -10;
        follow.SquareBoundsSize = 2;
        follow.AtEventDelay = 1;
        var background = camera.GetComponent<Background>();
        var layer = Build.With<SpriteRenderer>("Background");
        // The background is a single 40 by 20 sprite.
        layer.sprite = new Sprite("Background", new Vector2(40, 20));
        layer.transform.position = new Vector3(0, 0, 10);
        background.Backgrounds = new[] { layer.transform };
        // The one background layer has a parallax scale of 1.
        background.ParallaxScales = new[] { 1f };
        // LightFx is a child of the camera, so it moves with it.
        background.LightFx = Build.Object("LightFx", camera.transform);
    }

    /// <summary>The gamepad controller, the event system and the level canvas with UIController and
    /// what its fields name; the countdown prefab the canvas loads from Resources.</summary>
    private static void LevelCanvas()
    {
        // The gamepad controller is given exactly one roadmap, the pause roadmap, further down.
        var pad = Build.With<UIGamepadController>("GamepadController");
        Build.With<EventSystem>("EventSystem");
        GameObject canvas = Build.Ui("Canvas", null, typeof(UIController));
        canvas.tag = "Canvas";
        var ui = canvas.GetComponent<UIController>();
        // Each assignment both stores the group in its UIController field and keeps it in a local
        // for the children built below.
        Transform playing = (ui.CanvasPlayingTransform = Build.Ui("Playing", canvas.transform).transform);
        Transform pause = (ui.CanvasPauseTransform = Build.Ui("Pause", canvas.transform).transform);

        ui.Souls = Build.Ui("Souls", playing);
        ui.SoulsImageObject = Build.Ui("SoulsImage", ui.Souls.transform, typeof(Image));
        ui.SoulsText = Build.Ui("SoulsText", ui.Souls.transform, typeof(Text)).GetComponent<Text>();
        ui.HitPoints = Build.Ui("HitPoints", playing);
        // Three hearts are made, each an Image with a child Image named "Full".
        for (int i = 1; i <= 3; i++)
        {
            Build.Ui("Full", Build.Ui("Heart" + i, ui.HitPoints.transform, typeof(Image)).transform, typeof(Image));
        }
        ui.ChapterText = Build.Ui("ChapterText", playing, typeof(Text)).GetComponent<Text>();
        // The pause button clicks straight into ui.Pause.
        ui.PauseButton = UiButton("PauseButton", playing, ui.Pause).gameObject;
        ui.ControlPanel = Build.Ui("ControlPanel", playing);
        ui.ActionButton = Build.Ui("ActionButton", ui.ControlPanel.transform, typeof(Image), typeof(UIActionButton));
        Build.Ui("Icon", ui.ActionButton.transform, typeof(Image));
        // The action button starts inactive.
        ui.ActionButton.SetActive(false);
        // The jump button has no click listener; its behaviour comes only from the UIJumpButton
        // component.
        Build.Ui("Icon", Build.Ui("JumpButt", ui.ControlPanel.transform, typeof(Image), typeof(UIJumpButton)).transform, typeof(Image));
        UiButton("FightButton", ui.ControlPanel.transform, ui.Fight);
        UiButton("ShootButton", ui.ControlPanel.transform, ui.Shoot);
        // Panel creates the boss health bar already inactive.
        ui.BossHpHolder = Panel("BossHp", playing);
        ui.BossHpIndicatorImage = Build.Ui("BossHpIndicator", ui.BossHpHolder.transform, typeof(Image)).GetComponent<Image>();
        ui.BossSeparator1 = Build.Ui("BossSeparator1", ui.BossHpHolder.transform, typeof(Image));
        ui.BossSeparator2 = Build.Ui("BossSeparator2", ui.BossHpHolder.transform, typeof(Image));
        ui.LooseHpParticleSystemPrefab = Engine.CreatePrefab("LooseHpParticles", particles => particles.AddComponent<ParticleSystem>());
        // The two boss checkpoints are scene-root objects, not part of the canvas, and both start
        // inactive.
        ui.FirstBossCheckpointGameObject = Build.Object("BossCheckpoint1");
        ui.SecondBossCheckpointGameObject = Build.Object("BossCheckpoint2");
        ui.FirstBossCheckpointGameObject.SetActive(false);
        ui.SecondBossCheckpointGameObject.SetActive(false);

        // The pause and confirm panels hide through the animated Panel path.
        ui.PauseScreen = Panel("PauseScreen", pause, true);
        var roadmap = ui.PauseScreen.AddComponent<UIGamepadRoadmap>();
        ui.RestartConfirmPanel = Panel("RestartConfirm", pause, true);
        UiButton("RestartYes", ui.RestartConfirmPanel.transform, ui.RestartOk);
        ui.ToMenuConfirmPanel = Panel("ToMenuConfirm", pause, true);
        UiButton("ToMenuYes", ui.ToMenuConfirmPanel.transform, ui.ReturnToMenuOk);
        // Each button's index equals its place in this array, and the lines after it read slots 2,
        // 3 and 4 back by position, so the order here must stay as it is.
        roadmap.GamepadObjects = new[]
        {
            PadButton("Restart", ui.PauseScreen.transform, ui.Restart, 0),
            PadButton("ToMenu", ui.PauseScreen.transform, ui.ReturnToMenu, 1),
            PadButton("RestartNo", ui.RestartConfirmPanel.transform, ui.RestartNotOk, 2),
            PadButton("ToMenuNo", ui.ToMenuConfirmPanel.transform, ui.ReturnToMenuNotOk, 3),
            PadButton("Continue", ui.PauseScreen.transform, ui.ResumeButtonClick, 4),
        };
        ui.PauseMenuReplayNoButton = roadmap.GamepadObjects[2].gameObject;
        ui.PauseMenuReturnToMenuNoButton = roadmap.GamepadObjects[3].gameObject;
        ui.PauseContinueButton = roadmap.GamepadObjects[4].gameObject;
        // Only the pause roadmap is registered with the gamepad controller.
        pad.Roadmaps = new[] { roadmap };

        // The win screen, like the death screen and titles, is built without the hide animation
        // and starts inactive.
        ui._winScreen = Panel("WinScreen", pause);
        var win = ui._winScreen.AddComponent<WinScreenHolder>();
        win.EnemiesFallImage = Build.Ui("EnemiesFall", ui._winScreen.transform, typeof(Image)).GetComponent<Image>();
        win.SoulsCollectedImage = Build.Ui("SoulsCollected", ui._winScreen.transform, typeof(Image)).GetComponent<Image>();
        win.OkImage = new Sprite("Ok", Vector2.one);
        win.NotOkImage = new Sprite("NotOk", Vector2.one);
        win.StarPlatform = Build.Ui("StarPlatform", ui._winScreen.transform);
        for (int i = 1; i <= 3; i++)
        {
            // The three stars start inactive.
            Build.Ui("Star" + i, win.StarPlatform.transform, typeof(Image)).SetActive(false);
        }
        ui.WinRestartButton = UiButton("WinRestart", ui._winScreen.transform, ui.WinRestartConfirm).gameObject;
        ui.WinToMenuButton = UiButton("WinToMenu", ui._winScreen.transform, ui.ReturnToMenuOk).gameObject;
        // The win screen's restart and menu buttons start inactive.
        ui.WinRestartButton.SetActive(false);
        ui.WinToMenuButton.SetActive(false);
        // The restart confirmation is nested inside the win screen, not under the pause group.
        ui.RestartWinConfirmPanel = Panel("RestartWinConfirm", ui._winScreen.transform);
        UiButton("WinRestartYes", ui.RestartWinConfirmPanel.transform, ui.RestartOk);
        UiButton("WinRestartNo", ui.RestartWinConfirmPanel.transform, ui.WinRestartNotOk);

        ui._deathScreen = Panel("DeathScreen", pause);
        // The death screen's two buttons are Images with their own button components, not UI
        // Buttons.
        Build.Ui("DeathRestart", ui._deathScreen.transform, typeof(Image), typeof(UIDeathRestartButton));
        Build.Ui("DeathToMenu", ui._deathScreen.transform, typeof(Image), typeof(UIDeathToMenuButton));
        ui.FinalTitles = Panel("FinalTitles", pause);
        ui.FinalTitles.AddComponent<TitlesUp>().MaxY = 1000;

        // The prefab is made only when the Resources lookup returns null, and it is registered
        // under that same path, so building the canvas again does not create a second copy.
        if (Resources.Load<GameObject>("Canvas/CountDown") == null)
        {
            Engine.CreatePrefab("CountDown", countDown =>
            {
                countDown.AddComponent<RectTransform>();
                var countdown = countDown.AddComponent<UICountdown>();
                countdown.Numbers = Build.Ui("Number", countDown.transform, typeof(Image)).GetComponent<Image>();
                // Three number sprites, named "1" to "3", are given.
                countdown.NumberSprites = new[] { new Sprite("1", Vector2.one), new Sprite("2", Vector2.one), new Sprite("3", Vector2.one) };
                // The prefab's root is left inactive.
                countDown.SetActive(false);
            }, "Canvas/CountDown");
        }
    }

    /// <summary>An inactive UI panel; with hiding, its Animator plays "Hide" (0.3 s, unscaled), whose
    /// end deactivates it (UIAnimation.DeactivateEvent).</summary>
    private static GameObject Panel(string name, Transform parent, bool hiding = false)
    {
        // Every panel gets an Image, and only hiding panels also get the animation parts.
        GameObject panel = Build.Ui(name, parent, typeof(Image));
        if (hiding)
        {
            panel.AddComponent<UIAnimation>();
            var animator = panel.AddComponent<Animator>();
            // Unscaled time lets the clip play even while Time.timeScale is 0.
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            animator.SetClip("Hide", 0.3f, new KeyValuePair<float, string>(0.3f, "DeactivateEvent"));
        }
        // Every panel starts inactive, whether it hides with the animation or not.
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// The button is an Image plus a Button with one click listener, and the Button component is
    /// returned.
    /// </summary>
    private static Button UiButton(string name, Transform parent, UnityAction onClick)
    {
        var button = Build.Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A button the gamepad roadmap can select and use.</summary>
    private static UIGamepadObject PadButton(string name, Transform parent, UnityAction onUse, int index)
    {
        var item = UiButton(name, parent, onUse).gameObject.AddComponent<UIGamepadObject>();
        item.ToDo.AddListener(onUse);
        item.Index = index;
        return item;
    }
}
