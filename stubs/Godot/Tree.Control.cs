// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): Control (rectangle, transform, minimum size,
// focus, mouse filter, gui input, theme overrides) and the containers (VBox/HBox/Grid/ScrollContainer), which
// hold their children without laying them out.
// Written from the game's calls and the documented behaviour; no engine code runs here.
using System;
using System.Collections.Generic;

namespace Godot
{
    public partial class Control
    {
        public enum MouseFilterEnum { Stop = 0, Pass = 1, Ignore = 2 }

        [Flags]
        public enum SizeFlags { ShrinkBegin = 0, Fill = 1, Expand = 2, ExpandFill = 3, ShrinkCenter = 4, ShrinkEnd = 8 }

        public new partial class SignalName
        {
            public static readonly StringName GuiInput = "gui_input";
            public static readonly StringName MouseEntered = "mouse_entered";
            public static readonly StringName MouseExited = "mouse_exited";
            public static readonly StringName FocusEntered = "focus_entered";
            public static readonly StringName FocusExited = "focus_exited";
        }

        public delegate void GuiInputEventHandler(InputEvent @event);

        public event GuiInputEventHandler GuiInput
        {
            add => AddSignalHandler(SignalName.GuiInput, value);
            remove => RemoveSignalHandler(SignalName.GuiInput, value);
        }

        public event Action MouseEntered
        {
            add => AddSignalHandler(SignalName.MouseEntered, value);
            remove => RemoveSignalHandler(SignalName.MouseEntered, value);
        }

        public event Action MouseExited
        {
            add => AddSignalHandler(SignalName.MouseExited, value);
            remove => RemoveSignalHandler(SignalName.MouseExited, value);
        }

        public event Action FocusEntered
        {
            add => AddSignalHandler(SignalName.FocusEntered, value);
            remove => RemoveSignalHandler(SignalName.FocusEntered, value);
        }

        public event Action FocusExited
        {
            add => AddSignalHandler(SignalName.FocusExited, value);
            remove => RemoveSignalHandler(SignalName.FocusExited, value);
        }

        private Vector2 _position;
        private Vector2 _size;
        private Vector2 _scale = new(1, 1);
        private float _rotation;
        private Vector2 _pivotOffset;
        private Vector2 _customMinimumSize;

        // ---- rectangle and transform -----------------------------------------------------------

        /// <summary>Top-left corner relative to the parent CanvasItem (or to the canvas).</summary>
        public Vector2 Position
        {
            get => _position;
            set => _position = value;
        }

        public Vector2 GetPosition() => _position;

        /// <summary>Never smaller than the combined minimum size (CustomMinimumSize and the control's own).</summary>
        public Vector2 Size
        {
            get
            {
                var min = GetCombinedMinimumSize();
                return new Vector2(Math.Max(_size.X, min.X), Math.Max(_size.Y, min.Y));
            }
            set => _size = value;
        }

        public void SetSize(Vector2 size, bool keepOffsets = false) => Size = size;

        public Vector2 Scale
        {
            get => _scale;
            set => _scale = value;
        }

        /// <summary>Radians, around PivotOffset.</summary>
        public float Rotation
        {
            get => _rotation;
            set => _rotation = value;
        }

        public float RotationDegrees
        {
            get => _rotation * (180f / MathF.PI);
            set => _rotation = value * (MathF.PI / 180f);
        }

        public Vector2 PivotOffset
        {
            get => _pivotOffset;
            set => _pivotOffset = value;
        }

        /// <summary>Move to Position, then rotate and scale around the pivot.</summary>
        internal override Transform2D LocalTransform
        {
            get
            {
                var basis = new Transform2D(_rotation, _scale, 0, Vector2.Zero);
                return new Transform2D(basis.X, basis.Y, _position + _pivotOffset - basis.BasisXform(_pivotOffset));
            }
        }

        /// <summary>Origin of the global transform; setting it places Position there in the parent's frame.</summary>
        public Vector2 GlobalPosition
        {
            get => CanvasTransform.Origin;
            set => _position = GetParent() is CanvasItem parent ? Inverse(parent.CanvasTransform) * value : value;
        }

        public Vector2 GetGlobalPosition() => GlobalPosition;

        public Rect2 GetRect() => new(_position, Size);

        /// <summary>Global origin, and the size scaled by the global scale.</summary>
        public Rect2 GetGlobalRect()
        {
            var t = CanvasTransform;
            return new Rect2(t.Origin, t.Scale * Size);
        }

        /// <summary>True if a point of the control's canvas falls in its rectangle (rotation and scale included).</summary>
        internal bool HasCanvasPoint(Vector2 canvasPoint)
        {
            var local = Inverse(CanvasTransform) * canvasPoint;
            var size = Size;
            return local.X >= 0 && local.Y >= 0 && local.X < size.X && local.Y < size.Y;
        }

        // ---- minimum size ----------------------------------------------------------------------

        public Vector2 CustomMinimumSize
        {
            get => _customMinimumSize;
            set => _customMinimumSize = value;
        }

        /// <summary>The control's own minimum size (zero here; widgets may have one).</summary>
        public Vector2 GetMinimumSize() => OwnMinimumSize();

        internal virtual Vector2 OwnMinimumSize() => Vector2.Zero;

        internal Vector2 GetCombinedMinimumSize()
        {
            var own = GetMinimumSize();
            return new Vector2(Math.Max(own.X, _customMinimumSize.X), Math.Max(own.Y, _customMinimumSize.Y));
        }

        public SizeFlags SizeFlagsHorizontal { get; set; } = SizeFlags.Fill;

        public SizeFlags SizeFlagsVertical { get; set; } = SizeFlags.Fill;

        // ---- input and focus -------------------------------------------------------------------

        /// <summary>Stop: takes the mouse events over it; Pass: takes them and lets the parent have them too; Ignore: never gets them.</summary>
        public MouseFilterEnum MouseFilter { get; set; } = MouseFilterEnum.Stop;

        public virtual void _GuiInput(InputEvent @event) { }

        /// <summary>Marks the event being delivered as handled: it goes no further.</summary>
        public void AcceptEvent() => GetViewport()?.SetInputAsHandled();

        /// <summary>The gui_input signal, then _GuiInput unless a handler accepted the event.</summary>
        internal void DeliverGuiInput(InputEvent @event)
        {
            var vp = GetViewport();
            Emit(SignalName.GuiInput, @event);
            if (vp == null || vp.IsInputHandled() || !IsInsideTree()) return;
            SafeCall(() => _GuiInput(@event));
        }

        /// <summary>The focus is one control per viewport; the control must be in the tree.</summary>
        public void GrabFocus()
        {
            var vp = GetViewport();
            if (vp == null || !IsInsideTree())
            {
                GD.PrintErr("GrabFocus: the control is not inside the scene tree.");
                return;
            }
            vp.SetFocus(this);
        }

        public void ReleaseFocus()
        {
            var vp = GetViewport();
            if (vp != null && vp.GuiGetFocusOwner() == this) vp.SetFocus(null);
        }

        public bool HasFocus() => GetViewport()?.GuiGetFocusOwner() == this;

        public NodePath FocusNeighborLeft { get; set; } = new NodePath("");

        public NodePath FocusNeighborTop { get; set; } = new NodePath("");

        public NodePath FocusNeighborRight { get; set; } = new NodePath("");

        public NodePath FocusNeighborBottom { get; set; } = new NodePath("");

        internal override void OnExitTree()
        {
            GetViewport()?.ForgetControl(this);
            base.OnExitTree();
        }

        // ---- theme ------------------------------------------------------------------------------

        private Dictionary<string, object> _themeOverrides;

        public Theme Theme { get; set; }

        public void AddThemeFontSizeOverride(StringName name, int fontSize) => SetThemeOverride("font_size/" + name, fontSize);

        public void AddThemeFontOverride(StringName name, Font font) => SetThemeOverride("font/" + name, font);

        public void AddThemeColorOverride(StringName name, Color color) => SetThemeOverride("color/" + name, color);

        private void SetThemeOverride(string key, object value)
        {
            _themeOverrides ??= new Dictionary<string, object>();
            _themeOverrides[key] = value;
        }

        private bool TryGetThemeOverride<T>(string key, out T value)
        {
            if (_themeOverrides != null && _themeOverrides.TryGetValue(key, out var o) && o is T t)
            {
                value = t;
                return true;
            }
            value = default;
            return false;
        }

        /// <summary>The override if one was added, else the engine's fallback font.</summary>
        public Font GetThemeFont(StringName name, StringName themeType = null)
            => TryGetThemeOverride("font/" + name, out Font font) ? font : ThemeDB.FallbackFont;

        /// <summary>The override if one was added, else the default size 16.</summary>
        public int GetThemeFontSize(StringName name, StringName themeType = null)
            => TryGetThemeOverride("font_size/" + name, out int size) ? size : 16;
    }

    // ---- containers: they hold their children; nothing is laid out ---------------------------------

    public partial class Container
    {
        public new partial class SignalName
        {
            public static readonly StringName SortChildren = "sort_children";
        }

        private bool _sortQueued;

        /// <summary>Emits sort_children once, with the deferred calls at the end of the frame.</summary>
        public void QueueSort()
        {
            if (_sortQueued) return;
            _sortQueued = true;
            DeferredCalls.Enqueue(() =>
            {
                _sortQueued = false;
                if (!IsFreed && IsInsideTree()) Emit(SignalName.SortChildren);
            });
        }

        internal override void ChildrenChanged() => QueueSort();

        internal override void OnEnterTree()
        {
            base.OnEnterTree();
            QueueSort();
        }
    }

    /// <summary>
    /// ScrollVertical/ScrollHorizontal are the values of the built-in scroll bars, kept within the
    /// content: the largest child's size less the container's size.
    /// </summary>
    public partial class ScrollContainer
    {
        public enum ScrollMode { Disabled = 0, Auto = 1, ShowAlways = 2, ShowNever = 3, Reserve = 4 }

        private VScrollBar _vScrollBar;
        private HScrollBar _hScrollBar;

        public ScrollMode HorizontalScrollMode { get; set; } = ScrollMode.Auto;

        public ScrollMode VerticalScrollMode { get; set; } = ScrollMode.Auto;

        public int ScrollVertical
        {
            get => (int)GetVScrollBar().Value;
            set
            {
                UpdateScrollBars();
                GetVScrollBar().Value = value;
            }
        }

        public int ScrollHorizontal
        {
            get => (int)GetHScrollBar().Value;
            set
            {
                UpdateScrollBars();
                GetHScrollBar().Value = value;
            }
        }

        public VScrollBar GetVScrollBar() => _vScrollBar ??= new VScrollBar();

        public HScrollBar GetHScrollBar() => _hScrollBar ??= new HScrollBar();

        /// <summary>The bars' range: 0 to the content size, a page being the container's size.</summary>
        private void UpdateScrollBars()
        {
            var content = Vector2.Zero;
            foreach (var c in ChildList)
                if (c is Control control && control.Visible)
                {
                    var s = control.Size;
                    content = new Vector2(Math.Max(content.X, s.X), Math.Max(content.Y, s.Y));
                }
            var size = Size;
            var v = GetVScrollBar();
            v.MaxValue = Math.Max(content.Y, size.Y);
            v.Page = size.Y;
            var h = GetHScrollBar();
            h.MaxValue = Math.Max(content.X, size.X);
            h.Page = size.X;
        }
    }
}
