// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): texture and colour rectangles: TextureRect,
// NinePatchRect, Panel, ColorRect. They keep their values; nothing is drawn.
// Written from the game's calls; no engine code runs here.
using System;

namespace Godot
{
    /// <summary>MouseFilter Pass by default, as in Godot.</summary>
    public partial class TextureRect : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName { }

        public TextureRect() { MouseFilter = MouseFilterEnum.Pass; }

        public enum ExpandModeEnum : long
        {
            KeepSize = 0, IgnoreSize = 1, FitWidth = 2, FitWidthProportional = 3, FitHeight = 4, FitHeightProportional = 5
        }

        public enum StretchModeEnum : long
        {
            Scale = 0, Tile = 1, Keep = 2, KeepCentered = 3, KeepAspect = 4, KeepAspectCentered = 5, KeepAspectCovered = 6
        }

        public Texture2D Texture { get; set; }

        public ExpandModeEnum ExpandMode { get; set; } = ExpandModeEnum.KeepSize;

        public StretchModeEnum StretchMode { get; set; } = StretchModeEnum.Scale;

        public bool FlipH { get; set; }

        public bool FlipV { get; set; }
    }

    /// <summary>Lets the mouse through (MouseFilter Ignore by default, as in Godot).</summary>
    public partial class NinePatchRect : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName { }

        public NinePatchRect() { MouseFilter = MouseFilterEnum.Ignore; }

        public Texture2D Texture { get; set; }
    }

    public partial class Panel : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName { }
    }

    public partial class ColorRect : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName { }

        public Color Color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }
}
