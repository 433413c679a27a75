/*
 * Pulses a sprite's alpha each frame as |sin(time + 2r) + 0.3|, with a random phase offset r from
 * 0 to 10 for each instance.
 */
using UnityEngine;
using Rewired;

public class LittleSoulGlowControl : MonoBehaviour {

	float _randomPart;
	SpriteRenderer _spriteRenderer;
	Color _color;

	void Start () {
		_spriteRenderer = GetComponent<SpriteRenderer>();

		_randomPart = Random.Range(0f,10f);
		_color = Color.white;
	}

	void Update () {
		_color.a = Mathf.Abs(Mathf.Sin(Time.time + _randomPart*2) + 0.3f);
		_spriteRenderer.color = _color;
	}
}
