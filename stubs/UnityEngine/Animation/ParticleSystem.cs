// Engine stand-in: UnityEngine.ParticleSystem with its modules and value types, written from their callers in src.
namespace UnityEngine
{
    /// <summary>
    /// A particle system that draws nothing: it keeps whether it plays, how many particles were
    /// emitted and the settings made on it and on its modules. Modules are views of the system (as
    /// in the engine): `var shape = ps.shape; shape.meshRenderer = r;` changes the system.
    /// </summary>
    public class ParticleSystem : Component
    {
        private bool playing;
        private MinMaxGradient colorOverLifetimeColor;
        private bool velocityOverLifetimeEnabled;
        private MinMaxCurve velocityOverLifetimeY;
        private MeshRenderer shapeMeshRenderer;
        private SkinnedMeshRenderer shapeSkinnedMeshRenderer;

        /// <summary>Particles emitted since creation (the stand-in keeps no particle lifetimes).</summary>
        internal int emittedCount;

        /// <summary>Parameters of the most recent Emit(EmitParams, count).</summary>
        internal EmitParams lastEmitParams;

        public bool isPlaying
        {
            get { return playing; }
        }

        public Color startColor { get; set; } = Color.white;

        public float startLifetime { get; set; } = 5f;

        public float startSpeed { get; set; } = 5f;

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule(this); }
        }

        public VelocityOverLifetimeModule velocityOverLifetime
        {
            get { return new VelocityOverLifetimeModule(this); }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>Fast-forwards the system by t seconds: nothing to simulate in the stand-in.</summary>
        public void Simulate(float t)
        {
        }

        public void Emit(int count)
        {
            emittedCount += count;
        }

        public void Emit(EmitParams emitParams, int count)
        {
            lastEmitParams = emitParams;
            emittedCount += count;
        }

        /// <summary>Where particles are emitted from.</summary>
        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MeshRenderer meshRenderer
            {
                get { return system.shapeMeshRenderer; }
                set { system.shapeMeshRenderer = value; }
            }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get { return system.shapeSkinnedMeshRenderer; }
                set { system.shapeSkinnedMeshRenderer = value; }
            }
        }

        /// <summary>The colour of particles over their lifetime.</summary>
        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient color
            {
                get { return system.colorOverLifetimeColor; }
                set { system.colorOverLifetimeColor = value; }
            }
        }

        /// <summary>The velocity of particles over their lifetime.</summary>
        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal VelocityOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.velocityOverLifetimeEnabled; }
                set { system.velocityOverLifetimeEnabled = value; }
            }

            public MinMaxCurve y
            {
                get { return system.velocityOverLifetimeY; }
                set { system.velocityOverLifetimeY = value; }
            }
        }

        /// <summary>A colour given as a gradient.</summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Gradient gradient)
            {
                this.gradient = gradient;
            }

            public Gradient gradient { get; set; }
        }

        /// <summary>A value given as a curve scaled by a multiplier.</summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                curveMultiplier = multiplier;
                this.curve = curve;
            }

            public float curveMultiplier { get; set; }

            public AnimationCurve curve { get; set; }
        }

        /// <summary>Per-particle values for Emit that replace the system's own.</summary>
        public struct EmitParams
        {
            public Vector3 position { get; set; }

            public float startLifetime { get; set; }

            public float startSize { get; set; }
        }
    }
}
