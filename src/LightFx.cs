/*
 * Cross-fades sprite parts: one visible part fades out while a randomly chosen other part fades in
 * by the same amount, repeating while the object stays active. Start puts the object one unit
 * nearer than the Map on z, shows only Parts[0] and starts the Fade coroutine, which then drives
 * all part colors.
 */
using UnityEngine;
using System.Collections;
using Rewired;

public class LightFx : MonoBehaviour {

	public float ChangeSpeed;
	public SpriteRenderer[] Parts;

	Color _alphaZero = new Color(1,1,1,0);
	Color _fadingOut = new Color(1,1,1,1);
	Color _fadingIn = new Color(1,1,1,1);
	 
	int _currentFading;
	int _nextFading;

	void Start () {
		transform.position = new Vector3 (transform.position.x, transform.position.y, GameObject.Find("Map").transform.position.z - 1);

		transform.GetChild(0).GetComponent<SpriteRenderer>().material.renderQueue = 3001;
		transform.GetChild(1).GetComponent<SpriteRenderer>().material.renderQueue = 3001;
		transform.GetChild(2).GetComponent<SpriteRenderer>().material.renderQueue = 3001;

		Parts[0].color = Color.white;

		for (int i = 1; i < Parts.Length; ++i)
			Parts[i].color = _alphaZero;

		_currentFading = 0;
		// Integer Random.Range excludes its max, so the first target is 1 to Length-1 and is never
		// part 0.
		_nextFading = Random.Range (1, Parts.Length);

		StartCoroutine (Fade ());
	}
	
	IEnumerator Fade(){
		while (gameObject.activeSelf) {
			_fadingOut.a = 1;
			_fadingIn.a = 0;
			while (Parts[_currentFading].color.a > 0) {
				_fadingOut.a -= Time.deltaTime * ChangeSpeed;
				_fadingIn.a += Time.deltaTime * ChangeSpeed;
				Parts[_currentFading].color = _fadingOut;
				Parts[_nextFading].color = _fadingIn;
				yield return new WaitForSeconds(Time.deltaTime);
			}
			
			_currentFading = _nextFading;
			while (_currentFading == _nextFading) {
				_nextFading = Random.Range (0, Parts.Length);
			}
		}
	}
}
