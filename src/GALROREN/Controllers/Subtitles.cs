using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace GALROREN.Controllers
{
    /// <summary>
    /// The trailer's subtitles: while the video plays, the Text shows the line whose time span holds
    /// the video's time, and nothing between lines.
    /// </summary>
    public class Subtitles : MonoBehaviour
    {
        [Serializable]
        public class Line
        {
            public float Start;
            public float End;
            public string Text;
        }

        public Text Text;

        public VideoPlayer VideoPlayer;

        public Line[] Lines;

        public void StartSubtitles()
        {
            StopAllCoroutines();
            StartCoroutine(Show());
        }

        private IEnumerator Show()
        {
            while (VideoPlayer.isPlaying)
            {
                Text.text = LineAt((float)VideoPlayer.time);
                yield return null;
            }
            Text.text = "";
        }

        private string LineAt(float time)
        {
            foreach (Line line in Lines)
            {
                if (time >= line.Start && time < line.End)
                {
                    return line.Text;
                }
            }
            return "";
        }
    }
}
