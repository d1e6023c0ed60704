/*
 * Shows a blueprint as a scaled sprite in a HUD slot and tints the slot by state every frame. Init
 * must run before ApplyBlueprint, because it looks up the child Sprite2D node that ApplyBlueprint
 * writes to. Flash and SetSelected only set fields, and _Process reads them each frame to pick the
 * tint.
 */
using Godot;

namespace Atomcraft
{
    public partial class HUDBlueprintSlot : TextureRect
    {
        private Godot.Sprite2D Sprite2D;

        private Godot.Button Button;

        public Image Image { get; private set; }

        public Blueprint CurrentBlueprint { get; private set; }

        private const float FLASH_TIME = 0.2f;

        /// <summary>
        /// Seconds of red tint left. Flash sets it and _Process counts it down.
        /// </summary>
        private float FlashDurationRemaining = 0;

        private bool IsSelected = false;

        public bool IsEmpty() => CurrentBlueprint == null;

        public void ApplyBlueprint(Blueprint blueprint)
        {
            GD.Print("Loading blueprint into HUDBlueprintSlot...");

            CurrentBlueprint = blueprint;

            // A null blueprint clears the sprite, so IsEmpty then returns true.
            if (CurrentBlueprint == null)
            {
                Sprite2D.Texture = null;
                return;
            }

            // Scales the sprite so its larger pixel side fits 64 units. For example, a 128x32
            // blueprint gives a factor of 2 and a scale of 0.5.
            float largestDimension = Mathf.Max(blueprint.Pixels.GetLength(0), blueprint.Pixels.GetLength(1));
            float fittedScaleFactor = largestDimension / 64;

            Sprite2D.Texture = blueprint.CreateTexture();
            Sprite2D.Scale = new Vector2(1 / fittedScaleFactor, 1 / fittedScaleFactor);
        }

        public void Init()
        {
            Sprite2D = GetNode<Godot.Sprite2D>("Sprite2D");
            Button = GetNode<Godot.Button>("Button");
            Button.Pressed += OnButtonPressed;
        }

        public void OnButtonPressed()
        {
        }

        public Blueprint GetBlueprintInSlot()
        {
            return CurrentBlueprint;
        }

        public void Refresh()
        {
            SimPlayerSnapshot playerSnapshot;
            Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out playerSnapshot);
        }

        public void SetSelected(bool isSelected)
        {
            IsSelected = isSelected;
        }

        /// <summary>
        /// Flashes red for a short amount of time.
        /// </summary>
        public void Flash()
        {
            FlashDurationRemaining = FLASH_TIME;
            SelfModulate = new Color(1, 0, 0, 1);
        }

        public override void _Process(double delta)
        {
            float dt = (float)delta;
            // This is read before the decrement, so the frame that drops the timer to zero or
            // below still shows red.
            bool isFlashing = FlashDurationRemaining > 0;

            if (isFlashing)
            {
                FlashDurationRemaining -= dt;
            }

            // This runs every frame and overrides the color Flash set. A selected slot is opaque
            // white and an unselected one is half-transparent.
            SelfModulate = isFlashing ? Colors.Red : (IsSelected ? Colors.White : new Color(1, 1, 1, 0.5f));
        }

        public string GetTooltipString()
        {
            if (IsEmpty())
            {
                return "Empty";
            }
            return "";
        }
    }
}
