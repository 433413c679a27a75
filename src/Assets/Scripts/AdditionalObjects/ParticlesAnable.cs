using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// A burst of particles (a checkpoint's) played at a given place.
    /// </summary>
    public class ParticlesAnable : MonoBehaviour
    {
        public ParticleSystem Particles;

        public void ParticleEnable(Vector3 position)
        {
            Particles.transform.position = position;
            Particles.Play();
        }
    }
}
