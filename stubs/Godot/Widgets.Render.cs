// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): the inert 2D render and audio nodes: AnimatedSprite2D,
// Sprite2D, AudioStreamPlayer2D, Line2D, MultiMeshInstance2D, CpuParticles2D, TileMapLayer. They keep their
// values; nothing is drawn and nothing is heard. Audio is silence, so a player stops and emits `finished` at the
// end of the frame in which it started.
// Written from the game's calls; no engine code runs here.
using System;
using System.Collections.Generic;

namespace Godot
{
    /// <summary>Keeps the animation, frame and play state; frames do not advance.</summary>
    public partial class AnimatedSprite2D : Node2D
    {
        public new class MethodName : Node2D.MethodName { }
        public new class PropertyName : Node2D.PropertyName { }
        public new partial class SignalName : Node2D.SignalName { }

        private StringName _animation = "default";
        private int _frame;
        private bool _playing;

        public SpriteFrames SpriteFrames { get; set; }

        internal override void ApplySceneDefaults()
        {
            base.ApplySceneDefaults();
            SpriteFrames = SpriteFrames.Placeholder();
        }

        /// <summary>Changing the animation goes back to its first frame.</summary>
        public StringName Animation
        {
            get => _animation;
            set
            {
                value ??= new StringName();
                if (value == _animation) return;
                _animation = value;
                _frame = 0;
            }
        }

        public int Frame
        {
            get => _frame;
            set => _frame = Math.Max(0, value);
        }

        public float SpeedScale { get; set; } = 1f;

        public bool FlipH { get; set; }

        public bool FlipV { get; set; }

        public bool IsPlaying() => _playing;

        /// <summary>Plays the named animation (from its first frame if it is another one), or resumes the current one.</summary>
        public void Play(StringName name = null, float customSpeed = 1, bool fromEnd = false)
        {
            if (name != null && !name.IsEmpty) Animation = name;
            _playing = true;
        }

        /// <summary>Stops and keeps the frame.</summary>
        public void Pause() => _playing = false;

        /// <summary>Stops and goes back to the first frame.</summary>
        public void Stop()
        {
            _playing = false;
            _frame = 0;
        }
    }

    public partial class Sprite2D : Node2D
    {
        public new class MethodName : Node2D.MethodName { }
        public new class PropertyName : Node2D.PropertyName { }
        public new partial class SignalName : Node2D.SignalName { }

        public Texture2D Texture { get; set; }

        internal override void ApplySceneDefaults()
        {
            base.ApplySceneDefaults();
            // A prefab's sprite shows its (missing, so placeholder) art, whose size projectiles use.
            if (InSceneInstance) Texture = new Texture2D();
        }

        public bool Centered { get; set; } = true;

        public Vector2 Offset { get; set; }

        public bool FlipH { get; set; }

        public bool FlipV { get; set; }

        public Rect2 RegionRect { get; set; }
    }

    /// <summary>
    /// Play starts it (Playing becomes true; nothing happens without a Stream); since the audio is silence it
    /// ends at the end of that frame (with the deferred calls): Playing becomes false and `finished` is emitted,
    /// unless it was stopped or played again before then.
    /// </summary>
    public partial class AudioStreamPlayer2D : Node2D
    {
        public new class MethodName : Node2D.MethodName { }
        public new class PropertyName : Node2D.PropertyName { }
        public new partial class SignalName : Node2D.SignalName
        {
            public static readonly StringName Finished = "finished";
        }

        public event Action Finished
        {
            add => AddSignalHandler(SignalName.Finished, value);
            remove => RemoveSignalHandler(SignalName.Finished, value);
        }

        private bool _playing;
        private int _playCount;

        public AudioStream Stream { get; set; }

        public float VolumeDb { get; set; }

        public float PitchScale { get; set; } = 1f;

        public StringName Bus { get; set; } = "Master";

        public bool Playing
        {
            get => _playing;
            set { if (value) Play(); else Stop(); }
        }

        public void Play(float fromPosition = 0)
        {
            if (Stream == null) return;
            _playing = true;
            int play = ++_playCount;
            DeferredCalls.Enqueue(() =>
            {
                if (play != _playCount || !_playing || IsFreed) return;
                _playing = false;
                Emit(SignalName.Finished);
            });
        }

        public void Stop()
        {
            _playing = false;
            _playCount++;
        }
    }

    public partial class Line2D : Node2D
    {
        public new class MethodName : Node2D.MethodName { }
        public new class PropertyName : Node2D.PropertyName { }
        public new partial class SignalName : Node2D.SignalName { }

        private readonly List<Vector2> _points = new();

        public Vector2[] Points
        {
            get => _points.ToArray();
            set
            {
                _points.Clear();
                if (value != null) _points.AddRange(value);
            }
        }

        public float Width { get; set; } = 10f;

        public Color DefaultColor { get; set; } = new Color(0.4f, 0.5f, 1f, 1f);

        /// <summary>Adds a point at index (-1 = at the end).</summary>
        public void AddPoint(Vector2 position, int index = -1)
        {
            if (index < 0 || index > _points.Count) _points.Add(position);
            else _points.Insert(index, position);
        }

        /// <summary>
        /// Moves a point. Points that the missing scenes would hold are made on first use: an index past the
        /// end adds points up to it.
        /// </summary>
        public void SetPointPosition(int index, Vector2 position)
        {
            if (index < 0) return;
            while (_points.Count <= index) _points.Add(default);
            _points[index] = position;
        }

        public void ClearPoints() => _points.Clear();
    }

    public partial class MultiMeshInstance2D : Node2D
    {
        public new class MethodName : Node2D.MethodName { }
        public new class PropertyName : Node2D.PropertyName { }
        public new partial class SignalName : Node2D.SignalName { }

        public MultiMesh Multimesh { get; set; }

        public Texture2D Texture { get; set; }
    }

    public partial class CpuParticles2D : Node2D
    {
        public new class MethodName : Node2D.MethodName { }
        public new class PropertyName : Node2D.PropertyName { }
        public new partial class SignalName : Node2D.SignalName { }

        public bool Emitting { get; set; } = true;

        public int Amount { get; set; } = 8;

        public bool OneShot { get; set; }

        /// <summary>Starts emitting again from the beginning.</summary>
        public void Restart(bool keepSeed = false) => Emitting = true;
    }

    /// <summary>Keeps the cells set (source id, atlas coordinates, alternative tile).</summary>
    public partial class TileMapLayer : Node2D
    {
        public new class MethodName : Node2D.MethodName { }
        public new class PropertyName : Node2D.PropertyName { }
        public new partial class SignalName : Node2D.SignalName { }

        private readonly Dictionary<Vector2I, (int SourceId, Vector2I AtlasCoords, int AlternativeTile)> _cells = new();

        public TileSet TileSet { get; set; }

        /// <summary>Sets a cell; source id -1, atlas coordinates (-1, -1) (the default) or alternative tile -1 erase it.</summary>
        public void SetCell(Vector2I coords, int sourceId = -1, Vector2I? atlasCoords = null, int alternativeTile = 0)
        {
            var atlas = atlasCoords ?? new Vector2I(-1, -1);
            if (sourceId < 0 || atlas == new Vector2I(-1, -1) || alternativeTile < 0) _cells.Remove(coords);
            else _cells[coords] = (sourceId, atlas, alternativeTile);
        }

        public void Clear() => _cells.Clear();
    }
}
