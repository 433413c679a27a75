using System.Collections;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// The flying platforms of the winter arena: they drift left at FlySpeed, and one that passes
    /// MinX comes round again at MaxX, as the arena scrolls. SetSlowy brings them to rest.
    /// </summary>
    public class WinterBossPlatformsFly : MonoBehaviour
    {
        public Transform[] PlatformTransforms;

        public float FlySpeed = 2f;

        public float MinX = -20f;

        public float MaxX = 20f;

        public float SlowDownTime = 2f;

        private void Update()
        {
            foreach (Transform platform in PlatformTransforms)
            {
                platform.position += Vector3.left * FlySpeed * Time.deltaTime;
                if (platform.position.x < MinX)
                {
                    platform.position += Vector3.right * (MaxX - MinX);
                }
            }
        }

        public void SetSlowy()
        {
            StartCoroutine(SlowDown());
        }

        private IEnumerator SlowDown()
        {
            float start = FlySpeed;
            for (float t = 0; t < SlowDownTime; t += Time.deltaTime)
            {
                FlySpeed = Mathf.Lerp(start, 0f, t / SlowDownTime);
                yield return null;
            }
            FlySpeed = 0f;
        }
    }
}
