/*
 * Runs a rain of randomly chosen prefabs from one or more spawners. On Start the component clones
 * its own object as children, so several spawners run in parallel. Each spawner runs its own
 * coroutine that instantiates a prefab every 0.1 to 0.3 seconds at a random x on the MinPosition.y
 * line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CornRain : MonoBehaviour
{
    [Range(1, 20)]
    public int SubrainsCount;

    public GameObject[] CornPrefabs;

    public Vector2 MinPosition;
    public Vector2 MaxPosition;

    private int _count;

    private void Start()
    {
        // The requested count is kept privately and SubrainsCount is zeroed before cloning, so
        // each clone copies a count of 0 and its own Start loop makes no further clones. For
        // example, 3 gives the original plus 2 clones.
        _count = SubrainsCount;
        SubrainsCount = 0;
        
        for (int i = 1; i < _count; i++)
        {
            Instantiate(gameObject, transform);
        }
    }

    private void OnEnable()
    {
        StartCoroutine(CornsSpawner());
    }

    IEnumerator CornsSpawner()
    {
        while (gameObject.activeSelf)
        {
            float delay = Random.Range(0.1f, 0.3f);
            yield return new WaitForSeconds(delay);
            int corn = Random.Range(0, CornPrefabs.Length);
            float t = Random.value;
            // The random 0..1 value is reused as the spawn x, interpolated between the two x
            // bounds.
            t =  Mathf.Lerp(MinPosition.x, MaxPosition.x, t);
            
            GameObject spawnedCorn = Instantiate(CornPrefabs[corn], new Vector3(t, MinPosition.y,0f),
                Quaternion.identity);
            // Each spawned instance is turned -90 degrees about the z axis.
            spawnedCorn.transform.Rotate(Vector3.forward, -90);
        }
    }
}
