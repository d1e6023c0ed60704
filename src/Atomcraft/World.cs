/*
 * Owns the play-area child nodes, initializes them in Init and advances them each frame in
 * Process. Process also drives a drunkenness shader from the local avatar's status effect. Init
 * must run before Process or the pause hooks, since they use the nodes it resolves.
 */
using Godot;
using System;

namespace Atomcraft
{
    public partial class World : Node2D
    {
        private ShaderMaterial DrunkennessMaterial;

        public Spaceships Spaceships { get; private set; }
        public Spaceship Spaceship { get; private set; }
        public Entities Entities { get; private set; }
        public SparklingStars SparklingStars { get; private set; }

        /// <summary>
        /// Works on the shared Game.World instance, not on this node, and does nothing when no
        /// world exists.
        /// </summary>
        public static void Reset()
        {
            if (Game.World != null)
            {
                Game.World.Spaceships.ClearAllSpaceships();
                Game.World.Entities.ClearAllEntities();
            }
        }

        public World Init()
        {
            Spaceships = GetNode<Spaceships>("Spaceships").Init();
            Spaceship = GetNode<Spaceship>("Spaceship");
            Spaceship.Init();

            Entities = GetNode<Entities>("Entities");
            Entities.Init();

            SparklingStars = GetNode<SparklingStars>("SparklingStars");
            SparklingStars.Init();

            Sprite2D heatwave = GetNode<Sprite2D>("Heatwave");
            DrunkennessMaterial = heatwave.Material as ShaderMaterial;

            return this;
        }

        public void OnPaused()
        {
            Entities.OnPaused();
        }

        public void OnUnpaused()
        {
            Entities.OnUnpaused();
        }

        public void Process(float delta)
        {
            // In the editor, ships and spawning stay frozen while entities and stars still update.
            if (!Game.IsInEditor)
            {
                Spaceships.Process(delta);
                Spaceship.Process(delta);
                SpawnManager.Process(delta);
            }
            
            Entities.Process(delta);
            SparklingStars.Process(delta);

            if (Game.LocalAvatar is not null)
            {
                if (Game.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.Drunkenness))
                {
                    // Intensity peaks mid-effect: remaining 0.5 gives sin(0.5π)·0.5 = 0.5, so the
                    // wave height is 0.035. Remaining 1 or 0 gives 0, easing the wave in and out.
                    float remaining = Game.LocalAvatar.StatusEffectState.GetRemainingDuration(StatusEffectEnum.Drunkenness) / 60f;
                    float intensity = Mathf.Sin((1f - remaining) * MathF.PI) * remaining;
                    DrunkennessMaterial.SetShaderParameter("drunk_wavy", true);
                    DrunkennessMaterial.SetShaderParameter("drunk_wave_height", 0.07f * intensity);
                }
                else
                {
                    DrunkennessMaterial.SetShaderParameter("drunk_wavy", false);
                    DrunkennessMaterial.SetShaderParameter("drunk_wave_height", 0f);
                }
            }
            else
            {
                // Without a local avatar the wave is switched off each frame, so an earlier effect
                // does not stay on screen.
                DrunkennessMaterial.SetShaderParameter("drunk_wavy", false);
                DrunkennessMaterial.SetShaderParameter("drunk_wave_height", 0f);
            }
        }
    }
}
