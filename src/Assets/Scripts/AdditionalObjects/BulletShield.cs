using System.Collections;
using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// A shield (an object named "Shield") that lights up where a player's shot hits it and fades
    /// out over FadeTime.
    /// </summary>
    public class BulletShield : MonoBehaviour
    {
        public SpriteRenderer HitLight;

        public float FadeTime = 0.5f;

        public void HitLightUp(Vector3 hitPosition)
        {
            HitLight.transform.position = new Vector3(hitPosition.x, hitPosition.y, HitLight.transform.position.z);
            StopCoroutine("Fade");
            StartCoroutine("Fade");
        }

        private IEnumerator Fade()
        {
            for (float t = 0; t < FadeTime; t += Time.deltaTime)
            {
                Color color = HitLight.color;
                color.a = 1f - t / FadeTime;
                HitLight.color = color;
                yield return null;
            }
            Color faded = HitLight.color;
            faded.a = 0f;
            HitLight.color = faded;
        }
    }
}
