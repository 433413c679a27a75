/*
 * A component with a public GameObject array and an empty Update.
 */
using UnityEngine;


public class DownloadObbExample : MonoBehaviour {

	public GameObject[] ObjectsToDestroyIf;

	void Update()
	{
	}

}
