/*
 * Destroys its game object once it has been enabled for longer than Lifetime seconds; re-enabling
 * restarts the count.
 */
using UnityEngine;

public class DestroyOnTime : MonoBehaviour
{
	public float Lifetime;

	private float _timeAlive;

	private void OnEnable()
	{
		_timeAlive = 0f;
	}

	private void Update()
	{
		_timeAlive += Time.deltaTime;
		if (_timeAlive > Lifetime)
		{
			Object.Destroy(gameObject);
		}
	}
}
