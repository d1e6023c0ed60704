// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): the object model that every other part
// rests on. GodotObject with its signal table (C# events, Connect by SignalName and by snake_case string
// all reach one table per object), StringName, NodePath, Variant, Callable (by method name through
// reflection, or by delegate), CallDeferred (a thread-safe queue that the scene tree drains each frame),
// SignalAwaiter for `await ToSignal(...)`, the attributes the game puts on its classes, and the few
// Godot.NativeInterop / Godot.Bridge types that Godot.SourceGenerators' output calls.
// Written from the game's calls; no engine code runs here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Godot.NativeInterop;

namespace Godot
{
    public partial class GodotObject : IDisposable
    {
        public class MethodName { }
        public class PropertyName { }
        public partial class SignalName { }

        public const long NotificationPostinitialize = 0;
        public const long NotificationPredelete = 1;

        private static ulong _nextInstanceId = 1;
        private readonly ulong _instanceId = System.Threading.Interlocked.Increment(ref _nextInstanceId);
        private readonly object _signalLock = new();
        private Dictionary<string, List<object>> _signals;

        internal bool IsFreed { get; set; }

        public ulong GetInstanceId() => _instanceId;

        public static bool IsInstanceValid(GodotObject instance) => instance != null && !instance.IsFreed;

        public virtual void _Notification(int what) { }

        /// <summary>
        /// The reversed flag is ignored and only this object's _Notification runs; the engine calls
        /// _notification at every level of the class hierarchy, base class first, or derived first
        /// when reversed is true.
        /// </summary>
        public void Notification(int what, bool reversed = false) => _Notification(what);

        public void Free()
        {
            if (IsFreed) return;
            OnFree();
            IsFreed = true;
        }

        /// <summary>Called once when the object is freed (nodes leave the tree here).</summary>
        internal virtual void OnFree() { }

        public void Dispose() { }

        /// <summary>
        /// This gives the C# type name, which may be a script class; the engine's get_class gives
        /// only the name of the built-in engine class underneath.
        /// </summary>
        public string GetClass() => GetType().Name;

        /// <summary>
        /// This matches any C# base type by name, script classes included; the engine's is_class
        /// checks only built-in engine classes.
        /// </summary>
        public bool IsClass(string @class)
        {
            for (var t = GetType(); t != null; t = t.BaseType)
                if (t.Name == @class) return true;
            return false;
        }

        public string Tr(StringName message, StringName context = null) => TranslationServer.Translate(message, context);

        /// <summary>
        /// Only n == 1 picks the singular form here; the engine takes the plural form from the
        /// active translation's rules for the locale.
        /// </summary>
        public string TrN(StringName message, StringName pluralMessage, int n, StringName context = null)
            => n == 1 ? Tr(message, context) : Tr(pluralMessage, context);

        // ---- signals ---------------------------------------------------------------------------

        /// <summary>Adds a handler (a Delegate or a Callable) to the named signal.</summary>
        internal void AddSignalHandler(string signal, object handler)
        {
            if (handler == null) return;
            lock (_signalLock)
            {
                _signals ??= new Dictionary<string, List<object>>();
                if (!_signals.TryGetValue(signal, out var list)) _signals[signal] = list = new List<object>();
                list.Add(handler);
            }
        }

        internal void RemoveSignalHandler(string signal, object handler)
        {
            lock (_signalLock)
            {
                if (_signals != null && _signals.TryGetValue(signal, out var list))
                {
                    int i = list.FindIndex(h => h.Equals(handler));
                    if (i >= 0) list.RemoveAt(i);
                }
            }
        }

        internal bool HasSignalHandlers(string signal)
        {
            lock (_signalLock) return _signals != null && _signals.TryGetValue(signal, out var l) && l.Count > 0;
        }

        /// <summary>
        /// The flags are ignored, so deferred and one-shot connections act like plain ones here.
        /// The engine also refuses a signal the object does not have, and it refuses a callable
        /// that is already connected unless the connection is reference-counted. Here both are
        /// added, and a duplicate runs once per Connect.
        /// </summary>
        public Error Connect(StringName signal, Callable callable, uint flags = 0)
        {
            AddSignalHandler(signal, callable);
            return Error.Ok;
        }

        /// <summary>
        /// Removing a callable that was never connected does nothing here, while the engine prints
        /// an error. Only the first matching entry is removed, so a callable connected twice still
        /// runs once.
        /// </summary>
        public void Disconnect(StringName signal, Callable callable) => RemoveSignalHandler(signal, callable);

        public bool IsConnected(StringName signal, Callable callable)
        {
            lock (_signalLock) return _signals != null && _signals.TryGetValue(signal, out var l) && l.Contains(callable);
        }

        public Error EmitSignal(StringName signal, params Variant[] args)
        {
            Emit(signal, args.Select(a => a.Obj).ToArray());
            return Error.Ok;
        }

        /// <summary>
        /// Raises a signal: every handler connected to it, C# event or Callable, in the order they
        /// were connected. An exception in a handler is printed and the others still run, as the
        /// engine does.
        /// </summary>
        internal void Emit(string signal, params object[] args)
        {
            object[] handlers;
            lock (_signalLock)
            {
                if (_signals == null || !_signals.TryGetValue(signal, out var list) || list.Count == 0) return;
                handlers = list.ToArray();
            }
            foreach (var h in handlers)
            {
                try
                {
                    if (h is Callable c) c.CallWith(args);
                    else if (h is Delegate d) Interop.InvokeDelegate(d, args);
                }
                catch (Exception e)
                {
                    GD.PrintErr($"Error emitting signal '{signal}': {Interop.Unwrap(e)}");
                }
            }
        }

        public SignalAwaiter ToSignal(GodotObject source, StringName signal) => new SignalAwaiter(source, signal, this);

        // ---- calls by name ---------------------------------------------------------------------

        public Variant Call(StringName method, params Variant[] args) => new Callable(this, method).Call(args);

        /// <summary>
        /// Any queued call runs at the next DeferredCalls.Flush, which the host runs once per
        /// frame. A call whose object was freed by then is dropped.
        /// </summary>
        public void CallDeferred(StringName method, params Variant[] args) => new Callable(this, method).CallDeferred(args);

        public void Set(StringName property, Variant value)
        {
            var t = GetType();
            var p = Interop.FindProperty(t, property);
            if (p != null && p.CanWrite) { p.SetValue(this, Interop.ConvertTo(value.Obj, p.PropertyType)); return; }
            var f = Interop.FindField(t, property);
            if (f != null) f.SetValue(this, Interop.ConvertTo(value.Obj, f.FieldType));
        }

        public Variant Get(StringName property)
        {
            var t = GetType();
            var p = Interop.FindProperty(t, property);
            if (p != null && p.CanRead) return Variant.CreateFrom(p.GetValue(this));
            var f = Interop.FindField(t, property);
            return f != null ? Variant.CreateFrom(f.GetValue(this)) : default;
        }

        public override string ToString() => $"<{GetType().Name}#{_instanceId}>";

        // ---- what Godot.SourceGenerators' output overrides --------------------------------------

        protected virtual bool InvokeGodotClassMethod(in godot_string_name method, NativeVariantPtrArgs args, out godot_variant ret)
        {
            ret = default;
            return false;
        }

        protected virtual bool HasGodotClassMethod(in godot_string_name method) => false;

        protected virtual bool HasGodotClassSignal(in godot_string_name signal) => false;

        protected virtual bool SetGodotClassPropertyValue(in godot_string_name name, in godot_variant value) => false;

        protected virtual bool GetGodotClassPropertyValue(in godot_string_name name, out godot_variant value)
        {
            value = default;
            return false;
        }

        protected virtual void RaiseGodotClassSignalCallbacks(in godot_string_name signal, NativeVariantPtrArgs args) { }

        protected virtual void SaveGodotObjectData(Bridge.GodotSerializationInfo info) { }

        protected virtual void RestoreGodotObjectData(Bridge.GodotSerializationInfo info) { }
    }

    /// <summary>Calls queued from any thread, run on the main thread once per frame by the scene tree.</summary>
    public static class DeferredCalls
    {
        private static readonly ConcurrentQueue<Action> Queue = new();

        public static void Enqueue(Action action) => Queue.Enqueue(action);

        /// <summary>Runs the calls queued so far (and those they queue in turn). Host use.</summary>
        public static void Flush()
        {
            int guard = 0;
            while (Queue.TryDequeue(out var a) && guard++ < 100000)
            {
                try { a(); }
                catch (Exception e) { GD.PrintErr($"Error in deferred call: {Interop.Unwrap(e)}"); }
            }
        }
    }

    public sealed class StringName : IEquatable<StringName>
    {
        private readonly string _name;

        public StringName() { _name = ""; }
        public StringName(string name) { _name = name ?? ""; }

        public bool IsEmpty => _name.Length == 0;

        public static implicit operator StringName(string from) => from == null ? null : new StringName(from);
        public static implicit operator string(StringName from) => from?._name;

        public static bool operator ==(StringName left, StringName right)
            => ReferenceEquals(left, right) || (left is not null && right is not null && left._name == right._name);
        public static bool operator !=(StringName left, StringName right) => !(left == right);

        public bool Equals(StringName other) => other is not null && other._name == _name;
        public override bool Equals(object obj) => obj is StringName s ? Equals(s) : obj is string str && str == _name;
        public override int GetHashCode() => _name.GetHashCode();
        public override string ToString() => _name;
    }

    public sealed class NodePath : IEquatable<NodePath>
    {
        private readonly string _path;

        public NodePath() { _path = ""; }
        public NodePath(string path) { _path = path ?? ""; }

        public bool IsEmpty => _path.Length == 0;

        public static implicit operator NodePath(string from) => from == null ? null : new NodePath(from);
        public static implicit operator string(NodePath from) => from?._path;

        public bool IsAbsolute() => _path.StartsWith("/");

        private string[] Names => _path.Split(':')[0].Split('/', StringSplitOptions.RemoveEmptyEntries);

        public int GetNameCount() => Names.Length;
        public string GetName(int idx) => Names[idx];
        public string GetConcatenatedNames() => string.Join("/", Names);

        public static bool operator ==(NodePath left, NodePath right)
            => ReferenceEquals(left, right) || (left is not null && right is not null && left._path == right._path);
        public static bool operator !=(NodePath left, NodePath right) => !(left == right);

        public bool Equals(NodePath other) => other is not null && other._path == _path;
        public override bool Equals(object obj) => obj is NodePath p && Equals(p);
        public override int GetHashCode() => _path.GetHashCode();
        public override string ToString() => _path;
    }

    /// <summary>A value of any type that Godot passes around; here it simply holds the managed value.</summary>
    public readonly partial struct Variant : IDisposable
    {
        public enum Type
        {
            Nil, Bool, Int, Float, String, Vector2, Vector2I, Rect2, Rect2I, Vector3, Vector3I, Transform2D,
            Vector4, Vector4I, Plane, Quaternion, Aabb, Basis, Transform3D, Projection, Color, StringName,
            NodePath, Rid, Object, Callable, Signal, Dictionary, Array, PackedByteArray, PackedInt32Array,
            PackedInt64Array, PackedFloat32Array, PackedFloat64Array, PackedStringArray, PackedVector2Array,
            PackedVector3Array, PackedColorArray, PackedVector4Array, Max
        }

        private readonly object _obj;

        private Variant(object obj) { _obj = obj is Variant v ? v._obj : obj; }

        /// <summary>The managed value held.</summary>
        public object Obj => _obj;

        public Type VariantType => _obj switch
        {
            null => Type.Nil,
            bool => Type.Bool,
            int or long or short or byte or sbyte or ushort or uint or ulong or Enum => Type.Int,
            float or double => Type.Float,
            string => Type.String,
            StringName => Type.StringName,
            NodePath => Type.NodePath,
            Vector2 => Type.Vector2,
            Vector2I => Type.Vector2I,
            Rect2 => Type.Rect2,
            Rect2I => Type.Rect2I,
            Transform2D => Type.Transform2D,
            Color => Type.Color,
            GodotObject => Type.Object,
            Callable => Type.Callable,
            Collections.Dictionary => Type.Dictionary,
            Collections.Array => Type.Array,
            byte[] => Type.PackedByteArray,
            int[] => Type.PackedInt32Array,
            long[] => Type.PackedInt64Array,
            float[] => Type.PackedFloat32Array,
            double[] => Type.PackedFloat64Array,
            string[] => Type.PackedStringArray,
            Vector2[] => Type.PackedVector2Array,
            Color[] => Type.PackedColorArray,
            _ => Type.Object,
        };

        public void Dispose() { }

        public static Variant CreateFrom(object value) => new Variant(value);
        public static Variant From<T>(in T from) => new Variant(from);

        public T As<T>() => (T)Interop.ConvertTo(_obj, typeof(T));

        public bool AsBool() => As<bool>();
        public int AsInt32() => As<int>();
        public long AsInt64() => As<long>();
        public float AsSingle() => As<float>();
        public double AsDouble() => As<double>();
        public string AsString() => _obj?.ToString() ?? "";
        public StringName AsStringName() => As<StringName>();
        public NodePath AsNodePath() => As<NodePath>();
        public Vector2 AsVector2() => As<Vector2>();
        public Vector2I AsVector2I() => As<Vector2I>();
        public Color AsColor() => As<Color>();
        public GodotObject AsGodotObject() => _obj as GodotObject;
        public Callable AsCallable() => As<Callable>();
        public byte[] AsByteArray() => As<byte[]>();
        public string[] AsStringArray() => As<string[]>();
        public Collections.Array AsGodotArray() => As<Collections.Array>();
        public Collections.Array<T> AsGodotArray<T>() => As<Collections.Array<T>>();
        public Collections.Dictionary AsGodotDictionary() => As<Collections.Dictionary>();
        public T[] AsGodotObjectArray<T>() where T : GodotObject => As<T[]>();
        public Collections.Dictionary<TKey, TValue> AsGodotDictionary<TKey, TValue>() => As<Collections.Dictionary<TKey, TValue>>();

        public override string ToString() => _obj switch { null => "<null>", bool b => b ? "true" : "false", _ => _obj.ToString() };

        public static implicit operator Variant(bool from) => new(from);
        public static implicit operator Variant(char from) => new((long)from);
        public static implicit operator Variant(sbyte from) => new((long)from);
        public static implicit operator Variant(short from) => new((long)from);
        public static implicit operator Variant(int from) => new((long)from);
        public static implicit operator Variant(long from) => new(from);
        public static implicit operator Variant(byte from) => new((long)from);
        public static implicit operator Variant(ushort from) => new((long)from);
        public static implicit operator Variant(uint from) => new((long)from);
        public static implicit operator Variant(ulong from) => new((long)from);
        public static implicit operator Variant(float from) => new((double)from);
        public static implicit operator Variant(double from) => new(from);
        public static implicit operator Variant(string from) => new(from);
        public static implicit operator Variant(StringName from) => new(from);
        public static implicit operator Variant(NodePath from) => new(from);
        public static implicit operator Variant(GodotObject from) => new(from);
        public static implicit operator Variant(Callable from) => new(from);
        public static implicit operator Variant(Vector2 from) => new(from);
        public static implicit operator Variant(Vector2I from) => new(from);
        public static implicit operator Variant(Rect2 from) => new(from);
        public static implicit operator Variant(Rect2I from) => new(from);
        public static implicit operator Variant(Transform2D from) => new(from);
        public static implicit operator Variant(Color from) => new(from);
        public static implicit operator Variant(Collections.Array from) => new(from);
        public static implicit operator Variant(Collections.Dictionary from) => new(from);
        public static implicit operator Variant(byte[] from) => new(from);
        public static implicit operator Variant(int[] from) => new(from);
        public static implicit operator Variant(long[] from) => new(from);
        public static implicit operator Variant(float[] from) => new(from);
        public static implicit operator Variant(double[] from) => new(from);
        public static implicit operator Variant(string[] from) => new(from);
        public static implicit operator Variant(Vector2[] from) => new(from);
        public static implicit operator Variant(Color[] from) => new(from);
        public static implicit operator Variant(Variant[] from) => new(new Collections.Array(from));

        public static explicit operator bool(Variant from) => from.AsBool();
        public static explicit operator int(Variant from) => from.AsInt32();
        public static explicit operator long(Variant from) => from.AsInt64();
        public static explicit operator float(Variant from) => from.AsSingle();
        public static explicit operator double(Variant from) => from.AsDouble();
        public static explicit operator string(Variant from) => from.AsString();
        public static explicit operator StringName(Variant from) => from.AsStringName();
        public static explicit operator NodePath(Variant from) => from.AsNodePath();
        public static explicit operator GodotObject(Variant from) => from.AsGodotObject();
        public static explicit operator Vector2(Variant from) => from.AsVector2();
        public static explicit operator Vector2I(Variant from) => from.AsVector2I();
        public static explicit operator Color(Variant from) => from.AsColor();
        public static explicit operator Collections.Array(Variant from) => from.AsGodotArray();
        public static explicit operator Collections.Dictionary(Variant from) => from.AsGodotDictionary();
    }

    /// <summary>A method of an object named by string, or a delegate.</summary>
    public readonly struct Callable : IEquatable<Callable>
    {
        public GodotObject Target { get; }
        public StringName Method { get; }
        public Delegate Delegate { get; }

        public Callable(GodotObject target, StringName method)
        {
            Target = target;
            Method = method;
            Delegate = null;
        }

        private Callable(Delegate d)
        {
            Target = d?.Target as GodotObject;
            Method = d?.Method.Name;
            Delegate = d;
        }

        public static Callable From(Delegate d) => new(d);
        public static Callable From(Action action) => new(action);
        public static Callable From<T0>(Action<T0> action) => new(action);
        public static Callable From<T0, T1>(Action<T0, T1> action) => new(action);
        public static Callable From<T0, T1, T2>(Action<T0, T1, T2> action) => new(action);
        public static Callable From<T0, T1, T2, T3>(Action<T0, T1, T2, T3> action) => new(action);
        public static Callable From<TResult>(Func<TResult> func) => new(func);
        public static Callable From<T0, TResult>(Func<T0, TResult> func) => new(func);
        public static Callable From<T0, T1, TResult>(Func<T0, T1, TResult> func) => new(func);

        public bool IsValid => Delegate != null || (GodotObject.IsInstanceValid(Target) && Method != null
            && Interop.FindMethods(Target.GetType(), Method).Any());

        public Variant Call(params Variant[] args) => Variant.CreateFrom(CallWith(args.Select(a => a.Obj).ToArray()));

        public void CallDeferred(params Variant[] args)
        {
            var self = this;
            var values = args.Select(a => a.Obj).ToArray();
            // A call to a method of an object freed in the meantime is dropped, as the engine does.
            DeferredCalls.Enqueue(() =>
            {
                if (self.Delegate == null && (self.Target == null || self.Target.IsFreed)) return;
                self.CallWith(values);
            });
        }

        /// <summary>Calls with plain managed arguments, converting each to the parameter's type.</summary>
        internal object CallWith(object[] args)
        {
            if (Delegate != null) return Interop.InvokeDelegate(Delegate, args);
            if (Target == null || Target.IsFreed) throw new InvalidOperationException($"Callable target of '{Method}' is not valid.");
            var candidates = Interop.FindMethods(Target.GetType(), Method).ToList();
            var m = candidates.FirstOrDefault(c => c.GetParameters().Length == args.Length)
                ?? candidates.FirstOrDefault(c => c.GetParameters().Length > args.Length
                    && c.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue))
                ?? candidates.FirstOrDefault(c => c.GetParameters().Length < args.Length);
            if (m == null) throw new MissingMethodException(Target.GetType().Name, Method);
            return Interop.Invoke(m, Target, args);
        }

        public bool Equals(Callable other)
            => Delegate != null ? Equals(Delegate, other.Delegate) : other.Delegate == null && ReferenceEquals(Target, other.Target) && Method == other.Method;
        public override bool Equals(object obj) => obj is Callable c && Equals(c);
        public override int GetHashCode() => Delegate?.GetHashCode() ?? HashCode.Combine(Target, Method?.ToString());
        public static bool operator ==(Callable left, Callable right) => left.Equals(right);
        public static bool operator !=(Callable left, Callable right) => !left.Equals(right);
    }

    public interface IAwaitable<out TResult> { IAwaiter<TResult> GetAwaiter(); }

    public interface IAwaiter<out TResult> : INotifyCompletion
    {
        bool IsCompleted { get; }
        TResult GetResult();
    }

    /// <summary>Completes on the next emission of a signal, running the awaiting code right there.</summary>
    public class SignalAwaiter : IAwaiter<Variant[]>, IAwaitable<Variant[]>
    {
        private Action _continuation;
        private Variant[] _result;
        private readonly GodotObject _source;
        private readonly string _signal;
        private Action<object[]> _handler;

        public SignalAwaiter(GodotObject source, StringName signal, GodotObject target)
        {
            _source = source;
            _signal = signal;
            _handler = OnSignal;
            // The target argument is ignored, so the wait is tied only to source, and freeing
            // target does not cancel it.
            source.AddSignalHandler(_signal, _handler);
        }

        private void OnSignal(object[] args)
        {
            if (IsCompleted) return;
            _source.RemoveSignalHandler(_signal, _handler);
            _result = args.Select(Variant.CreateFrom).ToArray();
            IsCompleted = true;
            var c = _continuation;
            _continuation = null;
            c?.Invoke();
        }

        public bool IsCompleted { get; private set; }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted) continuation();
            else _continuation = continuation;
        }

        public Variant[] GetResult() => _result ?? System.Array.Empty<Variant>();

        public IAwaiter<Variant[]> GetAwaiter() => this;
    }

    /// <summary>Reflection helpers for calls by name and for argument conversion.</summary>
    internal static class Interop
    {
        private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Methods of that name, searched from the most derived type up. A name not found as written
        /// is tried as the C# name of a Godot snake_case name ("queue_free" is QueueFree).
        /// </summary>
        public static IEnumerable<MethodInfo> FindMethods(System.Type type, string name)
        {
            var found = FindMethodsExact(type, name).ToList();
            if (found.Count == 0 && ToPascalCase(name) is var pascal && pascal != name) found = FindMethodsExact(type, pascal).ToList();
            return found;
        }

        private static IEnumerable<MethodInfo> FindMethodsExact(System.Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(All | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition) yield return m;
        }

        public static PropertyInfo FindProperty(System.Type type, string name)
            => FindPropertyExact(type, name) ?? (ToPascalCase(name) is var pascal && pascal != name ? FindPropertyExact(type, pascal) : null);

        private static PropertyInfo FindPropertyExact(System.Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, All | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        public static FieldInfo FindField(System.Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        /// <summary>"global_position" to "GlobalPosition", "_ready" to "_Ready"; other names unchanged.</summary>
        public static string ToPascalCase(string name)
        {
            if (string.IsNullOrEmpty(name) || !name.Any(char.IsLower) || name.Any(char.IsUpper)) return name;
            var sb = new System.Text.StringBuilder(name.Length);
            bool upper = true;
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '_')
                {
                    if (i == 0) sb.Append('_');
                    upper = true;
                    continue;
                }
                sb.Append(upper ? char.ToUpperInvariant(c) : c);
                upper = false;
            }
            return sb.ToString();
        }

        public static object Invoke(MethodInfo m, object target, object[] args)
        {
            var ps = m.GetParameters();
            var call = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                call[i] = i < args.Length ? ConvertTo(args[i], ps[i].ParameterType)
                    : ps[i].HasDefaultValue ? ps[i].DefaultValue : Default(ps[i].ParameterType);
            try { return m.Invoke(m.IsStatic ? null : target, call); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Invokes a handler with as many of the arguments as it takes. A handler that takes a
        /// single object[] gets them all (used by SignalAwaiter).
        /// </summary>
        public static object InvokeDelegate(Delegate d, object[] args)
        {
            if (d is Action<object[]> all) { all(args); return null; }
            return Invoke(d.Method, d.Target, args);
        }

        public static Exception Unwrap(Exception e) => e is TargetInvocationException { InnerException: { } inner } ? inner : e;

        public static object Default(System.Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        public static object ConvertTo(object value, System.Type t)
        {
            if (value is Variant v) value = v.Obj;
            if (t == typeof(Variant)) return Variant.CreateFrom(value);
            if (t == typeof(object)) return value;
            if (value == null) return Default(t);
            if (t.IsInstanceOfType(value)) return value;
            var nullable = Nullable.GetUnderlyingType(t);
            if (nullable != null) return ConvertTo(value, nullable);
            if (t == typeof(string)) return value.ToString();
            if (t == typeof(StringName)) return new StringName(value.ToString());
            if (t == typeof(NodePath)) return new NodePath(value.ToString());
            if (t.IsEnum) return Enum.ToObject(t, System.Convert.ToInt64(value));
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
                return System.Convert.ChangeType(value is Enum ? System.Convert.ToInt64(value) : value, t, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(Vector2) && value is Vector2I vi) return (Vector2)vi;
            if (t == typeof(Collections.Array) && value is System.Collections.IEnumerable e1)
                return new Collections.Array(e1.Cast<object>().Select(Variant.CreateFrom));
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Collections.Array<>) && value is System.Collections.IEnumerable e2)
                return Activator.CreateInstance(t, e2);
            throw new InvalidCastException($"Cannot convert {value.GetType().Name} to {t.Name}.");
        }
    }

    // ---- attributes the game puts on its classes and members -------------------------------------

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "") { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportGroupAttribute : Attribute { public ExportGroupAttribute(string name, string prefix = "") { } }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportCategoryAttribute : Attribute { public ExportCategoryAttribute(string name) { } }

    // Some game files carry the attribute that the generator adds too, so it may stand twice.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ScriptPathAttribute : Attribute
    {
        public ScriptPathAttribute(string path) { Path = path; }
        public string Path { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class GlobalClassAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ToolAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Delegate)]
    public sealed class SignalAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.GenericParameter)]
    public sealed class MustBeVariantAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class AssemblyHasScriptsAttribute : Attribute
    {
        public AssemblyHasScriptsAttribute() { }
        public AssemblyHasScriptsAttribute(System.Type[] scriptTypes) { }
    }

    public enum PropertyHint
    {
        None, Range, Enum, EnumSuggestion, ExpEasing, Link, Flags, Layers2DRender, Layers2DPhysics,
        Layers2DNavigation, Layers3DRender, Layers3DPhysics, Layers3DNavigation, File, Dir, GlobalFile,
        GlobalDir, ResourceType, MultilineText, Expression, PlaceholderText, ColorNoAlpha, ObjectId,
        TypeString, NodePathToEditedNode, ObjectTooBig, NodePathValidTypes, SaveFile, GlobalSaveFile,
        IntIsObjectid, IntIsPointer, ArrayType, LocaleId, LocalizableString, NodeType, HideQuaternionEdit,
        Password, LayersAvoidance, DictionaryType, ToolButton, OneshotAnimation, Max
    }

    [Flags]
    public enum PropertyUsageFlags : long
    {
        None = 0, Storage = 2, Editor = 4, Internal = 8, Checkable = 16, Checked = 32, Group = 64,
        Category = 128, Subgroup = 256, ClassIsBitfield = 512, NoInstanceState = 1024, EditorInstantiateObject = 2048,
        ScriptVariable = 4096, StoreIfNull = 8192, UpdateAllIfModified = 16384, Default = 6
    }

    [Flags]
    public enum MethodFlags : long
    {
        Normal = 1, Editor = 2, Const = 4, Virtual = 8, Vararg = 16, Static = 32, ObjectCore = 64,
        VirtualRequired = 128, Default = 1
    }
}

namespace Godot.NativeInterop
{
    /// <summary>A method or property name as the generated code receives it.</summary>
    public readonly struct godot_string_name
    {
        internal readonly string Name;
        internal godot_string_name(string name) { Name = name; }

        public static bool operator ==(godot_string_name left, StringName right) => left.Name == (string)right;
        public static bool operator !=(godot_string_name left, StringName right) => !(left == right);
        public override bool Equals(object obj) => obj is godot_string_name s && s.Name == Name;
        public override int GetHashCode() => Name?.GetHashCode() ?? 0;
    }

    public readonly struct godot_variant
    {
        internal readonly object Obj;
        internal godot_variant(object obj) { Obj = obj; }
    }

    public readonly struct NativeVariantPtrArgs
    {
        private readonly godot_variant[] _args;
        internal NativeVariantPtrArgs(godot_variant[] args) { _args = args; }
        public int Count => _args?.Length ?? 0;
        public godot_variant this[int index] => _args[index];
    }

    public enum godot_bool : byte { False = 0, True = 1 }

    public static class VariantUtils
    {
        public static T ConvertTo<T>(in godot_variant variant) => (T)Interop.ConvertTo(variant.Obj, typeof(T));
        public static godot_variant CreateFrom<T>(in T from) => new(from);
        public static T[] ConvertToSystemArrayOfGodotObject<T>(in godot_variant variant) where T : GodotObject => ConvertTo<T[]>(variant);
        public static godot_variant CreateFromSystemArrayOfGodotObject<T>(T[] from) where T : GodotObject => new(from);
        public static Collections.Dictionary<TKey, TValue> ConvertToDictionary<TKey, TValue>(in godot_variant variant) => ConvertTo<Collections.Dictionary<TKey, TValue>>(variant);
        public static godot_variant CreateFromDictionary<TKey, TValue>(Collections.Dictionary<TKey, TValue> from) => new(from);
    }
}

namespace Godot.Bridge
{
    public sealed class PropertyInfo
    {
        public PropertyInfo(Variant.Type type, StringName name, PropertyHint hint, string hintString,
            PropertyUsageFlags usage, bool exported) : this(type, name, hint, hintString, usage, null, exported) { }

        public PropertyInfo(Variant.Type type, StringName name, PropertyHint hint, string hintString,
            PropertyUsageFlags usage, StringName className, bool exported)
        {
            Type = type; Name = name; Hint = hint; HintString = hintString; Usage = usage; ClassName = className; Exported = exported;
        }

        public Variant.Type Type { get; }
        public StringName Name { get; }
        public PropertyHint Hint { get; }
        public string HintString { get; }
        public PropertyUsageFlags Usage { get; }
        public StringName ClassName { get; }
        public bool Exported { get; }
    }

    public sealed class MethodInfo
    {
        public MethodInfo(StringName name, PropertyInfo returnVal, MethodFlags flags, List<PropertyInfo> arguments,
            List<Variant> defaultArguments)
        {
            Name = name; ReturnVal = returnVal; Flags = flags; Arguments = arguments; DefaultArguments = defaultArguments;
        }

        public StringName Name { get; }
        public PropertyInfo ReturnVal { get; }
        public MethodFlags Flags { get; }
        public List<PropertyInfo> Arguments { get; }
        public List<Variant> DefaultArguments { get; }
    }

    public sealed class GodotSerializationInfo
    {
        private readonly Dictionary<string, Variant> _properties = new();
        public void AddProperty(StringName name, Variant value) => _properties[name] = value;
        public bool TryGetProperty(StringName name, out Variant value) => _properties.TryGetValue(name, out value);
    }
}
