/*
 * Drives an orthographic camera that follows the player inside a square around them and inside the
 * tilemap's edges, and that sets this follow aside for event pans, area views and shakes. Each
 * frame, Update refreshes the square around the player, then smooths the camera toward the
 * player's position plus velocity. It clamps the result first to that square and then to the map.
 * Setting EventTrigger raises PropertyChanged, and the handler added in Start pans to the trigger
 * before switching it. Shake requests add to shared amount and duration fields that one running
 * coroutine drains.
 */
using System.Collections;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;


public class CameraFollowSquare : MonoBehaviour, INotifyPropertyChanged
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static CameraFollowSquare Instance;

   

    /// <summary>
    /// While true, Update neither refreshes bounds nor moves the camera; BlockFollowing sets it for
    /// 0.3 seconds.
    /// </summary>
    public bool MovementBlocked;

    /// <summary>
    /// When true, the follow code leaves orthographicSize alone and Awake sets the size once
    /// through SizeSetter.
    /// </summary>
    public bool AspectUpdateNeeded;

    public float MaxCameraSize;

    public float Zoffset;

    /// <summary>
    /// Half-width of the square around the player that the camera may not leave; WaitUntilInBounds
    /// widens it for a while and eases it back.
    /// </summary>
    public float SquareBoundsSize;

    /// <summary>
    /// Seconds to hold on an event after its trigger is switched, before control returns.
    /// </summary>
    public float AtEventDelay;

    public float smoothAmount = 5f;

    /// <summary>
    /// Added to the speed-based size before clamping it to the range 5 to MaxCameraSize.
    /// </summary>
    [HideInInspector]
    public float AdditionalSizeInfluence;

    /// <summary>
    /// Camera-centre limits that keep the view inside the map, recomputed in Awake and on every
    /// follow step.
    /// </summary>
    [HideInInspector]
    public float minCameraX = 0;
    [HideInInspector]
    public float maxCameraX = 0;
    [HideInInspector]
    public float minCameraY = 0;
    [HideInInspector]
    public float maxCameraY = 0;


    private bool _listenToBounds = true;

    public float NpcHitShakeAmount = 1f;

    public float NpcHitShakeDuration = 0.005f;

    public float NpcDeathShakeAmount = 1f;

    public float NpcDeathShakeDuration = 0.005f;

    /// <summary>
    /// Maximum speed passed to the follow SmoothDamp.
    /// </summary>
    public float MoveSpeedInDamp = 10f;

    float BoundLeftX;

    float BoundRightX;

    float BoundTopY;

    float BoundBotY;

    float velocityFactor;

    public Transform Transform;

    public Transform PlayerTransform;

    public Camera Camera;

    STETilemap Map;

    Vector3 _eventPanVelocity;

    float _smoothDamp1;

    float _sizeVelocity;

    Vector2 _followVelocity;

    float DampSpeed;

    Vector3 _oldVelocity;

    InteractableObj _eventTrigger;

    /// <summary>
    /// The setter raises PropertyChanged with the name "Trigger", which starts the event pan unless
    /// one is already running.
    /// </summary>
    public InteractableObj EventTrigger
    {
        get { 
            return _eventTrigger; 
        }
        set
        {
            _eventTrigger = value;
           OnPropertyChanged("Trigger");
        }
    }

    void Awake ()
    {
        // A duplicate returns right after Destroy, so it never reads the map or changes the camera
        // size.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        _blur = GetComponent<MotionBlur>();
        Transform = transform;
        Camera = Camera.main;
        // Needs an object tagged "Map" that carries an STETilemap; the limits below are derived
        // from it.
        Map = GameObject.FindGameObjectWithTag("Map").GetComponent<STETilemap>();
        _mapTransform = Map.transform;
        // Example: MinGridX 0, cell width 1, map at x 0, MaxCameraSize 10 on a 1920x1080 screen
        // gives minCameraX = 0 + 17.78 + 0, so the left view edge sits on the map's left edge.
        minCameraX = Map.MinGridX * Map.CellSize.x + ExtentsMax().x + _mapTransform.position.x;
        maxCameraX = Map.MaxGridX * Map.CellSize.x - ExtentsMax().x + _mapTransform.position.x;
        minCameraY = Map.MinGridY * Map.CellSize.y + ExtentsMax().y + _mapTransform.position.y;
        maxCameraY = Map.MaxGridY * Map.CellSize.y - ExtentsMax().y + _mapTransform.position.y;
        if (AspectUpdateNeeded)
        {
            // With a time of 0 the SizeSetter loop never runs, so this sets the size to
            // GetSizeToFit(5) once.
            SetToSizeInTime(0, 5);
        }
    }

    void Start()
    {
        PlayerTransform = FSMCharacterControl.Instance.Transform;
        UpdateBoundsPosition();
        // Cached before any event can inflate SquareBoundsSize, so WaitUntilInBounds can return to
        // the configured value.
        _cachedSquareBoundsSize = SquareBoundsSize;
        // A change raised while an event is already running is ignored, so a second trigger cannot
        // start an overlapping pan.
        PropertyChanged += delegate (object a, PropertyChangedEventArgs b)
        { 
            if (!_isEventing)
            {
                LookAtEvent();
            }

        };
    }

	void Update () 
    {
        // Each of these modes positions the camera itself, so the follow must not also write the
        // position.
        if (_isEventing || _isShaking || _lookingAtArea || MovementBlocked) return;
        // Bounds go first so the clamp below uses the player's position from this frame.
        UpdateBoundsPosition();
	    UpdateCameraPosition();

    }
    /// <summary>
    /// Idles the player, locks input and sets GALRORENCheater.immortality before the pan starts, so
    /// the player cannot act or be hurt while the camera is away.
    /// </summary>
    void LookAtEvent()
    {
        FSMCharacterControl.Instance.SetTransition(Transition.CharacterIdle);
        FSMCharacterControl.Instance.lockCharacterInput = true;
        GALRORENCheater.immortality = true;
        _isEventing = true;
        StartCoroutine(LookingAtEvent());
    }


    private bool _isEventing;

    IEnumerator LookingAtEvent()
    {



            float evTime = Time.time;
            
            // Turning bounds off stops the square and map clamps so the camera can reach the
            // trigger's object.
            ListenToBounds = false;



            Transform switcherAttachedTransform = EventTrigger.GetComponent<ISwitcherBase>().GetAttachedGameObject().transform;
            // Vector2.Distance ignores z, so the Zoffset kept in the target does not keep the loop
            // from ending; the pan ends within 1 unit.
            while (Vector2.Distance(Transform.position, switcherAttachedTransform.position) > 1)
            {
                Transform.position = Vector3.SmoothDamp(Transform.position, switcherAttachedTransform.position + Vector3.forward * Zoffset, ref _eventPanVelocity, 0.75f);
                yield return new WaitForEndOfFrame();
            }
            float time = Time.time;

            // The trigger switches only once the camera has reached it, so the player sees the
            // change happen.
            EventTrigger.Switch(true);

            while (Time.time - time < AtEventDelay)
            {

                yield return new WaitForEndOfFrame();
            }

            GALRORENCheater.immortality = false;
            _isEventing = false;
            // Clearing the follow velocity and starting newCameraPos from the current position
            // makes the follow resume from where the pan ended instead of jumping back.
            _followVelocity = Vector3.zero;
            newCameraPos = Transform.position;
            // Waits as long again as the event has taken so far before bounds and input come back.
            yield return new WaitForSeconds(Time.time - evTime);
            // Setting true restarts WaitUntilInBounds, so the square starts wide and shrinks,
            // letting the camera drift back instead of snapping.
            ListenToBounds = true;

            FSMCharacterControl.Instance.lockCharacterInput = false;



        
       
    }
    #region Bounds

    bool _cameraWentInBounds;

    private float _cachedSquareBoundsSize;

    public bool ListenToBounds
    {
        get { return _listenToBounds; }
        set
        {
            // The coroutine is started by name so that StopCoroutine with the same name can cancel
            // a run already in progress.
            if (value)
            {
                StopCoroutine("WaitUntilInBounds");
                StartCoroutine("WaitUntilInBounds");
                _listenToBounds = true;
            }
            else
            {
                StopCoroutine("WaitUntilInBounds");
                _listenToBounds = value;
            }
        }
    }

    /// <summary>
    /// Example: a cached size of 2 starts at 10 and shrinks by 3 units per second, reaching 2 after
    /// about 2.7 seconds, when it is set back exactly.
    /// </summary>
    IEnumerator WaitUntilInBounds()
    {
        SquareBoundsSize = _cachedSquareBoundsSize*5;
        while (SquareBoundsSize > _cachedSquareBoundsSize)
        {
            SquareBoundsSize -= Time.deltaTime *3;
            yield return new WaitForEndOfFrame();
        }
        SquareBoundsSize = _cachedSquareBoundsSize;
    }

    #endregion

    private Vector3 newCameraPos;

    Vector3 _charVelocity;

    Vector2 _velDamp;

    #region CalculatePosition

    void UpdateCameraPosition()
    {
        // Skips the follow while the game is paused.
        if (Time.timeScale == 0) return;
        // Example: speed 9 with no extra influence gives 6, clamped to at least 5 and at most
        // MaxCameraSize; faster movement zooms out.
        velocityFactor = Mathf.Clamp(FSMCharacterControl.Instance.Velocity.magnitude/1.5f + AdditionalSizeInfluence, 5f, MaxCameraSize);
        
        if (!AspectUpdateNeeded)
        {Camera.orthographicSize = Mathf.SmoothDamp(Camera.orthographicSize, velocityFactor , ref _sizeVelocity, 0.5f);}
        // Recomputed every step because ExtentsMax reads the current orthographicSize for its y
        // value.
        minCameraX = Map.MinGridX * Map.CellSize.x + ExtentsMax().x + _mapTransform.position.x;
        maxCameraX = Map.MaxGridX * Map.CellSize.x - ExtentsMax().x + _mapTransform.position.x;
        minCameraY = Map.MinGridY * Map.CellSize.y + ExtentsMax().y + _mapTransform.position.y;
        maxCameraY = Map.MaxGridY * Map.CellSize.y - ExtentsMax().y + _mapTransform.position.y;
        // The target leads the player by their velocity: a player at (10,0) moving at (4,0) draws
        // the camera toward (14,0). Vector2.SmoothDamp drops z, so it is set again below.
        newCameraPos = Vector2.SmoothDamp(newCameraPos, PlayerTransform.position + FSMCharacterControl.Instance.Velocity, ref _followVelocity, 0.3f, MoveSpeedInDamp, Time.deltaTime);
        newCameraPos.z = Zoffset;


        // Square limits are applied first and the map limits after, so when the two disagree the
        // map limits win.
        if (ListenToBounds)
        {
            if (newCameraPos.x < BoundLeftX)
            {
                newCameraPos = new Vector3(BoundLeftX, newCameraPos.y, newCameraPos.z);
            }
            if (newCameraPos.x > BoundRightX)
            {
                newCameraPos = new Vector3(BoundRightX, newCameraPos.y, newCameraPos.z);
            }
            if (newCameraPos.y < BoundBotY)
            {
                newCameraPos = new Vector3(newCameraPos.x, BoundBotY, newCameraPos.z);
            }
            if (newCameraPos.y > BoundTopY)
            {
                newCameraPos = new Vector3(newCameraPos.x, BoundTopY, newCameraPos.z);
            }
            if (newCameraPos.x < minCameraX)
            {
                newCameraPos = new Vector3(minCameraX, newCameraPos.y, newCameraPos.z);
            }
            if (newCameraPos.x > maxCameraX)
            {
                newCameraPos = new Vector3(maxCameraX, newCameraPos.y, newCameraPos.z);
            }
            if (newCameraPos.y < minCameraY)
            {
                newCameraPos = new Vector3(newCameraPos.x, minCameraY, newCameraPos.z);
            }
            if (newCameraPos.y > maxCameraY)
            {
                newCameraPos = new Vector3(newCameraPos.x, maxCameraY, newCameraPos.z);
            }
        }
        // The position is written only when x is a number, so a NaN from the damping never reaches
        // the transform.
        if (!float.IsNaN(newCameraPos.x))
        {
            Transform.position = newCameraPos;
        }

        
        
    }

    /// <summary>
    /// Builds a square of half-width SquareBoundsSize centred on the player.
    /// </summary>
    void UpdateBoundsPosition()
    {
        
        BoundLeftX = PlayerTransform.position.x - SquareBoundsSize;
        BoundRightX = PlayerTransform.position.x + SquareBoundsSize;
        BoundBotY = PlayerTransform.position.y - SquareBoundsSize;
        BoundTopY = PlayerTransform.position.y + SquareBoundsSize;
    
    }

    /// <summary>
    /// Snaps at once, with no easing, and sets _lookingAtArea so Update stops following until
    /// StopAreaFollow is called.
    /// </summary>
    public void LookAtArea (Vector2 min, Vector2 max)
    {
        
        _lookingAtArea = true;
        // Only the x range sets the size; the y range affects only the centre point.
        float futureSize = GetSizeOfCameraToFitBounds(min.x, max.x);
        Vector3 middlePoint = (min + max)/2;
        middlePoint += Vector3.forward * Zoffset;
        // Example: a size of 5.625 gives (5.625 - 6) * 0.3 = -0.1125 added to each background
        // layer's scale; sizes above 6 enlarge them.
        float extrascale = (futureSize - 6)*0.3f;
        Background background = GetComponent<Background>();
        if (background != null)
        {
            background.LightFx.SetActive(false);
            foreach (var layer in background.Backgrounds)
            {
                layer.localScale += new Vector3(extrascale, extrascale, extrascale);
            }
        }
        Transform.position = middlePoint;
        Camera.orthographicSize = futureSize;
    }

    IEnumerator LookAtAreaFlow (Vector2 min, Vector2 max)
    {

        float futureSize = GetSizeOfCameraToFitBounds(min.x, max.x);
        Vector3 middlePoint = (min + max) / 2;
        middlePoint += Vector3.forward * Zoffset;
        float extrascale = (futureSize - 6) * 0.3f;
        Background background = GetComponent<Background>();
        if (background != null)
        {
            background.LightFx.SetActive(false);
            foreach (var layer in background.Backgrounds)
            {
                layer.localScale += new Vector3(extrascale, extrascale, extrascale);
            }
        }
        Transform.position = middlePoint;
        Camera.orthographicSize = futureSize; 
        yield return new WaitForEndOfFrame();

    }

    /// <summary>
    /// Resets every background layer to scale 1 and the size to MaxCameraSize rather than to the
    /// values they held before LookAtArea.
    /// </summary>
    public void StopAreaFollow()
    {
        Background background = GetComponent<Background>();

        if (background != null)
        {
            background.LightFx.SetActive(true);
            foreach (var layer in background.Backgrounds)
            {
                layer.localScale = new Vector3(1f, 1f, 1f);
            }
        }
        Camera.orthographicSize = MaxCameraSize;
        _lookingAtArea = false;
    }

    #endregion
    private bool _lookingAtArea;


    private Transform _mapTransform;

    private void OnPropertyChanged(string name)
    {
        // Copies the delegate first so it is not null-checked and then invoked after a change in
        // between.
        var eh = PropertyChanged;
        if (eh != null)
        {
            eh(this, new PropertyChangedEventArgs(name));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    bool _firstShake = true;

    /// <summary>
    /// Amounts and durations add to any shake still running; if one is running, no new coroutine
    /// starts and the running one keeps its blur and zShake settings.
    /// </summary>
    public void ShakeCamera(float amount, float duration, bool blur, float blurAmount, bool zShake = false)
    {
        shakeAmount += amount;
        startAmount = shakeAmount;
        shakeDuration += duration;
        startDuration = shakeDuration;
        _firstShake = false;


        if (!(isRunning))
        {
            StartCoroutine(Shake(blur, blurAmount, zShake));
        }

    }

    public float shakeAmount;

    public float shakeDuration;

    public float shakePercentage;

    public float startAmount;

    public float startDuration;

    bool isRunning = false;

    bool _isShaking;

    public bool smooth;

    public bool BlurOnNpcHit;

    public float BlurOnHitAmount;

    public bool BlurOnNpcDeath;

    public float BlurOnDeathAmount;

    private MotionBlur _blur;

    /// <summary>
    /// Stops following for a moment, as the older player controller asks after a hit.
    /// </summary>
    public void BlockFollowingOnTime()
    {
        StopCoroutine("BlockFollowing");
        StartCoroutine("BlockFollowing");
    }

    private IEnumerator BlockFollowing()
    {
        MovementBlocked = true;
        yield return new WaitForSeconds(0.3f);
        MovementBlocked = false;
    }

    public void ShakeOnNpcHit()
    {
        
        shakeAmount += NpcHitShakeAmount;
        // startAmount takes only this hit's amount while shakeDuration holds the running total.
        startAmount = NpcHitShakeAmount;
        shakeDuration += NpcHitShakeDuration;
        startDuration = shakeDuration;
        _firstShake = false;


        if (!(isRunning))
        {
            StartCoroutine(Shake(BlurOnNpcHit, BlurOnHitAmount, false));
        }
    }


    public void ShakeOnNpcDeath()
    {
       
        shakeAmount += NpcDeathShakeAmount;
        startAmount = NpcDeathShakeAmount;
        shakeDuration += NpcDeathShakeDuration;
        startDuration = shakeDuration;
        _firstShake = false;


        if (!(isRunning))
        {
            StartCoroutine(Shake(BlurOnNpcDeath, BlurOnDeathAmount, false));
        }

        
    }
    /// <summary>
    /// A positional shake recentres the camera on the player, clamped to the map, at each fixed
    /// step and adds a random offset. A zShake rotates the camera instead and resets its rotation
    /// to zero at the end.
    /// </summary>
    IEnumerator Shake(bool blur, float blurAmount, bool zShake = false)
    {
        isRunning = true;
        if (blur)
        {
            _blur.enabled = true;
            _blur.blurAmount = blurAmount;
        }
        // A positional shake sets _isShaking, which stops Update from following while it runs.
        if (!zShake)
        _isShaking = true;
        if (!zShake)
        {
            // Positional shakes use one sixth of the requested strength; this division happens
            // once, when the coroutine starts.
            shakeAmount /= 6f;
            startAmount /= 6f;
        }
        // Example: a duration of 0.5 with a fixedDeltaTime of 0.02 runs about 25 steps, and the
        // strength falls in step with the time left.
        while (shakeDuration > 0.01f)
        {
            Vector3 rand = UnityEngine.Random.insideUnitSphere * shakeAmount;
            // z is zeroed so the offset or rotation stays in the screen plane.
            rand.z = 0;
            if (zShake)
            {
                shakePercentage = shakeDuration / startDuration;
                shakeAmount = startAmount * shakePercentage;
                shakeDuration -= Time.fixedDeltaTime;
                if (smooth)
                {
                    Transform.eulerAngles = Vector3.Lerp(Transform.eulerAngles, rand, Time.deltaTime*smoothAmount);
                }
                else
                {
                    Transform.eulerAngles = rand;
                }
            }
            else
            {
                // The camera centres on the player itself rather than on the smoothed follow
                // position, so each random offset starts from the player.
                newCameraPos = new Vector3(PlayerTransform.position.x, PlayerTransform.position.y, Zoffset);
                if (newCameraPos.x < minCameraX)
                {
                    newCameraPos = new Vector3(minCameraX, newCameraPos.y, newCameraPos.z);
                }
                if (newCameraPos.x > maxCameraX)
                {
                    newCameraPos = new Vector3(maxCameraX, newCameraPos.y, newCameraPos.z);
                }
                if (newCameraPos.y < minCameraY)
                {
                    newCameraPos = new Vector3(newCameraPos.x, minCameraY, newCameraPos.z);
                }
                if (newCameraPos.y > maxCameraY)
                {
                    newCameraPos = new Vector3(newCameraPos.x, maxCameraY, newCameraPos.z);
                }
                Transform.position = newCameraPos;
                shakePercentage = shakeDuration / startDuration;
                shakeAmount = startAmount * shakePercentage;
                shakeDuration -= Time.fixedDeltaTime;
                Transform.position += rand;
            }

            yield return new WaitForFixedUpdate();
        }
        // Clearing _isShaking lets Update take back the camera position.
        if (!zShake)
        _isShaking = false;
        else
            Transform.eulerAngles = Vector3.zero;
        if (blur)
        {
            _blur.enabled = false;
        }
        isRunning = false;
    }

    public void SetToSizeInTime(float time, float toSize)
    {
        StartCoroutine(SizeSetter(time, toSize));
    }

    /// <summary>
    /// Lerps the requested size from 5 to toSize over t seconds and sends each value through
    /// AspectRatioFitter.GetSizeToFit. Example: t 2 at time 1 requests the value halfway between 5
    /// and toSize.
    /// </summary>
    IEnumerator SizeSetter(float t, float toSize)
    {
        float time = 0;
        Camera.orthographicSize = AspectRatioFitter.GetSizeToFit(5);
        while (time < t)
        {
            time += Time.deltaTime;
            float size = Mathf.Lerp(5, toSize, time / t);
            Camera.orthographicSize = AspectRatioFitter.GetSizeToFit(size);

            yield return new WaitForEndOfFrame();

        }
    }

    /// <summary>
    /// Lower-left corner of the current view in world space.
    /// </summary>
    Vector2 BoundsMin()
    {
        return (Vector2)Transform.position - Extents();
    }

    
    Vector2 BoundsMax()
    {
        return (Vector2)Transform.position + Extents();
    }

    /// <summary>
    /// Returns half of the x span divided by the aspect ratio. Example: 0 to 20 at 16:9 gives 10 /
    /// 1.778 = 5.625.
    /// </summary>
    float GetSizeOfCameraToFitBounds(float min, float max)
    {
        // Adding 0f makes this a float division, so the aspect ratio keeps its fraction.
        float aspect = (Screen.width + 0f) / (Screen.height + 0f);
        return ((min + max) / 2 - min) / aspect;
    }

    /// <summary>
    /// Half-width is the size times the screen's width over height, and half-height is the size.
    /// Example: size 5 at 1920x1080 gives (8.89, 5). A perspective camera logs an error and gets a
    /// zero vector.
    /// </summary>
    Vector2 Extents()
    {
        if (Camera.main.orthographic)
        {
            return new Vector2(Camera.main.orthographicSize * Screen.width / Screen.height, Camera.main.orthographicSize);
        }
        Debug.LogError("Camera is not orthographic!", Camera.main);
        return new Vector2();
    }

    /// <summary>
    /// Unlike Extents, the width comes from MaxCameraSize while the height uses the current size.
    /// </summary>
    public Vector2 ExtentsMax()
    {
        if (Camera.main.orthographic)
        {
            return new Vector2(MaxCameraSize * Screen.width / Screen.height, Camera.main.orthographicSize);
        }
        Debug.LogError("Camera is not orthographic!", Camera.main);
        return new Vector2();
    }


}
