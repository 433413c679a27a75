/*
 * Holds lower and upper fog particle systems, and on Start caches the tilemap found on the object
 * tagged Map.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

public class FogParticlesController : MonoBehaviour
{
	public ParticleSystem LowerFogParticleSystem;

	public ParticleSystem UpperFogParticleSystem;

	private STETilemap _map;

	private void Start()
	{
		_map = GameObject.FindGameObjectWithTag("Map").GetComponent<STETilemap>();
	}
}
