// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): the 2D canvas: CanvasItem (visibility, modulate,
// redraws, mouse position in the item's canvas), Node2D (position, rotation and scale composed through the
// parents), Camera2D (zoom and offset: the world canvas's view) and CanvasLayer. Nothing is drawn: _Draw runs
// when a redraw is queued, and the Draw* calls do nothing.
// Written from the game's calls and the documented behaviour; no engine code runs here.
using System;

namespace Godot
{
    public partial class CanvasItem
    {
        public new partial class SignalName
        {
            public static readonly StringName Draw = "draw";
            public static readonly StringName VisibilityChanged = "visibility_changed";
            public static readonly StringName Hidden = "hidden";
        }

        private bool _visible = true;
        private bool _redrawQueued;

        public bool Visible
        {
            get => _visible;
            set => SetVisible(value);
        }

        /// <summary>Emits visibility_changed here and in the CanvasItems below whose visibility in the tree follows.</summary>
        public void SetVisible(bool visible)
        {
            if (_visible == visible) return;
            _visible = visible;
            if (!visible)
            {
                Emit(SignalName.Hidden);
                var focus = GetViewport()?.GuiGetFocusOwner();
                if (focus != null && (focus == this || IsAncestorOf(focus))) focus.ReleaseFocus();
            }
            PropagateVisibilityChanged(this);
            if (visible && Overrides(nameof(_Draw))) QueueRedraw();
        }

        internal static void PropagateVisibilityChanged(Node node)
        {
            if (node is CanvasItem ci)
            {
                ci.Emit(SignalName.VisibilityChanged);
                if (!ci._visible) return;
            }
            foreach (var c in node.ChildList.ToArray())
                if (c is CanvasItem child && child._visible) PropagateVisibilityChanged(child);
        }

        private bool IsAncestorOf(Node node)
        {
            for (var n = node.GetParent(); n != null; n = n.GetParent())
                if (n == this) return true;
            return false;
        }

        public void Show() => SetVisible(true);

        public void Hide() => SetVisible(false);

        /// <summary>
        /// In the tree, visible, and so are the CanvasItems above up to the first node that is not one;
        /// a hidden CanvasLayer or Window above hides it too.
        /// </summary>
        public bool IsVisibleInTree()
        {
            if (!IsInsideTree()) return false;
            Node n = this;
            while (n is CanvasItem ci)
            {
                if (!ci._visible) return false;
                n = n.GetParent();
            }
            for (; n != null; n = n.GetParent())
            {
                if (n is CanvasLayer layer) return layer.Visible;
                if (n is Window window) return window.Visible;
            }
            return true;
        }

        public Color Modulate { get; set; } = new Color(1, 1, 1, 1);

        public Color SelfModulate { get; set; } = new Color(1, 1, 1, 1);

        public int ZIndex { get; set; }

        public Material Material { get; set; }

        /// <summary>A node of the missing scene has the (inert) shader material its scene gave it.</summary>
        internal override void ApplySceneDefaults() => Material = new ShaderMaterial();

        // ---- drawing (inert) -------------------------------------------------------------------

        public virtual void _Draw() { }

        /// <summary>_Draw runs at the end of the frame (once, however often this is called).</summary>
        public void QueueRedraw()
        {
            if (_redrawQueued) return;
            var tree = GetTree() ?? SceneTree.Instance;
            if (tree == null) return;
            _redrawQueued = true;
            tree.QueueRedraw(this);
        }

        internal void RunDraw()
        {
            _redrawQueued = false;
            if (!IsVisibleInTree()) return;
            SafeCall(_Draw);
            Emit(SignalName.Draw);
        }

        internal override void OnEnterTree()
        {
            if (Overrides(nameof(_Draw))) QueueRedraw();
        }

        public void DrawLine(Vector2 from, Vector2 to, Color color, float width = -1f, bool antialiased = false) { }

        // ---- transforms and the mouse ----------------------------------------------------------

        /// <summary>The item's own transform relative to its parent (identity here; Node2D and Control have theirs).</summary>
        internal virtual Transform2D LocalTransform => Transform2D.Identity;

        /// <summary>
        /// The transform to the item's canvas: composed through the parent CanvasItems; a CanvasItem
        /// whose parent is not one (a plain Node, a CanvasLayer) starts from the canvas origin.
        /// </summary>
        internal Transform2D CanvasTransform
            => GetParent() is CanvasItem parent ? parent.CanvasTransform * LocalTransform : LocalTransform;

        internal static Transform2D Inverse(Transform2D t)
            => t.Determinant() == 0 ? new Transform2D(0, -t.Origin) : t.AffineInverse();

        public Rect2 GetViewportRect()
        {
            var vp = GetViewport() ?? SceneTree.Instance?.Root;
            return vp != null ? vp.GetVisibleRect() : new Rect2(0, 0, 1920, 1080);
        }

        internal CanvasLayer FindCanvasLayer()
        {
            for (var n = GetParent(); n != null; n = n.GetParent())
            {
                if (n is CanvasLayer layer) return layer;
                if (n is Viewport) return null;
            }
            return null;
        }

        /// <summary>
        /// A viewport position (e.g. the mouse's) in this item's canvas: unchanged under a CanvasLayer;
        /// in the world canvas, seen through the viewport's current Camera2D if there is one.
        /// </summary>
        internal Vector2 ViewportToCanvas(Vector2 point)
        {
            if (FindCanvasLayer() != null) return point;
            var vp = GetViewport();
            var camera = vp?.CurrentCamera;
            return camera != null ? camera.ViewportToWorld(point, vp.GetVisibleRect().Size) : point;
        }

        public Vector2 GetGlobalMousePosition() => ViewportToCanvas(Input.MousePosition);

        public Vector2 GetLocalMousePosition() => Inverse(CanvasTransform) * GetGlobalMousePosition();
    }

    public partial class Node2D
    {
        private Vector2 _position;
        private float _rotation;
        private Vector2 _scale = new(1, 1);

        public Vector2 Position
        {
            get => _position;
            set => _position = value;
        }

        public Vector2 GetPosition() => _position;

        /// <summary>Radians.</summary>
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

        public Vector2 Scale
        {
            get => _scale;
            set => _scale = value;
        }

        internal override Transform2D LocalTransform => new(_rotation, _scale, 0, _position);

        private Transform2D ParentTransform => GetParent() is CanvasItem parent ? parent.CanvasTransform : Transform2D.Identity;

        public Vector2 GlobalPosition
        {
            get => GetParent() is CanvasItem parent ? parent.CanvasTransform * _position : _position;
            set => _position = GetParent() is CanvasItem parent ? Inverse(parent.CanvasTransform) * value : value;
        }

        public Vector2 GetGlobalPosition() => GlobalPosition;

        public float GlobalRotation
        {
            get => CanvasTransform.Rotation;
            set => _rotation = value - (GetParent() is CanvasItem parent ? parent.CanvasTransform.Rotation : 0);
        }

        public Transform2D GlobalTransform
        {
            get => CanvasTransform;
            set
            {
                var local = Inverse(ParentTransform) * value;
                _position = local.Origin;
                _rotation = local.Rotation;
                _scale = local.Scale;
            }
        }

        public Vector2 ToLocal(Vector2 globalPoint) => Inverse(CanvasTransform) * globalPoint;

        public Vector2 ToGlobal(Vector2 localPoint) => CanvasTransform * localPoint;
    }

    /// <summary>
    /// The view of the world canvas: the current camera's screen centre is its global position plus
    /// Offset, and Zoom scales around it. The first enabled camera in the tree is current unless
    /// another was made current.
    /// </summary>
    public partial class Camera2D
    {
        private bool _enabled = true;

        public Vector2 Zoom { get; set; } = new(1, 1);

        public Vector2 Offset { get; set; }

        public bool Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public void MakeCurrent()
        {
            var vp = GetViewport();
            if (vp == null || !IsInsideTree()) return;
            vp.MakeCameraCurrent(this);
        }

        public bool IsCurrent() => GetViewport()?.CurrentCamera == this;

        internal Vector2 ViewportToWorld(Vector2 point, Vector2 viewportSize)
            => GlobalPosition + Offset + (point - viewportSize / 2f) / Zoom;

        internal override void OnEnterTree()
        {
            base.OnEnterTree();
            GetViewport()?.AddCamera(this);
        }

        internal override void OnExitTree()
        {
            GetViewport()?.RemoveCamera(this);
            base.OnExitTree();
        }
    }

    /// <summary>A canvas drawn over the world: its CanvasItems see viewport coordinates.</summary>
    public partial class CanvasLayer
    {
        public new partial class SignalName
        {
            public static readonly StringName VisibilityChanged = "visibility_changed";
        }

        private bool _visible = true;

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
    }
}
