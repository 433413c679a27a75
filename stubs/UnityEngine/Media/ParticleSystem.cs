// Stand-in for UnityEngine.ParticleSystem (Unity engine): no particles are drawn; the modules keep
// their settings as values, and Play/Stop switch the system and its children on and off.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only six of Unity's shape types have a member here; others, such as Mesh, have none.
    /// </summary>
    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4,
        Box = 5,
        Circle = 10,
        Rectangle = 18,
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>The modules' settings; saved with the object, so Instantiate copies them.</summary>
        private Settings _settings = new Settings();
        [NonSerialized]
        private bool _playing;

        public EmissionModule emission { get { return new EmissionModule(_settings); } }
        public ShapeModule shape { get { return new ShapeModule(_settings); } }
        public VelocityOverLifetimeModule velocityOverLifetime
        {
            get { return new VelocityOverLifetimeModule(_settings); }
        }

        /// <summary>A system on an inactive object is not playing.</summary>
        public bool isPlaying { get { return _playing && gameObject.activeInHierarchy; } }

        /// <summary>Plays this system and the systems of its children, as Unity does.</summary>
        public void Play()
        {
            // Unity's Play also takes an optional withChildren argument that defaults to true;
            // this stub has only the form that always plays the children too.
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system._playing = true;
            }
        }

        /// <summary>
        /// In Unity, withChildren is optional (default true) and a second optional argument picks
        /// whether live particles stay or are cleared; here the argument is required and there are
        /// no particles to keep or clear.
        /// </summary>
        public void Stop(bool withChildren)
        {
            ParticleSystem[] systems = withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
            foreach (ParticleSystem system in systems)
            {
                system._playing = false;
            }
        }

        internal sealed class Settings
        {
            public Burst[] bursts = new Burst[0];
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public Vector3 shapePosition;
            public Vector3 shapeRotation;
            public Vector3 shapeScale = Vector3.one;
            public float velocityXMultiplier;
        }

        public struct Burst
        {
            public Burst(float _time, short _count)
            {
                time = _time;
                minCount = _count;
                maxCount = _count;
                cycleCount = 1;
                repeatInterval = 0f;
            }

            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }
        }

        /// <summary>Like Unity's modules, a copy of the struct writes through to its system.</summary>
        public struct EmissionModule
        {
            private readonly Settings _settings;

            internal EmissionModule(Settings settings)
            {
                _settings = settings;
            }

            public void SetBursts(Burst[] bursts)
            {
                _settings.bursts = (Burst[])bursts.Clone();
            }

            /// <summary>Copies the bursts into the array; returns how many were copied.</summary>
            public int GetBursts(Burst[] bursts)
            {
                int count = Math.Min(bursts.Length, _settings.bursts.Length);
                Array.Copy(_settings.bursts, bursts, count);
                return count;
            }
        }

        public struct ShapeModule
        {
            private readonly Settings _settings;

            internal ShapeModule(Settings settings)
            {
                _settings = settings;
            }

            public bool enabled
            {
                get { return _settings.shapeEnabled; }
                set { _settings.shapeEnabled = value; }
            }

            public ParticleSystemShapeType shapeType
            {
                get { return _settings.shapeType; }
                set { _settings.shapeType = value; }
            }

            public Vector3 position
            {
                get { return _settings.shapePosition; }
                set { _settings.shapePosition = value; }
            }

            public Vector3 rotation
            {
                get { return _settings.shapeRotation; }
                set { _settings.shapeRotation = value; }
            }

            public Vector3 scale
            {
                get { return _settings.shapeScale; }
                set { _settings.shapeScale = value; }
            }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly Settings _settings;

            internal VelocityOverLifetimeModule(Settings settings)
            {
                _settings = settings;
            }

            public float xMultiplier
            {
                get { return _settings.velocityXMultiplier; }
                set { _settings.velocityXMultiplier = value; }
            }
        }
    }
}
