/*
 * Plays a trailer into a new 1920x1080 render texture shown on a RawImage, records in saved data
 * and shared info that the trailer was shown, and loads level 1, 1 when the video ends or any
 * button press skips it.
 */
using System.Collections;
using GALROREN.Controllers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class TrailerVideo : MonoBehaviour
{
    public GameObject BlackTint;
    public VideoPlayer VideoPlayer;
    private RenderTexture _renderTexture;
    public RawImage Image;
    public Subtitles Subtitles;
    public GameObject SkipButton;

    private void Start()
    {
        StartCoroutine(Init());
    }

    private void Update()
    {
        if (GALRORENControllerPC.player.GetAnyButtonDown())
            Skip();
    }

    IEnumerator Init()
    {
        yield return new WaitForEndOfFrame();
        _renderTexture = new CustomRenderTexture(1920, 1080);
        Image.texture = _renderTexture;
        // Written when playback starts, so a skipped trailer still counts as shown.
        GALRORENSaveSystem.SetBool("Trailer", true);
        InfoLoadManager.Instance.OurInfo.WasTrailer = true;
        VideoPlayer.loopPointReached += a => { InfoLoadManager.Instance.LoadLevel(1, 1); };
        VideoPlayer.targetTexture = _renderTexture;
        VideoPlayer.Play();
        BlackTint.SetActive(false);

        Subtitles.StartSubtitles();
    }

    public void Skip()
    {
        VideoPlayer.Stop();
        InfoLoadManager.Instance.LoadLevel(1, 1);
    }
}
