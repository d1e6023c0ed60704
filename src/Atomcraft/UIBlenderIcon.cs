/*
 * A texture icon that marks itself as the hovered control in HoverSystem while the mouse is over
 * it. Init must be called once to connect the mouse signals, and it returns the icon so the call
 * can be chained.
 */
using Godot;
using MessagePack;

namespace Atomcraft {
    public partial class UIBlenderIcon : TextureRect
    {
        public UIBlenderIcon Init()
        {
            MouseEntered += OnMouseEntered;
            MouseExited += OnMouseExited;

            return this;
        }

        #region EventHandlers
        void OnMouseEntered()
        {
            HoverSystem.SetHoveredControl(this);
        }

        void OnMouseExited()
        {
            HoverSystem.UnhoverControl(this);
        }
        #endregion
    }
}
