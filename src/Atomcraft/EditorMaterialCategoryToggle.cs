/*
 * Category toggle for the material palette: pressing its button flips an enabled flag, swaps
 * between the two textures passed to Init, and has the palette re-filter.
 */
using Godot;

namespace Atomcraft
{
    public partial class EditorMaterialCategoryToggle : Control
    {
        private TextureRect TextureRect;
        private Button Button;

        // state
        public bool IsEnabled { get; private set; }

        // assets
        private Texture2D EnabledTexture;
        private Texture2D DisabledTexture;

        /// <summary>
        /// Must run before any press, since it subscribes the handler and stores the textures that
        /// handler swaps between; every toggle starts enabled.
        /// </summary>
        public EditorMaterialCategoryToggle Init(Texture2D enabledTexture, Texture2D disabledTexture)
        {
            TextureRect = GetNode<TextureRect>("TextureRect");
            Button = GetNode<Button>("Button");
            Button.Pressed += OnButtonPressed;

            EnabledTexture = enabledTexture;
            DisabledTexture = disabledTexture;

            // start enabled
            IsEnabled = true;
            TextureRect.Texture = EnabledTexture;
            return this;
        }

        private void OnButtonPressed()
        {
            IsEnabled = !IsEnabled;
            TextureRect.Texture = IsEnabled ? EnabledTexture : DisabledTexture;

            // Called after the flip so the palette is rebuilt with this toggle in its new state.
            EditorMaterialPalette.RefreshMaterials();
        }
    }
}
