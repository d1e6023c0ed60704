// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): the node tree: Node, CanvasItem, Node2D, Camera2D, Control, SceneTree (frames, pause, quit), Viewport, Window, Timer, Tween, containers.
// This file declares the classes; their members are in Tree.Node.cs, Tree.CanvasItem.cs, Tree.Control.cs,
// Tree.Viewport.cs, Tree.SceneTree.cs (with Engine and the main-thread SynchronizationContext) and Tree.Timer.cs.
// Written from the game's calls; no engine code runs here.
using System;
using System.Collections.Generic;

namespace Godot
{
    public partial class Node : GodotObject
    {
        public new class MethodName : GodotObject.MethodName { }
        public new class PropertyName : GodotObject.PropertyName { }
        public new partial class SignalName : GodotObject.SignalName { }
    }

    public partial class CanvasItem : Node
    {
        public new class MethodName : Node.MethodName { }
        public new class PropertyName : Node.PropertyName { }
        public new partial class SignalName : Node.SignalName { }
    }

    public partial class Node2D : CanvasItem
    {
        public new class MethodName : CanvasItem.MethodName { }
        public new class PropertyName : CanvasItem.PropertyName { }
        public new partial class SignalName : CanvasItem.SignalName { }
    }

    public partial class Control : CanvasItem
    {
        public new class MethodName : CanvasItem.MethodName { }
        public new class PropertyName : CanvasItem.PropertyName { }
        public new partial class SignalName : CanvasItem.SignalName { }
    }

    public partial class CanvasLayer : Node
    {
        public new class MethodName : Node.MethodName { }
        public new class PropertyName : Node.PropertyName { }
        public new partial class SignalName : Node.SignalName { }
    }

    public partial class Viewport : Node
    {
        public new class MethodName : Node.MethodName { }
        public new class PropertyName : Node.PropertyName { }
        public new partial class SignalName : Node.SignalName { }
    }

    public partial class Window : Viewport
    {
        public new class MethodName : Viewport.MethodName { }
        public new class PropertyName : Viewport.PropertyName { }
        public new partial class SignalName : Viewport.SignalName { }
    }

    public partial class MainLoop : GodotObject
    {
        public new class MethodName : GodotObject.MethodName { }
        public new class PropertyName : GodotObject.PropertyName { }
        public new partial class SignalName : GodotObject.SignalName { }
    }

    public partial class SceneTree : MainLoop
    {
        public new class MethodName : MainLoop.MethodName { }
        public new class PropertyName : MainLoop.PropertyName { }
        public new partial class SignalName : MainLoop.SignalName { }
    }

    public partial class Timer : Node
    {
        public new class MethodName : Node.MethodName { }
        public new class PropertyName : Node.PropertyName { }
        public new partial class SignalName : Node.SignalName { }
    }

    public partial class Tween : RefCounted
    {
        public new class MethodName : RefCounted.MethodName { }
        public new class PropertyName : RefCounted.PropertyName { }
        public new partial class SignalName : RefCounted.SignalName { }
    }

    public partial class Tweener : RefCounted
    {
        public new class MethodName : RefCounted.MethodName { }
        public new class PropertyName : RefCounted.PropertyName { }
        public new partial class SignalName : RefCounted.SignalName { }
    }

    public partial class PropertyTweener : Tweener
    {
        public new class MethodName : Tweener.MethodName { }
        public new class PropertyName : Tweener.PropertyName { }
        public new partial class SignalName : Tweener.SignalName { }
    }

    public partial class Container : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName { }
    }

    public partial class BoxContainer : Container
    {
        public new class MethodName : Container.MethodName { }
        public new class PropertyName : Container.PropertyName { }
        public new partial class SignalName : Container.SignalName { }
    }

    public partial class VBoxContainer : BoxContainer
    {
        public new class MethodName : BoxContainer.MethodName { }
        public new class PropertyName : BoxContainer.PropertyName { }
        public new partial class SignalName : BoxContainer.SignalName { }
    }

    public partial class HBoxContainer : BoxContainer
    {
        public new class MethodName : BoxContainer.MethodName { }
        public new class PropertyName : BoxContainer.PropertyName { }
        public new partial class SignalName : BoxContainer.SignalName { }
    }

    public partial class GridContainer : Container
    {
        public new class MethodName : Container.MethodName { }
        public new class PropertyName : Container.PropertyName { }
        public new partial class SignalName : Container.SignalName { }
    }

    public partial class ScrollContainer : Container
    {
        public new class MethodName : Container.MethodName { }
        public new class PropertyName : Container.PropertyName { }
        public new partial class SignalName : Container.SignalName { }
    }

    public partial class MultiplayerApi : RefCounted
    {
        public new class MethodName : RefCounted.MethodName { }
        public new class PropertyName : RefCounted.PropertyName { }
        public new partial class SignalName : RefCounted.SignalName { }
    }

    public partial class Camera2D : Node2D
    {
        public new class MethodName : Node2D.MethodName { }
        public new class PropertyName : Node2D.PropertyName { }
        public new partial class SignalName : Node2D.SignalName { }
    }

    public static partial class Engine
    {
    }

}
