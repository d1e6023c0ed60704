/*
 * Draws rising fire particles as instances of one multimesh of unit quads, each tinted with the
 * color of the point it came from. Init builds the multimesh and a fixed pool of slots and must
 * run before Process. Callers then assign EmissionPoints and EmissionColors, which are read at the
 * same index and so need matching lengths. Each Process call spawns particles at a fixed rate,
 * cycling through the points, then ages and moves every live particle and writes its transform and
 * color into its slot.
 */
using System;
using Godot;

namespace Atomcraft
{
    public partial class FireParticlesMMI : MultiMeshInstance2D
    {
        #region Nodes

        #endregion 

        #region Static Variables

        public static FireParticlesMMI Instance { get; private set; }

        #endregion 

        #region Variables Set In Inspector

        #endregion

        #region Child Access Variables

        /// <summary>
        /// Pool size: the particle array and the multimesh instance count both use it, so slot i in
        /// one is slot i in the other.
        /// </summary>
        private int MaxParticleCount = 100;
        private int CurrentParticleCount = 0;
        private float ParticleLifetime = 10f;
        private float SpawnAccumulator = 0f;
        /// <summary>
        /// Particles per second; at 10 one is due every 0.1 s.
        /// </summary>
        private float SpawnRate = 10f; 
        public Vector2[] EmissionPoints { get; set; }
        public Color[] EmissionColors { get; set; } 
        private int EmissionPointIndex = 0;
        private FireParticle[] Particles;

        #endregion

        public FireParticlesMMI Init()
        {
            Instance = this;

            // The format and color options are set while the instance count is still zero, because
            // Godot only allows changing them then.
            Multimesh = new MultiMesh()
            {
                TransformFormat = MultiMesh.TransformFormatEnum.Transform2D,
                InstanceCount = 0,
                Mesh = new QuadMesh
                {
                    Size = Vector2.One
                },
                UseColors = true
            };

            Multimesh.InstanceCount = MaxParticleCount;

            Particles = new FireParticle[MaxParticleCount];

            Visible = false;

            return this;
        }

        private void EmitParticle()
        {
            Vector2 emissionPoint = EmissionPoints[EmissionPointIndex];
            Color emissionColor = EmissionColors[EmissionPointIndex];

            // Reuses the first empty or expired slot; if all are alive the particle is dropped and
            // the emission point index does not advance.
            for (int i = 0; i < MaxParticleCount; i++)
            {
                if (Particles[i] == null || Particles[i].Lifetime <= 0f)
                {
                    var particle = new FireParticle()
                    {
                        GlobalPosition = ToGlobal(emissionPoint),
                        Velocity = new Vector2(0f, -10f),
                        Color = emissionColor,
                        Lifetime = ParticleLifetime
                    };

                    Particles[i] = particle;

                    EmissionPointIndex = (EmissionPointIndex + 1) % EmissionPoints.Length;

                    return;
                }
            }
        }

        public void Process(float delta)
        {
            if (Multimesh == null)
                return;

            if (EmissionPoints != null && EmissionPoints.Length != 0)
            {
                SpawnAccumulator += (float)delta;
                float spawnInterval = 1.0f / SpawnRate;

                // Emits one particle per whole interval built up and keeps the remainder, e.g. a
                // 0.25 s frame at 10 per second emits two and carries 0.05 s.
                while (SpawnAccumulator >= spawnInterval)
                {
                    EmitParticle();

                    SpawnAccumulator -= spawnInterval;
                }
            }

            for (int i = 0; i < MaxParticleCount; i++)
            {
                var particle = Particles[i];

                if (particle != null && particle.Lifetime > 0f)
                {
                    particle.Lifetime -= (float)delta;
                    particle.GlobalPosition += particle.Velocity * (float)delta; // Update global position

                    // Convert global position to local space before updating the transform
                    Vector2 localPosition = ToLocal(particle.GlobalPosition);
                    // Particles keep world positions so they don't follow the node when it moves;
                    // only the rendered transform is local, with no rotation.
                    Transform2D localXform = new Transform2D(0, localPosition);
                    Multimesh.SetInstanceTransform2D(i, localXform);

                    Multimesh.SetInstanceColor(i, particle.Color);
                }
                else
                {
                    // Empty or expired slots get the identity transform and are cleared so
                    // EmitParticle can reuse them.
                    Multimesh.SetInstanceTransform2D(i, Transform2D.Identity);
                    Particles[i] = null; // Reset the particle
                }
            }
        }
    }

    /// <summary>
    /// State for one particle; Lifetime counts down in seconds and frees its slot once it reaches
    /// zero or less.
    /// </summary>
    public class FireParticle
    {
        public Vector2 GlobalPosition;
        public Vector2 Velocity;
        public Color Color;
        public float Lifetime;
    }
}
