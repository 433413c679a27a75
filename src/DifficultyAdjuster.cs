/*
 * Keeps a single persistent instance across scene loads. Start subscribes to InfoLoadManager's
 * level-switch delegate one frame later. After each switch with a non-negative chapter and level,
 * it adjusts the HUD at the end of that frame for the stored difficulty. Difficulty 0 or 2 hides
 * hit points and moves the souls display to x = -450. Difficulty 2 also destroys every object
 * tagged Checkpoint.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DifficultyAdjuster : MonoBehaviour
{
	public static DifficultyAdjuster Instance;

	public void Start()
	{
		if (Instance == null)
		{
			Instance = this;
			Object.DontDestroyOnLoad(gameObject);
		}
		else
		{
			Object.Destroy(gameObject);
			return;
		}
		StartCoroutine(Setup());
	}

	private IEnumerator Setup()
	{
		yield return null;
		InfoLoadManager.OnLevelSwitchedDelegate += OnLevelSwitched;
	}

	private void OnLevelSwitched(int chapter, int lvl)
	{
		if (chapter >= 0 && lvl >= 0)
		{
			StartCoroutine(woop());
		}
	}

	private IEnumerator woop()
	{
		yield return new WaitForEndOfFrame();
		Debug.Log("woop coroutine");
		if (InfoLoadManager.Instance.OurInfo.Difficulty == 0 || InfoLoadManager.Instance.OurInfo.Difficulty == 2)
		{
			UIController.Instance.HitPoints.SetActive(false);
			UIController.Instance.Souls.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-450f, 0f, 0f);
		}
		if (InfoLoadManager.Instance.OurInfo.Difficulty == 2)
		{
			GameObject[] checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint");
			foreach (GameObject checkpoint in checkpoints)
			{
				if (checkpoint != null)
				{
					Object.Destroy(checkpoint);
				}
			}
		}
	}
}
