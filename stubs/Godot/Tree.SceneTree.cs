// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): the scene tree and its frame (process_frame,
// _Process, timers, tweens, redraws, deferred calls, freeing, the main-thread SynchronizationContext), pause
// and quit; Engine's frame counter; the main-thread SynchronizationContext that `await` continues on.
// Written from the game's calls and the documented behaviour; no engine code runs here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Godot
{
    public partial class SceneTree
    {
        public new partial class SignalName
        {
            public static readonly StringName ProcessFrame = "process_frame";
        }

        /// <summary>The tree most recently made (for the few calls that need one outside the tree).</summary>
        internal static SceneTree Instance { get; private set; }

        private static readonly List<Node> DeleteQueue = new();

        private readonly List<Tween> _tweens = new();
        private readonly List<CanvasItem> _redraws = new();
        private readonly List<Node> _processList = new();
        private readonly List<Timer> _timerList = new();
        private readonly GodotSynchronizationContext _syncContext;
        private bool _quit;

        /// <summary>
        /// Host use: makes the tree with its root window ("root", path /root) and installs the
        /// main-thread SynchronizationContext on the calling thread, so that `await`s in game code
        /// continue on it (pumped by ProcessFrame).
        /// </summary>
        public SceneTree()
        {
            Instance = this;
            Root = new Window { Size = new Vector2I(1920, 1080) };
            Root.Name = "root";
            Root.PropagateEnterTree(this);
            Root.PropagateReady();
            _syncContext = new GodotSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(_syncContext);
        }

        public Window Root { get; }

        /// <summary>Pausable nodes (the default, through the root) stop processing while true.</summary>
        public bool Paused { get; set; }

        /// <summary>Host use: the exit code given to Quit.</summary>
        public int ExitCode { get; private set; }

        /// <summary>Ends the main loop after the current frame: ProcessFrame returns false from then on.</summary>
        public void Quit(int exitCode = 0)
        {
            _quit = true;
            ExitCode = exitCode;
        }

        public Tween CreateTween()
        {
            var tween = new Tween();
            AddTween(tween);
            return tween;
        }

        internal void AddTween(Tween tween) => _tweens.Add(tween);

        internal void QueueRedraw(CanvasItem item) => _redraws.Add(item);

        internal static void QueueDelete(Node node)
        {
            lock (DeleteQueue) DeleteQueue.Add(node);
        }

        /// <summary>
        /// Host use: runs one frame. In order: the frame counter goes up; `process_frame` is emitted;
        /// _Process runs over the tree (tree order, parents before children, skipping nodes that
        /// can't process now, e.g. paused ones; an exception is printed and the frame goes on);
        /// timers and tweens advance by delta; queued _Draw calls run; deferred calls run; nodes
        /// queued for freeing are freed; Input.EndFrame(); the continuations posted to the
        /// main-thread SynchronizationContext run. Returns false once Quit was called.
        /// </summary>
        public bool ProcessFrame(double delta)
        {
            Engine.FrameCounter++;
            Engine.InFrame = true;
            try
            {
                Emit(SignalName.ProcessFrame);

                _processList.Clear();
                _timerList.Clear();
                Collect(Root);
                foreach (var node in _processList)
                {
                    if (node.IsFreed || node.GetTree() != this || !node.CanProcess()) continue;
                    Node.SafeCall(() => node._Process(delta));
                }

                foreach (var timer in _timerList)
                    if (!timer.IsFreed && timer.GetTree() == this && timer.CanProcess())
                        Node.SafeCall(() => timer.Advance(delta));

                foreach (var tween in _tweens.ToArray())
                {
                    bool alive = true;
                    Node.SafeCall(() => alive = tween.Step(delta));
                    if (!alive) _tweens.Remove(tween);
                }

                RunRedraws();
                DeferredCalls.Flush();
                FlushDeleteQueue();
                Input.EndFrame();
                _syncContext.Pump();
            }
            finally
            {
                Engine.InFrame = false;
            }
            return !_quit;
        }

        /// <summary>
        /// Host use: what happens when the game window closes. The root's children leave the tree
        /// (their _ExitTree runs, children first) and are freed; then deferred calls, freeing and
        /// posted continuations are flushed.
        /// </summary>
        public void Shutdown()
        {
            var children = Root.ChildList.ToArray();
            for (int i = children.Length - 1; i >= 0; i--)
            {
                var child = children[i];
                if (child.IsFreed || child.GetParent() != Root) continue;
                Root.RemoveChild(child);
                child.Free();
            }
            DeferredCalls.Flush();
            FlushDeleteQueue();
            _syncContext.Pump();
        }

        /// <summary>
        /// Host use: a close request of the game window. The root window emits close_requested,
        /// every node gets NotificationWMCloseRequest (the game saves and quits there), and the
        /// tree quits, as with the engine's default auto-accept-quit.
        /// </summary>
        public void CloseRequest()
        {
            Root.EmitCloseRequested();
            Root.PropagateNotification((int)Node.NotificationWMCloseRequest);
            Quit(ExitCode);
        }

        /// <summary>Nodes to process and timers to advance, in tree order.</summary>
        private void Collect(Node node)
        {
            if (node is Timer timer) _timerList.Add(timer);
            if (node.Overrides(nameof(Node._Process))) _processList.Add(node);
            foreach (var c in node.ChildList) Collect(c);
        }

        private void RunRedraws()
        {
            if (_redraws.Count == 0) return;
            var items = _redraws.ToArray();
            _redraws.Clear();
            foreach (var item in items)
                if (!item.IsFreed) item.RunDraw();
        }

        private static void FlushDeleteQueue()
        {
            while (true)
            {
                Node[] nodes;
                lock (DeleteQueue)
                {
                    if (DeleteQueue.Count == 0) return;
                    nodes = DeleteQueue.ToArray();
                    DeleteQueue.Clear();
                }
                foreach (var n in nodes)
                    if (!n.IsFreed) n.Free();
            }
        }
    }

    public static partial class Engine
    {
        /// <summary>True while the scene tree is processing a frame.</summary>
        internal static bool InFrame;

        internal static ulong FrameCounter;

        /// <summary>Number of the frame being processed (counted from 1; 0 before the first frame).</summary>
        public static ulong GetProcessFrames() => FrameCounter;

        /// <summary>The host runs frames of 1/60 s.</summary>
        public static double GetFramesPerSecond() => 60;
    }

    /// <summary>
    /// The main thread's SynchronizationContext (the engine has one too): continuations posted from
    /// any thread wait in a queue that the scene tree runs once per frame.
    /// </summary>
    internal sealed class GodotSynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback Callback, object State, ManualResetEventSlim Done)> _queue = new();
        private readonly int _mainThreadId = System.Environment.CurrentManagedThreadId;

        public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state, null));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (System.Environment.CurrentManagedThreadId == _mainThreadId)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            _queue.Enqueue((d, state, done));
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs what was posted before this call; what those post in turn waits for the next frame.</summary>
        public void Pump()
        {
            int count = _queue.Count;
            for (int i = 0; i < count && _queue.TryDequeue(out var item); i++)
            {
                try { item.Callback(item.State); }
                catch (Exception e) { GD.PrintErr("ERROR: " + Interop.Unwrap(e)); }
                finally { item.Done?.Set(); }
            }
        }
    }
}
