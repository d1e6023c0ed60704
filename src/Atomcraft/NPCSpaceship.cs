/*
 * Hovers an NPC spaceship sprite around a stored home position and switches it between its broken
 * and default animations. Init must run before the other methods, since it caches the Ship sprite,
 * applies the type's sprite frames and records the current position as home. Process moves the
 * node only while State is Idle.
 */
using Godot;
using static Atomcraft.Utils;

namespace Atomcraft
{
    public partial class NPCSpaceship : Node2D
    {
        public bool IsTakingOff => this.State == SpaceshipState.TakingOff;
        public Vector2? TargetGlobalPosition { get; private set; }
        private AnimatedSprite2D Ship;
        private AnimatedSprite2D Frame;
        private SpaceshipState State;
        private Vector2 HomeGlobalPosition;
        public Vector2I TilePos => Utils.GlobalToTileposI(GlobalPosition);
        private const float Hover_X_Period = 2.0f;
        private const float Hover_Y_Period = 3.0f;
        private const float Hover_Amplitude = 15.0f;
        public NPCSpaceshipType NPCSpaceshipType { get; private set; }
        private bool IsRepaired = false;

        public void Init(NPCSpaceshipType npcSpaceshipType)
        {
            this.NPCSpaceshipType = npcSpaceshipType;
            this.Ship = this.GetNode<AnimatedSprite2D>("Ship");
            this.Frame = this.GetNode<AnimatedSprite2D>("Frame");
            // Home starts as the node's position at Init; SetHomePosition replaces it and snaps
            // the node there.
            this.HomeGlobalPosition = this.GlobalPosition;
            this.TargetGlobalPosition = null;
            this.Ship.SpriteFrames = npcSpaceshipType.SpriteFrames;
        }
        public void SetHomePosition(Vector2 position)
        {
            this.HomeGlobalPosition = position;
            this.GlobalPosition = this.HomeGlobalPosition;
        }

        public void SetIsRepaired(bool isRepaired)
        {
            this.IsRepaired = isRepaired;
            this.Ship.Play(IsRepaired ? "default" : "broken");
        }

        public void ResetShip()
        {
            this.State = SpaceshipState.Idle;
            this.Ship.Play("default");
            this.TargetGlobalPosition = null;
        }

        private float CosineInterpolate(float start, float end, float t)
        {
            float ft = t * Mathf.Pi;
            // a rises from 0 to 1 along a cosine curve, so t=0.5 gives the midpoint and the two
            // ends ease in and out.
            float a = (1 - Mathf.Cos(ft)) / 2;
            float y = start * (1 - a) + end * a;
            return y;
        }

        public void Process(float delta)
        {
            if (this.State == SpaceshipState.Idle)
            {
                // Offsets come from absolute engine time rather than accumulated delta, so they
                // never drift. Each axis stays within 15 of home; for example, t≈3.14 s gives an X
                // offset of 15·sin(π/2)=15.
                float t = (float)Time.GetTicksMsec() / 1000.0f;
                float x = this.HomeGlobalPosition.X + Hover_Amplitude * Mathf.Sin(t / Hover_X_Period);
                float y = this.HomeGlobalPosition.Y + Hover_Amplitude * Mathf.Sin(t / Hover_Y_Period);
                this.GlobalPosition = new(x, y);
            }
        }
    }
}
