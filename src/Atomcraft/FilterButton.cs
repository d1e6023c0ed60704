/*
 * A toggle button that shows an on or an off texture to match its pressed state and, while the
 * mouse is over it, shows a translated tooltip. Init must run first, since it caches the two
 * texture nodes and the localization key. Process is not a Godot override, so its owner must call
 * it each frame.
 */
using Godot;

namespace Atomcraft
{
    public partial class FilterButton : Button
    {
        #region Nodes

        #endregion

        #region Variables Set In Inspector

        #endregion

        #region Child Access Variables

        private TextureRect TextureRectOn;
        private TextureRect TextureRectOff;
        private string LocId;

        #endregion

        public FilterButton Init(string locId)
        {
            LocId = locId;

            TextureRectOn = GetNode <TextureRect>("TextureRectOn");
            TextureRectOff = GetNode <TextureRect>("TextureRectOff");

            UpdateVisuals();

            return this;
        }
        
        public void UpdateVisuals()
        {
            // Exactly one texture shows at a time; nothing here reacts to toggling, so call this
            // again whenever ButtonPressed changes.
            TextureRectOn.Visible = ButtonPressed;
            TextureRectOff.Visible = !ButtonPressed;
        }

        public void Process(float delta)
        {
            if (GetGlobalRect().HasPoint(GetGlobalMousePosition()))
            {
                string tooltip = Tr(LocId);

                // The spaceship inventory page has its own tooltip, so the target follows
                // whichever page is current.
                if (UI.CurrentPageId == PageId.SpaceshipInventory)
                {
                    SpaceshipInventory.Tooltip.Show(tooltip);
                }
                else
                {
                    Gameplay.Tooltip.Show(tooltip);
                }
            }
        }
    }
}
