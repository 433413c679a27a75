/*
 * Moves a set of background transforms and extra sprite parts each frame so that they scroll at
 * different rates as the camera moves across the tilemap. Start finds the map and camera by tag,
 * works out the range of camera positions the parallax spans from the map's grid bounds and the
 * first background's size, and normalizes the scales. Start also turns every child sprite of
 * AdditionalParallaxes into an AdditionalParallaxPart linked back to this component. Update
 * records how far the CameraFollowSquare moved, repositions each background against the main
 * camera, and then moves each movable part.
 */
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

public class Background : MonoBehaviour
{
  public ParallaxObject[] AdditionalParallaxes;
  public Transform[] Backgrounds;
  /// <summary>
  /// Indexed in step with Backgrounds, and rewritten in place by Start.
  /// </summary>
  public float[] ParallaxScales;

  public STETilemap Map;
  public GameObject LightFx;
    
  private Transform _cam;
  private Camera _camera;
  /// <summary>
  /// Camera X range the parallax spans: the map's left and right edges, each moved inward by half
  /// the first background sprite's width.
  /// </summary>
  private float minParalaxGridX;
  private float maxParalaxGridX;
  private float minParalaxGridY;
  private float maxParalaxGridY;
  private float MaxCameraSize;
  private Vector3 _cachedCameraPos;
  /// <summary>
  /// Change in CameraFollowSquare position since the previous Update.
  /// </summary>
  public Vector3 CameraDelta;

  private List<AdditionalParallaxPart> _parallaxParts;

  private void Start()
  {
    // Falls back to a size of 5 when no CameraFollowSquare is attached to this object.
    MaxCameraSize = GetComponent<CameraFollowSquare>() == null ? 5 : GetComponent<CameraFollowSquare>().MaxCameraSize;
    _parallaxParts = new List<AdditionalParallaxPart>();
    foreach (ParallaxObject parallaxObject in AdditionalParallaxes)
    {
      if (parallaxObject.Transform == null)
      {
        continue;
      }
      SpriteRenderer[] spriteRenderers = parallaxObject.Transform.GetComponentsInChildren<SpriteRenderer>();
      foreach (SpriteRenderer sprite in spriteRenderers)
      {
        // Each child sprite gets its own part, and all parts of one object share its
        // ParallaxVector.
        AdditionalParallaxPart part = sprite.gameObject.AddComponent<AdditionalParallaxPart>();
        part.AttachedTo = this;
        part.SpeedMod = parallaxObject.ParallaxVector;
        _parallaxParts.Add(part);
      }
    }
    
    if (Backgrounds.Length == 0 || ParallaxScales.Length == 0 || Backgrounds.Length != ParallaxScales.Length)
    {
      Debug.LogError("Backgrounds: You need to finish assigning arrays before script works!");
      return;
    }
    
    Map = GameObject.FindGameObjectWithTag("Map").GetComponent<STETilemap>();
    _cam = GameObject.FindGameObjectWithTag("MainCamera").transform;
    _camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

    Debug.Log("min grid X:"+Backgrounds[0].GetComponent<SpriteRenderer>().sprite.bounds.extents.x);

    // Uses the sprite asset's extents, so the transform's scale is not included.
    minParalaxGridX = Map.MinGridX * Map.CellSize.x + Backgrounds[0].GetComponent<SpriteRenderer>().sprite.bounds.extents.x;
    maxParalaxGridX = Map.MaxGridX * Map.CellSize.x - Backgrounds[0].GetComponent<SpriteRenderer>().sprite.bounds.extents.x;
    
    Debug.Log("paralax: "+minParalaxGridX);

    // Uses the first background's world-space height and the view half-extents at MaxCameraSize
    // rather than the current size.
    minParalaxGridY = Map.MinGridY * Map.CellSize.y - Backgrounds[0].GetComponent<SpriteRenderer>().bounds.size.y + ExtentsMax().y;
    maxParalaxGridY = Map.MaxGridY * Map.CellSize.y + Backgrounds[0].GetComponent<SpriteRenderer>().bounds.size.y - ExtentsMax().y;
    
    Debug.Log(minParalaxGridY+" "+maxParalaxGridY);
    
    float max = 0;
    foreach (float scale in ParallaxScales)
    {
      if (scale > max)
      {
        max = scale;
      }
    }

    // The largest positive scale becomes 1 and others keep their ratio to it, while non-positive
    // ones are multiplied by -20, for example {2, 4, -0.1} becomes {0.5, 1, 2}.
    if (max > 0)
    {
      for (int i = 0; i < ParallaxScales.Length; i++)
      {
        if (ParallaxScales[i] > 0)
        {
          ParallaxScales[i] /= max;
        }
        else
        {
          ParallaxScales[i] *= -20;    
        }
      }
    }

    // Seeding the cache makes the first CameraDelta the movement made since Start, not the whole
    // camera position.
    _cachedCameraPos = CameraFollowSquare.Instance.Transform.position;
    
    MoveParallax();
  }

  private void Update()
  {
    CameraDelta = CameraFollowSquare.Instance.Transform.position - _cachedCameraPos;
    _cachedCameraPos = CameraFollowSquare.Instance.Transform.position;
    MoveParallax();
    MoveParallaxParts();
  }

  private void MoveParallax()
  {
    for (int i = 0; i < Backgrounds.Length; i++)
    {
      // The ratio of the camera's distance to each bound sets the offset. For bounds 0 to 10 and a
      // camera at 2.5, targetX is 3 and x is 3/4 of BoundsMax().x, while a camera at 5 gives 0.
      float targetX = (maxParalaxGridX - _cam.position.x) / (_cam.position.x - minParalaxGridX);
      float targetY = (maxParalaxGridY - _cam.position.y) / (_cam.position.y - minParalaxGridY);
      float x = (BoundsMin().x + targetX * BoundsMax().x) / (1 + targetX);
      float y = (BoundsMin().y + targetY * BoundsMax().y) / (1 + targetY);

      // A zero scale keeps this background centred on the camera.
      if (ParallaxScales[i] == 0)
      {
        y = 0;
        x = 0;
      }

      float finalTargetX = _cam.position.x + x * ParallaxScales[i];
      float finalTargetY = _cam.position.y + y;

      // A camera exactly on a bound divides by zero and gives NaN, and returning skips this and
      // every later background for the frame.
      if (float.IsNaN(finalTargetX) || float.IsNaN(finalTargetY))
      {
        return;
      }
            
      Vector3 target = new Vector3(finalTargetX, finalTargetY, Backgrounds[i].position.z);
      Backgrounds[i].position = target;
    }
  }

  private void MoveParallaxParts()
  {
    foreach (AdditionalParallaxPart part in _parallaxParts)
    {
      if (part.Movable)
      {
        part.Move();
      }
    }
  }

  private Vector2 BoundsMin()
  {
    // Half of the camera's half-width and half-height, negated.
    return -Extents() / 2;
  }

  private Vector2 BoundsMax()
  {
    return Extents() / 2;
  }
    
  private Vector2 Extents()
  {
    if(_camera.orthographic)
    {
      // The orthographic size is the half-height, and the half-width comes from the screen aspect
      // ratio.
      Vector2 extents = new Vector2(_camera.orthographicSize*Screen.width/Screen.height, _camera.orthographicSize);
      return extents;
    }
    Debug.LogError("Camera is not orthographic!",_camera);
    return new Vector2();
  }

  private Vector2 ExtentsMax()
  {
    if(Camera.main.orthographic)
    {
      Vector2 extents = new Vector2(MaxCameraSize*Screen.width/Screen.height, MaxCameraSize);
      return extents;
    }
    Debug.LogError("Camera is not orthographic!",Camera.main);
    return new Vector2();
  }
}

[System.Serializable]
public class ParallaxObject
{
  public Vector2 ParallaxVector;
  public Transform Transform;
}
