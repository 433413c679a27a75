/*
 * Checks camera behaviour in a loaded level: CameraFollowSquare following and zooming with the
 * player, timed and event-driven moves, area views and shakes. It also covers background parallax,
 * light, shadow and off-screen helpers. Each test starts level 1-1 through Scenes, or a
 * PresentationScenery level whose callback adds the objects under test. It then moves the player,
 * sets simulated input or calls the camera directly, advances frames and asserts positions, sizes
 * and component states. The static properties read the camera square and player instances of the
 * started level, so they are only used after StartLevel. Expected sizes assume a 16:9 screen
 * unless a test changes it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using Assets.Scripts.NPC;
using CreativeSpore.SuperTilemapEditor;
using GARNOVO.SpriteLighting;
using Spine.Unity;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class CameraTests : GameTest
{
    private static CameraFollowSquare Square { get { return CameraFollowSquare.Instance; } }

    /// <summary>
    /// The camera square's position, which tests compare with the player and with targets.
    /// </summary>
    private static Vector3 At { get { return Square.Transform.position; } }

    private static FSMCharacterControl Player { get { return FSMCharacterControl.Instance; } }

    [Fact]
    public void Follow()
    {
        Scenes.StartLevel(1, 1);
        // 120 frames give the camera time to settle on the player.
        Player.Transform.position = new Vector3(10, Scenes.StandHeight, 0);
        Frames(120);
        Assert.Equal(10, At.x, 0.01);

        Player.Transform.position = new Vector3(40, Scenes.StandHeight, 0);
        Frames(120);
        // After running left for 90 frames, the camera leads the player, sitting 1 to
        // SquareBoundsSize units to its left.
        Input.SetAxis("Horizontal", -1);
        Frames(90);
        Assert.InRange(Player.Transform.position.x - At.x, 1, Square.SquareBoundsSize);

        var map = GameObject.FindGameObjectWithTag("Map").GetComponent<STETilemap>();
        // Erases the 80 x 13 block x -12..67, y -1..11 (from i % 80 - 12 and i / 80 - 1). That
        // leaves the two tiles set next as the map's only ones.
        for (int i = 0; i < 80 * 13; i++)
        {
            map.Erase(i % 80 - 12, i / 80 - 1);
        }
        map.SetTileData(0, 0, 1);
        map.SetTileData(100, 50, 1);
        Square.MaxCameraSize = 5;
        Input.ReleaseAll();
        Player.Transform.position = Vector3.zero;
        Frames(120);
        // At size 5 the view's half height is 5 and its half width is 5 x 16 / 9 = 8.89. So with
        // the player at the origin, the camera is clamped at (8.89, 5), its view's lower left
        // corner on the tile at (0, 0).
        Assert.Equal(8.89, At.x, 0.01);
        Assert.Equal(5, At.y, 0.01);
        NoExceptions();
    }

    [Fact]
    public void ZoomWithSpeed()
    {
        Scenes.StartLevel(1, 1);
        Player.Transform.position = new Vector3(60, Scenes.StandHeight, 0);
        Input.SetAxis("Horizontal", -1);
        Frames(120);
        // At a steady run, the orthographic size equals RunSpeed / 1.5.
        Assert.Equal(Player.RunSpeed / 1.5f, Camera.main.orthographicSize, 0.05);
        Square.AdditionalSizeInfluence = 10;
        Frames(180);
        // A large extra influence pushes the size up to MaxCameraSize and no further.
        Assert.Equal(Square.MaxCameraSize, Camera.main.orthographicSize, 0.05);
        Square.AdditionalSizeInfluence = 0;
        Input.ReleaseAll();
        Frames(180);
        // At rest with no influence, the size returns to 5.
        Assert.Equal(5, Camera.main.orthographicSize, 0.05);
        NoExceptions();
    }

    [Fact]
    public void TimedResize()
    {
        Scenes.StartLevel(1, 1);
        Square.AspectUpdateNeeded = true;
        var helper = Build.With<CameraAnimationHelper>("CameraAnimation");
        helper.Time = 1;
        helper.Value = 7;
        var animator = helper.gameObject.AddComponent<Animator>();
        // A Zoom clip with one event named Event at time 0. Playing it moves the size from 5
        // toward Value 7.
        animator.SetClip("Zoom", 2, new KeyValuePair<float, string>(0, "Event"));
        animator.Play("Zoom");
        Frames(31);
        // After 31 frames the size is at the midpoint 6 of the 5-to-7 change; after 91 frames it
        // reaches the end.
        Assert.Equal(6, Camera.main.orthographicSize, 0.1);
        Frames(60);
        Assert.Equal(7, Camera.main.orthographicSize, 0.01);

        // 1440 x 1080 is 4:3. The expected 6.667 is 5 x (16 / 9) / (4 / 3): the 8.89 half width of
        // a 16:9 view at size 5, kept on a 4:3 screen.
        Engine.SetScreenSize(1440, 1080);
        helper.Value = 5;
        animator.Play("Zoom", 0, 0);
        Frames(90);
        Assert.Equal(6.667, Camera.main.orthographicSize, 0.01);
        NoExceptions();
    }

    [Fact]
    public void EventPan()
    {
        Scenes.StartLevel(1, 1);
        var lever = Build.With<BoxCollider2D>("Lever");
        lever.isTrigger = true;
        lever.tag = "Interactable Objects";
        // The lever sits on the player so its trigger touches it. Two frames let that contact
        // register before Use is pressed.
        lever.transform.position = Player.Transform.position;
        var switcher = lever.gameObject.AddComponent<InteractableObj>();
        switcher.Animator = lever.gameObject.AddComponent<Animator>();
        switcher.AttachedObject = Build.Object("Door");
        switcher.AttachedObject.transform.position = new Vector3(20, 4, 0);
        Frames(2);
        Input.SetButton("Use", true);
        Frames(1);
        Input.ReleaseAll();
        // One Use press hands the camera to the lever: it becomes the event trigger, the player's
        // input is locked and immortality turns on.
        Assert.Same(switcher, Square.EventTrigger);
        Assert.True(Player.lockCharacterInput);
        Assert.True(GALRORENCheater.immortality);
        // The door's On state plays only once the camera is within 1 unit of the door, on the
        // frame after it arrives.
        while (Vector2.Distance(At, switcher.AttachedObject.transform.position) > 1)
        {
            Assert.Empty(switcher.Animator.PlayedStates);
            Frames(1);
        }
        Frames(1);
        Assert.Equal(new[] { "On" }, switcher.Animator.PlayedStates);
        Frames(50);
        // The camera holds on the door for about 50 frames, then heads back, which also ends
        // immortality.
        Assert.InRange(Vector2.Distance(At, switcher.AttachedObject.transform.position), 0, 1);
        Frames(20);
        Assert.InRange(Vector2.Distance(At, switcher.AttachedObject.transform.position), 1, 20);
        Assert.False(GALRORENCheater.immortality);

        Frames(180);
        Assert.False(Player.lockCharacterInput);
        Assert.True(Square.ListenToBounds);
        // Right after the pan the bounds size is 8 to 10. 180 frames later it has shrunk to 2,
        // with the camera at its lower left limits.
        Assert.InRange(Square.SquareBoundsSize, 8, 10);
        Frames(180);
        Assert.Equal(2, Square.SquareBoundsSize);
        Assert.Equal(new Vector3(Square.minCameraX, Square.minCameraY, -10), At);
        // On is still the only state played, so the pan did not trigger the lever a second time.
        Assert.Equal(new[] { "On" }, switcher.Animator.PlayedStates);
        NoExceptions();
    }

    [Fact]
    public void AreaView()
    {
        Scenes.StartLevel(1, 1);
        var background = Square.GetComponent<Background>();
        // The area from (20, 0) to (52, 18) has centre (36, 9) and height 18, so the size is 9,
        // half that height.
        Square.LookAtArea(new Vector2(20, 0), new Vector2(52, 18));
        Frames(30);
        Assert.Equal(new Vector3(36, 9, -10), At);
        Assert.Equal(9, Camera.main.orthographicSize, 0.01);
        Assert.Equal(1.9f, background.Backgrounds[0].localScale.x, 0.01);
        // The light effect is off while the area view holds.
        Assert.False(background.LightFx.activeSelf);

        Square.StopAreaFollow();
        Frames(120);
        Assert.Equal(Vector3.one, background.Backgrounds[0].localScale);
        Assert.True(background.LightFx.activeSelf);
        // Back in follow mode, the camera returns to its left limit and size 5.
        Assert.Equal(Square.minCameraX, At.x, 0.01);
        Assert.Equal(5, Camera.main.orthographicSize, 0.1);
        NoExceptions();
    }

    [Fact]
    public void Shake()
    {
        Scenes.StartLevel(1, 1);
        Player.Transform.position = new Vector3(30, Scenes.StandHeight, 0);
        Frames(120);
        var blur = Square.GetComponent<MotionBlur>();
        Player.ShakeCameraAmount = 3;
        Player.ShakeCameraDuration = 0.5f;
        Player.ApplyDamage(1);
        var offsets = new List<float>();
        // With ShakeCameraAmount 3 and ShakeCameraDuration 0.5, blur stays on for each of the 20
        // frames. Meanwhile the camera strays 0.1 to 0.5 from the player's x at the lowest camera
        // height.
        for (int i = 0; i < 20; i++)
        {
            Frames(1);
            Assert.True(blur.enabled);
            offsets.Add(Vector2.Distance(At, new Vector2(Player.Transform.position.x, Square.minCameraY)));
        }
        Assert.InRange(offsets.Max(), 0.1f, 0.5f);
        Assert.Equal(Player.BlurAmount, blur.blurAmount);
        Frames(30);
        Assert.False(blur.enabled);
        // 30 frames later the shake is over: blur is off and the camera is back within 0.01.
        Assert.InRange(Vector2.Distance(At, new Vector2(30, Square.minCameraY)), 0, 0.01f);

        // This call tilts the camera while it shakes; its rotation is back to zero once the shake
        // ends.
        Square.ShakeCamera(20, 0.3f, false, 0, true);
        Frames(5);
        Assert.NotEqual(Vector3.zero, Square.Transform.eulerAngles);
        Frames(30);
        Assert.Equal(Vector3.zero, Square.Transform.eulerAngles);

        Square.NpcDeathShakeDuration = 0.3f;
        Square.BlurOnNpcDeath = true;
        Square.BlurOnDeathAmount = 0.5f;
        // A death shake with BlurOnNpcDeath blurs at BlurOnDeathAmount, and only for its duration.
        Square.ShakeOnNpcDeath();
        Frames(5);
        Assert.True(blur.enabled);
        Assert.Equal(0.5f, blur.blurAmount);
        Frames(30);
        Assert.False(blur.enabled);
        NoExceptions();
    }

    [Fact]
    public void ClimbView()
    {
        Scenes.StartLevel(1, 1);
        Scenes.Ground(2, 0, 3, 4);
        Input.SetAxis("Horizontal", 1);
        Input.SetButton("Jump", true);
        int frames = 0;
        // The player runs right and jumps at the block until the climb state starts, giving up
        // after 60 frames.
        while (Player.Fsm.CurrentStateID != StateID.CharacterClimb && frames++ < 60)
        {
            Frames(1);
        }
        Input.ReleaseAll();
        // While climbing, the camera follows the body bone and ignores its bounds. 60 frames later
        // it follows the player transform again.
        Assert.Same(Player.BodyBoneTransform, Square.PlayerTransform);
        Assert.False(Square.ListenToBounds);
        Frames(60);
        Assert.Same(Player.Transform, Square.PlayerTransform);
        Assert.True(Square.ListenToBounds);
        NoExceptions();
    }

    [Fact]
    public void Parallax()
    {
        Transform near = null, far = null;
        // The callback builds the test objects into the level; the locals it fills are read after
        // StartLevel returns.
        PresentationScenery.StartLevel(() =>
        {
            var group = Build.Object("Bushes").transform;
            near = Build.With<SpriteRenderer>("Near", group).transform;
            near.position = new Vector3(3, 2, 0);
            far = Build.With<SpriteRenderer>("Far", group).transform;
            far.position = new Vector3(60, 2, 0);
            GameObject.Find("Main Camera").GetComponent<Background>().AdditionalParallaxes = new[]
            {
                new ParallaxObject { Transform = group, ParallaxVector = new Vector2(0.5f, 0) },
            };
        });
        Transform layer = Square.GetComponent<Background>().Backgrounds[0];
        float start = At.x;
        Player.Transform.position = new Vector3(27.5f, Scenes.StandHeight, 0);
        Frames(180);
        Assert.Equal(27.5f, At.x, 0.01);
        // Up to here, the first background layer moves with the camera.
        Assert.Equal(At.x, layer.position.x, 0.01);
        // The group's ParallaxVector (0.5, 0) moves the near bush by half the camera's horizontal
        // travel: 3 + (27.5 - start) / 2.
        Assert.Equal(3 + (At.x - start) / 2, near.position.x, 0.01);
        // The far bush, in the same group, stays at x 60.
        Assert.Equal(new Vector3(60, 2, 0), far.position);

        Player.Transform.position = new Vector3(47, Scenes.StandHeight, 0);
        Frames(180);
        // Further right, the layer lags by 5 x 16 / 9 / 2 = 4.44, a quarter of the 17.78-wide view
        // at size 5.
        Assert.Equal(At.x - 5 * 16 / 9f / 2, layer.position.x, 0.01);
        NoExceptions();
    }

    [Fact]
    public void LightShafts()
    {
        LightFx fx = null;
        PresentationScenery.StartLevel(() =>
        {
            fx = GameObject.Find("LightFx").AddComponent<LightFx>();
            fx.ChangeSpeed = 2;
            fx.Parts = new SpriteRenderer[3];
            for (int i = 0; i < 3; i++)
            {
                fx.Parts[i] = Build.With<SpriteRenderer>("Shaft" + i, fx.transform);
                // Each shaft gets its own shared material, built with a null shader.
                fx.Parts[i].sharedMaterial = new Material((Shader)null);
            }
        });
        Assert.Equal(3001, fx.Parts[2].material.renderQueue);
        Assert.Equal(-1, fx.transform.position.z);
        var lit = new List<int>();
        for (int f = 0; f < 240; f++)
        {
            float[] a = fx.Parts.Select(p => p.color.a).ToArray();
            // The three alphas always sum to about 1.
            Assert.InRange(a.Sum(), 0.9f, 1.1f);
            int brightest = System.Array.IndexOf(a, a.Max());
            // Records which shaft is brightest each time one passes 0.95 and differs from the last
            // one recorded.
            if (a.Max() > 0.95f && (lit.Count == 0 || lit.Last() != brightest))
            {
                lit.Add(brightest);
            }
            Frames(1);
        }
        Assert.Equal(0, lit[0]);
        // Over 240 frames the lead changes 9 times, starting at shaft 0 and reaching all three
        // shafts.
        Assert.Equal(9, lit.Count);
        Assert.Equal(3, lit.Distinct().Count());
        NoExceptions();
    }

    [Fact]
    public void ArenaScrolling()
    {
        DarkWoodBossFightMapParallax walls = null;
        WebParallax webs = null;
        PresentationScenery.StartLevel(() =>
        {
            walls = Build.With<DarkWoodBossFightMapParallax>("Walls");
            walls.WallMoveSpeed = 2;
            walls.WallPart1 = Build.Object("Wall1", walls.transform).transform;
            walls.WallPart2 = Build.Object("Wall2", walls.transform).transform;
            walls.WallPart2.localPosition = new Vector3(0, -10, 0);
            walls.Levitators = new[] { Build.With<Animator>("Platform1"), Build.With<Animator>("Platform2") };
            webs = Build.With<WebParallax>("Webs");
            webs.FrontWebMoveSpeed = 3;
            webs.BackWebMoveSpeed = 1;
            webs.FrontWebPart1 = Build.Object("Front1", webs.transform).transform;
            webs.FrontWebPart2 = Build.Object("Front2", webs.transform).transform;
            webs.BackWebPart1 = Build.Object("Back1", webs.transform).transform;
            webs.BackWebPart2 = Build.Object("Back2", webs.transform).transform;
            webs.FrontWebPart2.localPosition = webs.BackWebPart2.localPosition = new Vector3(0, -10, 0);
        });
        Assert.All(walls.Levitators, l => Assert.Equal("PlatformLevitation", l.CurrentState));
        // The two platforms levitate out of step.
        Assert.NotEqual(walls.Levitators[0].CurrentNormalizedTime, walls.Levitators[1].CurrentNormalizedTime);
        var pairs = new[] { walls.WallPart1, walls.WallPart2, webs.FrontWebPart1, webs.FrontWebPart2, webs.BackWebPart1, webs.BackWebPart2 };
        var firstParts = new[] { new List<float>(), new List<float>(), new List<float>() };
        for (int f = 0; f < 720; f++)
        {
            Frames(1);
            for (int i = 0; i < 3; i++)
            {
                float first = pairs[2 * i].localPosition.y;
                // Each pair (walls, front webs, back webs) stays 10 apart while scrolling.
                Assert.Equal(10, Mathf.Abs(first - pairs[2 * i + 1].localPosition.y), 0.1);
                firstParts[i].Add(first);
            }
        }
        Assert.All(firstParts, ys => Assert.InRange(ys.Min(), -10, -9.5f));
        // Each first part's y sweeps the whole range -10..10, so the pair loops rather than
        // drifting away.
        Assert.All(firstParts, ys => Assert.InRange(ys.Max(), 9.5f, 10.1f));
        NoExceptions();
    }

    [Fact]
    public void SpriteShadow()
    {
        SpriteMimic playerShadow = null, bearShadow = null, rockShadow = null;
        var material = new Material((Shader)null) { name = "SpriteLighting" };
        PresentationScenery.StartLevel(() =>
        {
            playerShadow = GameObject.Find("Player").AddComponent<SpriteMimic>();
            // isStatic and mimicMaterial are private, so they are set through Field.
            Field(playerShadow, "isStatic", false);
            Field(playerShadow, "mimicMaterial", material);
            GameObject bear = Build.Object("Bear", null, typeof(CapsuleCollider2D), typeof(BoxCollider2D), typeof(SkeletonAnimation),
                typeof(CharacterController2D), typeof(WinterBear), typeof(SpriteRenderer), typeof(SpriteMimic));
            bear.transform.position = new Vector3(60, 2, 0);
            bear.GetComponent<WinterBear>().AnimationSystem = bear.GetComponent<SkeletonAnimation>();
            bearShadow = bear.GetComponent<SpriteMimic>();
            rockShadow = Build.Object("obstacle", null, typeof(SpriteRenderer), typeof(SpriteMimic)).GetComponent<SpriteMimic>();
            rockShadow.GetComponent<SpriteRenderer>().sprite = new Sprite("Rock", new Vector2(2, 1));
            rockShadow.transform.position = new Vector3(3, 0.5f, 0);
        });
        Transform copy = playerShadow.transform.GetChild(playerShadow.transform.childCount - 1);
        // The player's shadow copy is its last child: flattened to 1.2 x 0.08, flipped in Y and
        // using the given material.
        Assert.Equal(new Vector3(1.2f, 0.08f, 1), copy.localScale);
        Assert.Same(material, copy.GetComponent<SpriteRenderer>().sharedMaterial);
        Assert.True(copy.GetComponent<SpriteRenderer>().flipY);
        var sprite = new Sprite("Run", Vector2.one);
        playerShadow.GetComponent<SpriteRenderer>().sprite = sprite;
        Frames(2);
        // The copy picks up the source's new sprite within 2 frames.
        Assert.Same(sprite, copy.GetComponent<SpriteRenderer>().sprite);

        Transform bearCopy = bearShadow.transform.GetChild(0);
        Assert.Equal(new Vector3(0, -1.3f, 0), bearCopy.localPosition);
        Assert.Equal(new Vector3(1, 0.05f, 1), bearCopy.localScale);
        // The bear keeps its copy, but its SpriteMimic has been destroyed, so the reference
        // compares equal to null.
        Assert.True(bearShadow == null);
        Transform rock = GameObject.Find("obstacle").transform;
        Assert.Equal(new Vector3(0, -0.41f, -1), rock.GetChild(0).localPosition);
        Assert.Equal("Rock", rock.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        // The rock keeps a child copy of its Rock sprite, while its SpriteMimic is gone.
        Assert.Null(rock.GetComponent<SpriteMimic>());
        NoExceptions();
    }

    private static void Field(object target, string name, object value)
    {
        // GetField returns null for a name it does not find, so a wrong name throws
        // NullReferenceException here.
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    [Fact]
    public void OffScreenSkeletons()
    {
        GameObject spider = null;
        PresentationScenery.StartLevel(() =>
        {
            spider = Build.Object("Spider", null, typeof(SkeletonAnimation), typeof(SkeletonUtility), typeof(GALRORENSpineOptimizer), typeof(GALRORENOnVisibleEvent));
            spider.transform.position = new Vector3(3, 2, 0);
            var optimizer = spider.GetComponent<GALRORENSpineOptimizer>();
            optimizer.skeletonAnimation = spider.GetComponent<SkeletonAnimation>();
            optimizer.skeletonUtility = spider.GetComponent<SkeletonUtility>();
        });
        var seen = new List<bool>();
        var events = spider.GetComponent<GALRORENOnVisibleEvent>();
        // The handlers are added after the level starts, so only later visibility changes are
        // recorded.
        events.onBecameVisible += () => seen.Add(true);
        events.onBecameInvisible += () => seen.Add(false);
        // At x 40 the spider is off screen and both Spine components switch off. Back at x 5 they
        // turn on again, and the events arrive as invisible, then visible.
        spider.transform.position = new Vector3(40, 2, 0);
        Frames(1);
        Assert.False(spider.GetComponent<SkeletonAnimation>().enabled);
        Assert.False(spider.GetComponent<SkeletonUtility>().enabled);
        spider.transform.position = new Vector3(5, 2, 0);
        Frames(1);
        Assert.True(spider.GetComponent<SkeletonAnimation>().enabled);
        Assert.True(spider.GetComponent<SkeletonUtility>().enabled);
        Assert.Equal(new[] { false, true }, seen);
        NoExceptions();
    }

    [Fact]
    public void SoulGlowAndHelpers()
    {
        SpriteRenderer glow = null;
        Transform holder = null;
        DestroyOnTime spark = null;
        PresentationScenery.StartLevel(() =>
        {
            holder = Build.With<SouldHelperScript>("SoulHolder").transform;
            holder.position = new Vector3(4, 2, 0);
            glow = Build.With<SpriteRenderer>("Glow", holder);
            glow.gameObject.AddComponent<LittleSoulGlowControl>();
            spark = Build.With<DestroyOnTime>("Spark", holder);
            spark.Lifetime = 0.5f;
        });
        // The glow and the spark have both left the holder by the time the level starts; the glow
        // keeps its world position (4, 2).
        Assert.Null(glow.transform.parent);
        Assert.Equal(new Vector3(4, 2, 0), glow.transform.position);
        Assert.Equal(0, holder.childCount);
        Frames(20);
        Assert.True(spark != null);
        Frames(15);
        // With Lifetime 0.5, the spark is alive after 20 frames and destroyed by frame 35.
        Assert.True(spark == null);
        var alphas = new List<float>();
        for (int f = 0; f < 120; f++)
        {
            Frames(1);
            alphas.Add(glow.color.a);
        }
        Assert.InRange(alphas.Min(), 0, 1.3f);
        // The glow's alpha pulses over 120 frames, swinging by at least 0.5 within 0..1.3.
        Assert.InRange(alphas.Max(), alphas.Min() + 0.5f, 1.3f);
        NoExceptions();
    }
}
