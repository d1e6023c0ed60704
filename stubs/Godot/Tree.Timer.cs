// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): Timer (counts down with the frames' process time,
// emits `timeout`) and Tween with its PropertyTweener (interpolates a property from its current value to a
// final one over a duration, with the engine's transition and easing curves; emits `finished`).
// Written from the game's calls and the documented behaviour; no engine code runs here.
using System;
using System.Collections.Generic;

namespace Godot
{
    /// <summary>
    /// Counts down while in the tree and able to process (a paused tree stops pausable timers).
    /// Start needs the timer in the tree; Autostart starts it when it becomes ready.
    /// </summary>
    public partial class Timer
    {
        public new partial class SignalName
        {
            public static readonly StringName Timeout = "timeout";
        }

        public event Action Timeout
        {
            add => AddSignalHandler(SignalName.Timeout, value);
            remove => RemoveSignalHandler(SignalName.Timeout, value);
        }

        private double _waitTime = 1.0;
        private double _timeLeft;
        private bool _running;

        /// <summary>Seconds; must be above zero.</summary>
        public double WaitTime
        {
            get => _waitTime;
            set
            {
                if (value <= 0)
                {
                    GD.PrintErr("Time should be greater than zero.");
                    return;
                }
                _waitTime = value;
            }
        }

        public bool OneShot { get; set; }

        public bool Autostart { get; set; }

        /// <summary>A paused timer keeps its time left and does not count down.</summary>
        public bool Paused { get; set; }

        public double TimeLeft => _running ? _timeLeft : 0;

        /// <summary>(Re)starts the countdown from timeSec if above zero (which becomes WaitTime), else from WaitTime.</summary>
        public void Start(double timeSec = -1)
        {
            if (!IsInsideTree())
            {
                GD.PrintErr("Unable to start the timer because it's not inside the scene tree. Either add it or set autostart to true.");
                return;
            }
            if (timeSec > 0) _waitTime = timeSec;
            _timeLeft = _waitTime;
            _running = true;
        }

        public void Stop()
        {
            _running = false;
            _timeLeft = 0;
        }

        public bool IsStopped() => !_running;

        internal override void OnReady()
        {
            if (Autostart) Start();
        }

        /// <summary>One frame's process time: on reaching zero a one-shot timer stops, others go round again; then `timeout`.</summary>
        internal void Advance(double delta)
        {
            if (!_running || Paused) return;
            _timeLeft -= delta;
            if (_timeLeft > 0) return;
            if (OneShot) Stop();
            else _timeLeft = Math.Max(_timeLeft + _waitTime, 0.0001);
            Emit(SignalName.Timeout);
        }
    }

    /// <summary>
    /// A sequence of tweeners, run one after another by the scene tree each frame. A tween made by
    /// Node.CreateTween runs only while that node can process and is killed when it is freed. Once
    /// every tweener is done it emits `finished` and is no longer valid.
    /// </summary>
    public partial class Tween
    {
        public enum TransitionType { Linear = 0, Sine = 1, Quint = 2, Quart = 3, Quad = 4, Expo = 5, Elastic = 6, Cubic = 7, Circ = 8, Bounce = 9, Back = 10, Spring = 11 }

        public enum EaseType { In = 0, Out = 1, InOut = 2, OutIn = 3 }

        public new partial class SignalName
        {
            public static readonly StringName Finished = "finished";
        }

        public event Action Finished
        {
            add => AddSignalHandler(SignalName.Finished, value);
            remove => RemoveSignalHandler(SignalName.Finished, value);
        }

        private readonly List<Tweener> _tweeners = new();
        private int _current;
        private bool _valid = true;

        internal Node BoundNode { get; set; }

        /// <summary>Animates the property (a name, or name:component such as "modulate:a") to finalVal over duration seconds.</summary>
        public PropertyTweener TweenProperty(GodotObject @object, NodePath property, Variant finalVal, double duration)
        {
            var tweener = new PropertyTweener(@object, property, finalVal.Obj, duration);
            _tweeners.Add(tweener);
            return tweener;
        }

        public bool IsValid() => _valid;

        public void Kill() => _valid = false;

        /// <summary>Advances by one frame; false once the tween is over (finished or killed).</summary>
        internal bool Step(double delta)
        {
            if (!_valid) return false;
            if (BoundNode != null)
            {
                if (BoundNode.IsFreed) { _valid = false; return false; }
                if (!BoundNode.CanProcess()) return true;
            }
            if (_tweeners.Count == 0)
            {
                GD.PrintErr("Tween without commands, aborting.");
                _valid = false;
                return false;
            }
            while (_current < _tweeners.Count && delta >= 0)
            {
                var tweener = _tweeners[_current];
                if (!tweener.Step(ref delta)) break;
                _current++;
                tweener.EmitFinished();
                if (!_valid) return false;
            }
            if (_current < _tweeners.Count) return true;
            _valid = false;
            Emit(SignalName.Finished);
            return false;
        }

        /// <summary>The curve's value at t in [0, 1].</summary>
        internal static double Interpolate(TransitionType trans, EaseType ease, double t)
        {
            if (trans == TransitionType.Linear) return t;
            return ease switch
            {
                EaseType.In => EaseIn(trans, t),
                EaseType.Out => 1 - EaseIn(trans, 1 - t),
                EaseType.InOut => t < 0.5 ? EaseIn(trans, 2 * t) / 2 : 1 - EaseIn(trans, 2 - 2 * t) / 2,
                _ => t < 0.5 ? (1 - EaseIn(trans, 1 - 2 * t)) / 2 : 0.5 + EaseIn(trans, 2 * t - 1) / 2,
            };
        }

        /// <summary>The ease-in form of each transition (the others are derived from it).</summary>
        private static double EaseIn(TransitionType trans, double t)
        {
            const double back = 1.70158;
            switch (trans)
            {
                case TransitionType.Sine: return 1 - Math.Cos(t * Math.PI / 2);
                case TransitionType.Quad: return t * t;
                case TransitionType.Cubic: return t * t * t;
                case TransitionType.Quart: return t * t * t * t;
                case TransitionType.Quint: return t * t * t * t * t;
                case TransitionType.Expo: return t <= 0 ? 0 : Math.Pow(2, 10 * (t - 1));
                case TransitionType.Circ: return 1 - Math.Sqrt(Math.Max(0, 1 - t * t));
                case TransitionType.Back:
                case TransitionType.Spring: return t * t * ((back + 1) * t - back);
                case TransitionType.Elastic:
                    if (t <= 0 || t >= 1) return t;
                    return -Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * Math.PI / 3));
                case TransitionType.Bounce: return 1 - BounceOut(1 - t);
                default: return t;
            }
        }

        private static double BounceOut(double t)
        {
            const double n = 7.5625, d = 2.75;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5 / d; return n * t * t + 0.75; }
            if (t < 2.5 / d) { t -= 2.25 / d; return n * t * t + 0.9375; }
            t -= 2.625 / d;
            return n * t * t + 0.984375;
        }
    }

    public partial class Tweener
    {
        public new partial class SignalName
        {
            public static readonly StringName Finished = "finished";
        }

        /// <summary>Uses up to delta seconds; true when done, delta then holding what is left over.</summary>
        internal virtual bool Step(ref double delta) => true;

        internal void EmitFinished() => Emit(SignalName.Finished);
    }

    /// <summary>Reads the start value when it begins, then sets the interpolated value each frame.</summary>
    public partial class PropertyTweener
    {
        private readonly GodotObject _target;
        private readonly string _property;
        private readonly string _component;
        private readonly object _final;
        private readonly double _duration;
        private double _elapsed;
        private bool _started;
        private object _initial;
        private Tween.TransitionType _trans = Tween.TransitionType.Linear;
        private Tween.EaseType _ease = Tween.EaseType.InOut;

        internal PropertyTweener(GodotObject target, string property, object finalValue, double duration)
        {
            _target = target;
            int colon = property.IndexOf(':');
            _property = colon < 0 ? property : property.Substring(0, colon);
            _component = colon < 0 ? null : property.Substring(colon + 1);
            _final = finalValue;
            _duration = duration;
        }

        public PropertyTweener SetTrans(Tween.TransitionType trans)
        {
            _trans = trans;
            return this;
        }

        public PropertyTweener SetEase(Tween.EaseType ease)
        {
            _ease = ease;
            return this;
        }

        internal override bool Step(ref double delta)
        {
            if (_target == null || _target.IsFreed)
            {
                delta = 0;
                return true;
            }
            if (!_started)
            {
                _started = true;
                _initial = ReadValue();
            }
            _elapsed += delta;
            if (_elapsed >= _duration)
            {
                delta = _elapsed - _duration;
                WriteValue(_final);
                return true;
            }
            delta = -1;
            double t = Tween.Interpolate(_trans, _ease, _duration > 0 ? _elapsed / _duration : 1);
            WriteValue(Lerp(_initial, _final, t));
            return false;
        }

        private object ReadValue()
        {
            object value = _target.Get(_property).Obj;
            return _component == null ? value : Component(value, _component);
        }

        private void WriteValue(object value)
        {
            if (_component == null)
            {
                _target.Set(_property, Variant.CreateFrom(value));
                return;
            }
            object whole = _target.Get(_property).Obj;
            _target.Set(_property, Variant.CreateFrom(WithComponent(whole, _component, ToFloat(value))));
        }

        private static object Component(object value, string name) => value switch
        {
            Color c => name switch { "r" => c.R, "g" => c.G, "b" => c.B, _ => c.A },
            Vector2 v => name == "x" ? v.X : v.Y,
            _ => value,
        };

        private static object WithComponent(object whole, string name, float f)
        {
            switch (whole)
            {
                case Color c:
                    if (name == "r") c.R = f;
                    else if (name == "g") c.G = f;
                    else if (name == "b") c.B = f;
                    else c.A = f;
                    return c;
                case Vector2 v:
                    if (name == "x") v.X = f;
                    else v.Y = f;
                    return v;
                default:
                    return f;
            }
        }

        private static float ToFloat(object o) => Convert.ToSingle(o is Variant v ? v.Obj : o, System.Globalization.CultureInfo.InvariantCulture);

        private static object Lerp(object from, object to, double t)
        {
            switch (to)
            {
                case Vector2 b when from is Vector2 a:
                    return new Vector2((float)(a.X + (b.X - a.X) * t), (float)(a.Y + (b.Y - a.Y) * t));
                case Color b when from is Color a:
                    return new Color((float)(a.R + (b.R - a.R) * t), (float)(a.G + (b.G - a.G) * t),
                        (float)(a.B + (b.B - a.B) * t), (float)(a.A + (b.A - a.A) * t));
                case int or long:
                    double ai = Convert.ToDouble(from), bi = Convert.ToDouble(to);
                    return (long)Math.Round(ai + (bi - ai) * t);
                case float or double:
                    double af = Convert.ToDouble(from), bf = Convert.ToDouble(to);
                    return af + (bf - af) * t;
                default:
                    return t < 1 ? from : to;
            }
        }
    }
}
