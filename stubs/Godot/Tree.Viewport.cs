// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): Viewport (mouse position, visible rectangle, the
// focused control, cameras, and input delivery: the focused control or the control under the mouse first,
// then _UnhandledInput) and Window (size, mode, visibility, close requests). There is no real window.
// Written from the game's calls and the documented behaviour; no engine code runs here.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Godot
{
    public partial class Viewport
    {
        private Control _focus;
        private Control _hovered;
        private Control _mouseFocus;
        private bool _inputHandled;
        private int _pushDepth;
        private readonly List<Camera2D> _cameras = new();
        private Camera2D _currentCamera;

        /// <summary>The mouse position in viewport coordinates (Input's).</summary>
        public Vector2 GetMousePosition() => Input.MousePosition;

        /// <summary>Origin and size of the viewport (the window's size).</summary>
        public Rect2 GetVisibleRect() => new(Vector2.Zero, VisibleSize);

        internal virtual Vector2 VisibleSize => new(1920, 1080);

        /// <summary>Viewport to screen: the identity (no stretching, window at the screen's origin).</summary>
        public Transform2D GetScreenTransform() => Transform2D.Identity;

        public void SetInputAsHandled() => _inputHandled = true;

        public bool IsInputHandled() => _inputHandled;

        public Control GuiGetFocusOwner()
        {
            if (_focus != null && (_focus.IsFreed || !_focus.IsInsideTree())) _focus = null;
            return _focus;
        }

        /// <summary>Moves the focus: focus_exited on the old owner, then focus_entered on the new one.</summary>
        internal void SetFocus(Control control)
        {
            var old = GuiGetFocusOwner();
            if (old == control) return;
            _focus = control;
            old?.Emit(Control.SignalName.FocusExited);
            control?.Emit(Control.SignalName.FocusEntered);
        }

        /// <summary>A control leaving the tree loses the focus, the hover and the mouse grab.</summary>
        internal void ForgetControl(Control control)
        {
            if (_focus == control) SetFocus(null);
            if (_hovered == control)
            {
                _hovered = null;
                control.Emit(Control.SignalName.MouseExited);
            }
            if (_mouseFocus == control) _mouseFocus = null;
        }

        // ---- cameras ----------------------------------------------------------------------------

        internal void AddCamera(Camera2D camera)
        {
            if (!_cameras.Contains(camera)) _cameras.Add(camera);
        }

        internal void RemoveCamera(Camera2D camera)
        {
            _cameras.Remove(camera);
            if (_currentCamera == camera) _currentCamera = null;
        }

        internal void MakeCameraCurrent(Camera2D camera) => _currentCamera = camera;

        /// <summary>The camera made current if it is still enabled here, else the first enabled one to enter.</summary>
        internal Camera2D CurrentCamera
        {
            get
            {
                if (_currentCamera != null && _currentCamera.Enabled && _cameras.Contains(_currentCamera)) return _currentCamera;
                foreach (var c in _cameras)
                    if (c.Enabled) return c;
                return null;
            }
        }

        // ---- input ------------------------------------------------------------------------------

        /// <summary>
        /// Delivers an event as the engine does. Mouse events go to the visible control under the
        /// mouse (a press's release to the control that took the press): its gui_input signal and
        /// _GuiInput, then up to the parent controls while they let it pass (MouseFilter Pass) and
        /// nobody accepted it; a control with MouseFilter Stop ends it. Other events (keys) go to the
        /// focused control. An event nobody handled then goes to _UnhandledInput of the nodes, the
        /// last in tree order first, until one calls SetInputAsHandled.
        /// </summary>
        public void PushInput(InputEvent @event, bool inLocalCoords = false)
        {
            if (@event == null) return;
            // An event pushed while another is being delivered leaves the outer one's handled state alone.
            bool nested = _pushDepth > 0, outerHandled = _inputHandled;
            _pushDepth++;
            try
            {
                _inputHandled = false;
                Deliver(@event);
            }
            finally
            {
                _pushDepth--;
                if (nested) _inputHandled = outerHandled;
            }
        }

        private void Deliver(InputEvent @event)
        {

            if (@event is InputEventMouse mouse)
            {
                var position = mouse.Position;
                if (@event is InputEventMouseMotion) UpdateHover(position);

                Control target;
                var button = @event as InputEventMouseButton;
                if (_mouseFocus != null && (_mouseFocus.IsFreed || !_mouseFocus.IsInsideTree())) _mouseFocus = null;
                if (_mouseFocus != null) target = _mouseFocus;
                else target = ControlAt(position);
                if (button != null)
                {
                    if (button.Pressed && _mouseFocus == null) _mouseFocus = target;
                    else if (!button.Pressed) _mouseFocus = null;
                }

                for (var c = target; c != null && !_inputHandled; c = c.GetParent() as Control)
                {
                    if (c.MouseFilter == Control.MouseFilterEnum.Ignore) continue;
                    c.DeliverGuiInput(LocalEvent(mouse, c));
                    if (c.MouseFilter == Control.MouseFilterEnum.Stop) _inputHandled = true;
                }
            }
            else
            {
                var focus = GuiGetFocusOwner();
                if (focus != null && focus.IsVisibleInTree()) focus.DeliverGuiInput(@event);
            }

            if (!_inputHandled) DeliverUnhandled(@event);
        }

        /// <summary>The topmost visible control under a viewport position that takes mouse events.</summary>
        private Control ControlAt(Vector2 position)
        {
            var nodes = new List<Node>();
            CollectViewportNodes(this, nodes);
            Control best = null;
            bool bestOnLayer = false;
            foreach (var n in nodes)
            {
                if (n is not Control c || c.MouseFilter == Control.MouseFilterEnum.Ignore || !c.IsVisibleInTree()) continue;
                if (!c.HasCanvasPoint(c.ViewportToCanvas(position))) continue;
                bool onLayer = c.FindCanvasLayer() != null;
                // Later in tree order is drawn on top; CanvasLayers are above the world.
                if (best == null || onLayer || !bestOnLayer)
                {
                    best = c;
                    bestOnLayer = onLayer;
                }
            }
            return best;
        }

        private void UpdateHover(Vector2 position)
        {
            if (_hovered != null && (_hovered.IsFreed || !_hovered.IsInsideTree())) _hovered = null;
            var now = ControlAt(position);
            if (now == _hovered) return;
            var old = _hovered;
            _hovered = now;
            old?.Emit(Control.SignalName.MouseExited);
            now?.Emit(Control.SignalName.MouseEntered);
        }

        private static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>A copy of the mouse event with its position in the control's own coordinates.</summary>
        private static InputEvent LocalEvent(InputEventMouse mouse, Control control)
        {
            var copy = (InputEventMouse)CloneMethod.Invoke(mouse, null);
            copy.Position = CanvasItem.Inverse(control.CanvasTransform) * control.ViewportToCanvas(mouse.Position);
            return copy;
        }

        private void DeliverUnhandled(InputEvent @event)
        {
            var nodes = new List<Node>();
            CollectViewportNodes(this, nodes);
            for (int i = nodes.Count - 1; i >= 0 && !_inputHandled; i--)
            {
                var n = nodes[i];
                if (n.IsFreed || !n.CanProcess() || !n.Overrides(nameof(Node._UnhandledInput))) continue;
                Node.SafeCall(() => n._UnhandledInput(@event));
            }
        }

        /// <summary>The nodes of this viewport in tree order, without those of sub-viewports.</summary>
        private static void CollectViewportNodes(Node node, List<Node> into)
        {
            into.Add(node);
            foreach (var c in node.ChildList)
                if (c is not Viewport) CollectViewportNodes(c, into);
        }
    }

    public partial class Window
    {
        public enum ModeEnum { Windowed = 0, Minimized = 1, Maximized = 2, Fullscreen = 3, ExclusiveFullscreen = 4 }

        public new partial class SignalName
        {
            public static readonly StringName CloseRequested = "close_requested";
            public static readonly StringName VisibilityChanged = "visibility_changed";
        }

        public event Action CloseRequested
        {
            add => AddSignalHandler(SignalName.CloseRequested, value);
            remove => RemoveSignalHandler(SignalName.CloseRequested, value);
        }

        private bool _visible = true;

        /// <summary>In pixels; the root window is 1920x1080, other windows start at 100x100.</summary>
        public Vector2I Size { get; set; } = new(100, 100);

        public ModeEnum Mode { get; set; }

        internal override Vector2 VisibleSize => Size;

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                Emit(SignalName.VisibilityChanged);
                foreach (var c in ChildList.ToArray()) CanvasItem.PropagateVisibilityChanged(c);
            }
        }

        public void Show() => Visible = true;

        public void Hide() => Visible = false;

        /// <summary>Shows the window (at least minsize big), centred on its parent.</summary>
        public void PopupCentered(Vector2I? minsize = null)
        {
            if (minsize is { } min) Size = new Vector2I(Math.Max(Size.X, min.X), Math.Max(Size.Y, min.Y));
            Visible = true;
        }

        /// <summary>A window has the focus while it is shown (the game's window always has it).</summary>
        public bool HasFocus() => _visible;

        /// <summary>The game's window is window 0; embedded windows have none (-1).</summary>
        public int GetWindowId() => GetParent() == null && IsInsideTree() ? 0 : -1;

        internal void EmitCloseRequested() => Emit(SignalName.CloseRequested);
    }
}
