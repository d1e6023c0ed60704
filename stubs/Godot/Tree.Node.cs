// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): Node, the scene tree's element. Names unique
// among siblings, parent and children, paths, GetNode (which creates the nodes that the missing scene files
// would hold), entering and leaving the tree with _EnterTree/_Ready/_ExitTree in the engine's order,
// process modes and pause, QueueFree/Free, CreateTween.
// Written from the game's calls and the documented behaviour; no engine code runs here.
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace Godot
{
    public partial class Node
    {
        public const long NotificationEnterTree = 10;
        public const long NotificationExitTree = 11;
        public const long NotificationReady = 13;
        public const long NotificationWMCloseRequest = 1006;

        public enum ProcessModeEnum { Inherit = 0, Pausable = 1, WhenPaused = 2, Always = 3, Disabled = 4 }

        public enum InternalMode { Disabled = 0, Front = 1, Back = 2 }

        public new partial class SignalName
        {
            public static readonly StringName Ready = "ready";
            public static readonly StringName TreeEntered = "tree_entered";
            public static readonly StringName TreeExiting = "tree_exiting";
            public static readonly StringName TreeExited = "tree_exited";
        }

        private static int _autoNameCounter = 1;

        private string _name = "";
        private Node _parent;
        private readonly List<Node> _children = new();
        private SceneTree _tree;
        private bool _readyDone;
        private bool _queuedForDeletion;

        /// <summary>Created by GetNode because no scene file holds it.</summary>
        private bool _autoCreated;

        /// <summary>Created on the way to another node or by an untyped request: may be replaced by a typed one.</summary>
        private bool _implicitPlaceholder;

        public Node() { }

        // ---- names and paths ------------------------------------------------------------------

        /// <summary>Unique among the siblings: a clashing name is changed as the engine does.</summary>
        public StringName Name
        {
            get => _name;
            set => SetName(value);
        }

        private void SetName(string name)
        {
            name = ValidName(name);
            if (name.Length == 0)
            {
                GD.PrintErr("Node name cannot be empty.");
                return;
            }
            if (name == _name) return;
            _name = name;
            if (_parent != null && _parent.FindChild(name, this) != null)
                _name = _parent.SerialName(name, this);
        }

        private static string ValidName(string name)
        {
            if (name == null) return "";
            foreach (char c in ".:@/\"%")
                name = name.Replace(c, '_');
            return name;
        }

        /// <summary>"Name2", "Name3" … (the readable form, used when a node in place is renamed).</summary>
        private string SerialName(string name, Node except)
        {
            int end = name.Length;
            while (end > 0 && char.IsDigit(name[end - 1])) end--;
            string stem = name.Substring(0, end);
            int n = end < name.Length ? int.Parse(name.Substring(end)) : 1;
            string candidate;
            do candidate = stem + (++n);
            while (FindChild(candidate, except) != null);
            return candidate;
        }

        private Node FindChild(string name, Node except = null)
        {
            foreach (var c in _children)
                if (c != except && c._name == name) return c;
            return null;
        }

        /// <summary>The engine class a node's default name comes from (Label for a game class deriving Label).</summary>
        private string EngineClassName()
        {
            for (var t = GetType(); t != null; t = t.BaseType)
                if (t.Namespace == "Godot") return t.Name;
            return GetType().Name;
        }

        public NodePath GetPath()
        {
            if (!IsInsideTree())
            {
                GD.PrintErr($"Cannot get path of node '{_name}' as it is not in a scene tree.");
                return new NodePath("");
            }
            var names = new List<string>();
            for (var n = this; n != null; n = n._parent) names.Add(n._name);
            names.Reverse();
            return new NodePath("/" + string.Join("/", names));
        }

        public Node Owner { get; set; }

        // ---- children -------------------------------------------------------------------------

        public void AddChild(Node node, bool forceReadableName = false, InternalMode @internal = InternalMode.Disabled)
        {
            if (node == null) { GD.PrintErr("AddChild: the node is null."); return; }
            if (node == this) { GD.PrintErr($"Can't add child '{node._name}' to itself."); return; }
            if (node._parent != null)
            {
                GD.PrintErr($"Can't add child '{node._name}' to '{_name}', already has a parent '{node._parent._name}'.");
                return;
            }
            if (node.IsFreed) { GD.PrintErr("AddChild: the node was freed."); return; }

            if (node._name.Length == 0)
                node._name = "@" + node.EngineClassName() + "@" + _autoNameCounter++;
            else if (FindChild(node._name) != null)
                node._name = forceReadableName ? SerialName(node._name, null) : "@" + node._name + "@" + _autoNameCounter++;

            node._parent = this;
            _children.Add(node);
            if (_tree != null)
            {
                node.PropagateEnterTree(_tree);
                node.PropagateReady();
            }
            ChildrenChanged();
        }

        public void RemoveChild(Node node)
        {
            if (node == null || node._parent != this)
            {
                GD.PrintErr($"RemoveChild: '{node?._name}' is not a child of '{_name}'.");
                return;
            }
            if (node._tree != null) node.PropagateExitTree();
            _children.Remove(node);
            node._parent = null;
            ChildrenChanged();
        }

        /// <summary>A negative index counts from the end.</summary>
        public void MoveChild(Node childNode, int toIndex)
        {
            if (childNode == null || childNode._parent != this)
            {
                GD.PrintErr("MoveChild: the node is not a child of this node.");
                return;
            }
            if (toIndex < 0) toIndex += _children.Count;
            if (toIndex < 0 || toIndex >= _children.Count)
            {
                GD.PrintErr($"MoveChild: index {toIndex} out of bounds.");
                return;
            }
            _children.Remove(childNode);
            _children.Insert(toIndex, childNode);
            ChildrenChanged();
        }

        public Collections.Array<Node> GetChildren(bool includeInternal = false) => new(_children);

        public int GetChildCount(bool includeInternal = false) => _children.Count;

        /// <summary>A negative index counts from the end; out of range gives null (and an error).</summary>
        public Node GetChild(int idx, bool includeInternal = false)
        {
            if (idx < 0) idx += _children.Count;
            if (idx < 0 || idx >= _children.Count)
            {
                GD.PrintErr($"GetChild: index {idx} out of bounds (child count {_children.Count}).");
                return null;
            }
            return _children[idx];
        }

        public int GetIndex(bool includeInternal = false) => _parent == null ? -1 : _parent._children.IndexOf(this);

        public Node GetParent() => _parent;

        public T GetParent<T>() where T : class => (T)(object)_parent;

        /// <summary>Called after the list of children changed (containers sort again).</summary>
        internal virtual void ChildrenChanged() { }

        /// <summary>This node and its descendants, in tree order (parent before children).</summary>
        internal void CollectSubtree(List<Node> into)
        {
            into.Add(this);
            foreach (var c in _children) c.CollectSubtree(into);
        }

        internal List<Node> ChildList => _children;

        // ---- GetNode ----------------------------------------------------------------------------

        /// <summary>
        /// The node at the path. Scenes are not written, so a node that the scene file would hold is
        /// created on first use: a T named after the last path element, with plain Nodes for missing
        /// nodes on the way. A placeholder made before by an untyped request or on the way to another
        /// node is replaced by a T that takes over its name, place and children; so is one that an
        /// earlier typed request made of a base type of T. A T that cannot be made (abstract, no
        /// parameterless constructor) is a missing node: an error is printed and null returned.
        /// </summary>
        public T GetNode<T>(NodePath path) where T : class
        {
            var n = Resolve(path, typeof(T), true, out _);
            if (n == null) { PrintNotFound(path); return null; }
            return (T)(object)n;
        }

        /// <summary>As GetNode&lt;T&gt;, without the error when the node cannot be made; null if it is not a T.</summary>
        public T GetNodeOrNull<T>(NodePath path) where T : class => Resolve(path, typeof(T), true, out _) as T;

        /// <summary>The node at the path; a missing one is created as a plain Node.</summary>
        public Node GetNode(NodePath path)
        {
            var n = Resolve(path, null, true, out _);
            if (n == null) PrintNotFound(path);
            return n;
        }

        public Node GetNodeOrNull(NodePath path) => Resolve(path, null, true, out _);

        private void PrintNotFound(NodePath path)
            => GD.PrintErr($"Node not found: \"{path}\" (relative to \"{(IsInsideTree() ? GetPath() : (string)_name)}\").");

        /// <summary>Walks the path, creating what is missing; null if a step cannot be taken or made.</summary>
        private Node Resolve(NodePath path, System.Type type, bool create, out bool created)
        {
            created = false;
            string p = path ?? "";
            int colon = p.IndexOf(':');
            if (colon >= 0) p = p.Substring(0, colon);
            if (p.Length == 0) return null;

            Node current = this;
            string[] names = p.Split('/', StringSplitOptions.RemoveEmptyEntries);
            int start = 0;
            if (p.StartsWith("/"))
            {
                if (_tree == null) return null;
                current = _tree.Root;
                if (names.Length == 0 || names[0] != current._name) return null;
                start = 1;
                if (names.Length == 1)
                    return type == null || type.IsInstanceOfType(current) ? current : null;
            }

            for (int i = start; i < names.Length; i++)
            {
                string name = names[i];
                bool last = i == names.Length - 1;
                if (name == ".") { if (last) return Typed(current, type); continue; }
                if (name == "..")
                {
                    current = current._parent;
                    if (current == null) return null;
                    if (last) return Typed(current, type);
                    continue;
                }
                var child = current.FindChild(name);
                if (child == null)
                {
                    if (!create) return null;
                    var make = last && type != null ? ConcreteType(type, name) : typeof(Node);
                    child = Instantiate(make);
                    if (child == null) return null;
                    child._name = ValidName(name);
                    child._autoCreated = true;
                    child._implicitPlaceholder = !(last && type != null);
                    current.AddChild(child);
                    child.ApplySceneDefaults();
                    created = true;
                }
                else if (last && type != null && !type.IsInstanceOfType(child) && child._autoCreated
                         && (child._implicitPlaceholder || child.GetType().IsAssignableFrom(type)))
                {
                    var replacement = Instantiate(ConcreteType(type, name));
                    if (replacement == null) return null;
                    child.ReplaceWith(replacement);
                    child = replacement;
                    child.ApplySceneDefaults();
                    created = true;
                }
                current = child;
            }
            return current;
        }

        /// <summary>
        /// Sets what the missing scene would have given a node that it holds, such as its art (which
        /// is missing too, so a blank placeholder).
        /// </summary>
        internal virtual void ApplySceneDefaults() { }

        /// <summary>True for the root of an instance of a PackedScene (a prefab).</summary>
        internal bool IsSceneInstance { get; set; }

        /// <summary>True when the node belongs to an instance of a PackedScene.</summary>
        internal bool InSceneInstance => IsSceneInstance || (_parent?.InSceneInstance ?? false);

        /// <summary>
        /// For an abstract type, the scene's node is an instance of a subclass: the one named like
        /// the node, as a script's class is named like its node (a "Gameplay" node that is a UIPage),
        /// else the only one whose name starts with the node's (a "Paused" node that is a PausedBanner).
        /// </summary>
        private static System.Type ConcreteType(System.Type type, string nodeName)
        {
            if (!type.IsAbstract) return type;
            var subclasses = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && type.IsAssignableFrom(t)).ToList();
            var prefixed = subclasses.Where(t => t.Name.StartsWith(nodeName, StringComparison.OrdinalIgnoreCase)).ToList();
            return subclasses.FirstOrDefault(t => string.Equals(t.Name, nodeName, StringComparison.OrdinalIgnoreCase)) ?? (prefixed.Count == 1 ? prefixed[0] : type);
        }

        private static Node Typed(Node n, System.Type type) => type == null || type.IsInstanceOfType(n) ? n : null;

        private static readonly ConcurrentDictionary<System.Type, ConstructorInfo> Constructors = new();

        /// <summary>A new node of the type, or null when the type cannot be made.</summary>
        private static Node Instantiate(System.Type type)
        {
            if (type.IsAbstract || type.IsInterface || !typeof(Node).IsAssignableFrom(type) || type.ContainsGenericParameters) return null;
            var ctor = Constructors.GetOrAdd(type, t => t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, System.Type.EmptyTypes, null));
            if (ctor == null) return null;
            try
            {
                return (Node)ctor.Invoke(null);
            }
            catch (Exception e)
            {
                GD.PrintErr($"ERROR: creating a {type.Name} failed: {Interop.Unwrap(e)}");
                return null;
            }
        }

        /// <summary>Puts a new node in this placeholder's place: name, index, owner and children move over.</summary>
        private void ReplaceWith(Node node)
        {
            var parent = _parent;
            int index = parent._children.IndexOf(this);
            var tree = _tree;
            if (tree != null)
            {
                SafeCall(() => Notification((int)NotificationExitTree));
                SafeCall(_ExitTree);
                Emit(SignalName.TreeExiting);
                OnExitTree();
                _tree = null;
            }
            node._name = _name;
            node._autoCreated = true;
            node.Owner = Owner;
            foreach (var c in _children)
            {
                c._parent = node;
                node._children.Add(c);
            }
            _children.Clear();
            parent._children[index] = node;
            node._parent = parent;
            _parent = null;
            IsFreed = true;
            if (tree != null)
            {
                node.EnterTreeSelf(tree);
                node.ReadySelf();
            }
            parent.ChildrenChanged();
        }

        // ---- the tree -----------------------------------------------------------------------------

        public SceneTree GetTree() => _tree;

        public bool IsInsideTree() => _tree != null;

        /// <summary>The nearest viewport: this node if it is one, else an ancestor's.</summary>
        public Viewport GetViewport()
        {
            for (var n = this; n != null; n = n._parent)
                if (n is Viewport v) return v;
            return null;
        }

        public Window GetWindow()
        {
            for (var n = this; n != null; n = n._parent)
                if (n is Window w) return w;
            return null;
        }

        public virtual void _EnterTree() { }
        public virtual void _Ready() { }
        public virtual void _Process(double delta) { }
        public virtual void _ExitTree() { }
        public virtual void _UnhandledInput(InputEvent @event) { }

        internal void PropagateEnterTree(SceneTree tree)
        {
            if (_tree == tree) return;
            EnterTreeSelf(tree);
            foreach (var c in _children.ToArray())
                if (c._parent == this && !c.IsFreed) c.PropagateEnterTree(tree);
        }

        private void EnterTreeSelf(SceneTree tree)
        {
            _tree = tree;
            OnEnterTree();
            SafeCall(() => Notification((int)NotificationEnterTree));
            SafeCall(_EnterTree);
            Emit(SignalName.TreeEntered);
        }

        /// <summary>Children first, then this node; _Ready runs once per node.</summary>
        internal void PropagateReady()
        {
            foreach (var c in _children.ToArray())
                if (c._parent == this && c._tree == _tree && !c.IsFreed) c.PropagateReady();
            ReadySelf();
        }

        private void ReadySelf()
        {
            if (_readyDone || _tree == null || IsFreed) return;
            _readyDone = true;
            SafeCall(() => Notification((int)NotificationReady));
            SafeCall(_Ready);
            OnReady();
            Emit(SignalName.Ready);
        }

        /// <summary>Children first (last child first), then this node.</summary>
        internal void PropagateExitTree()
        {
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                if (i >= _children.Count) continue;
                var c = _children[i];
                if (c._tree != null) c.PropagateExitTree();
            }
            SafeCall(_ExitTree);
            Emit(SignalName.TreeExiting);
            SafeCall(() => Notification((int)NotificationExitTree));
            OnExitTree();
            _tree = null;
            Emit(SignalName.TreeExited);
        }

        /// <summary>Hooks for the stand-in's own node types.</summary>
        internal virtual void OnEnterTree() { }
        internal virtual void OnReady() { }
        internal virtual void OnExitTree() { }

        /// <summary>Sends a notification to this node and all its descendants (parents first).</summary>
        public void PropagateNotification(int what)
        {
            SafeCall(() => Notification(what));
            foreach (var c in _children.ToArray())
                if (c._parent == this) c.PropagateNotification(what);
        }

        /// <summary>Runs a game callback; an exception is printed with its stack trace and the frame goes on.</summary>
        internal static void SafeCall(Action call)
        {
            try { call(); }
            catch (Exception e) { GD.PrintErr("ERROR: " + Interop.Unwrap(e)); }
        }

        // ---- processing and pause --------------------------------------------------------------

        /// <summary>Pausable by default through the root; Inherit takes the parent's mode.</summary>
        public ProcessModeEnum ProcessMode { get; set; } = ProcessModeEnum.Inherit;

        internal static bool ModeRuns(ProcessModeEnum mode, bool paused) => mode switch
        {
            ProcessModeEnum.Disabled => false,
            ProcessModeEnum.Always => true,
            ProcessModeEnum.WhenPaused => paused,
            _ => !paused,
        };

        /// <summary>True when the node is in the tree and its process mode lets it run now.</summary>
        internal bool CanProcess()
        {
            if (_tree == null) return false;
            var mode = ProcessModeEnum.Pausable;
            for (var n = this; n != null; n = n._parent)
                if (n.ProcessMode != ProcessModeEnum.Inherit) { mode = n.ProcessMode; break; }
            return ModeRuns(mode, _tree.Paused);
        }

        private static readonly ConcurrentDictionary<(System.Type, string), bool> OverrideCache = new();

        /// <summary>True if the node's class overrides the named virtual of Node (or CanvasItem/Control).</summary>
        internal bool Overrides(string method)
            => OverrideCache.GetOrAdd((GetType(), method), key =>
            {
                for (var t = key.Item1; t != null && t.Namespace != "Godot"; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                        if (m.Name == key.Item2 && m.GetBaseDefinition() != m) return true;
                return false;
            });

        // ---- freeing ------------------------------------------------------------------------------

        /// <summary>Freed at the end of the frame: it leaves the tree, then it and its children are freed.</summary>
        public void QueueFree()
        {
            if (_queuedForDeletion || IsFreed) return;
            _queuedForDeletion = true;
            SceneTree.QueueDelete(this);
        }

        internal override void OnFree()
        {
            SafeCall(() => Notification((int)NotificationPredelete));
            if (_parent != null) _parent.RemoveChild(this);
            foreach (var c in _children.ToArray())
            {
                c._parent = null;
                c.Free();
            }
            _children.Clear();
        }

        // ---- tweens -------------------------------------------------------------------------------

        /// <summary>A tween bound to this node: it runs while the node can process and dies with it.</summary>
        public Tween CreateTween()
        {
            var tree = _tree ?? SceneTree.Instance;
            if (tree == null)
            {
                GD.PrintErr("CreateTween: no SceneTree exists.");
                return null;
            }
            var tween = new Tween { BoundNode = this };
            tree.AddTween(tween);
            return tween;
        }
    }
}
