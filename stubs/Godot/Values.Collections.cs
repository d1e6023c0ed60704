// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): Godot.Collections: Array (a list of Variant),
// Array<T>, Dictionary (Variant to Variant) and Dictionary<TKey, TValue>, built on the BCL collections.
// Written from the game's calls; no engine code runs here.
using System.Collections.Generic;
using System.Linq;

namespace Godot.Collections
{
    /// <summary>A list of Variants.</summary>
    public partial class Array : List<Variant>
    {
        public Array() { }
        public Array(IEnumerable<Variant> collection) : base(collection) { }
        public Array(Variant[] array) : base(array ?? System.Array.Empty<Variant>()) { }

        public override string ToString() => "[" + string.Join(", ", this.Select(v => v.ToString())) + "]";
    }

    /// <summary>A typed list.</summary>
    public partial class Array<[MustBeVariant] T> : List<T>
    {
        public Array() { }
        public Array(IEnumerable<T> collection) : base(collection) { }
        public Array(T[] array) : base(array ?? System.Array.Empty<T>()) { }

        /// <summary>From an untyped Godot array, converting each element to T.</summary>
        public Array(Array array) : this((System.Collections.IEnumerable)array) { }

        /// <summary>From any sequence (Variants or plain values), converting each element to T.</summary>
        public Array(System.Collections.IEnumerable collection)
        {
            if (collection == null) return;
            foreach (var item in collection) Add((T)Interop.ConvertTo(item, typeof(T)));
        }

        public static explicit operator Array(Array<T> from)
            => from == null ? null : new Array(from.Select(item => Variant.CreateFrom(item)));

        public override string ToString() => "[" + string.Join(", ", this) + "]";
    }

    /// <summary>A Variant-to-Variant dictionary; keys compare by the values they hold.</summary>
    public partial class Dictionary : System.Collections.Generic.Dictionary<Variant, Variant>
    {
        public Dictionary() : base(VariantComparer.Instance) { }

        private sealed class VariantComparer : IEqualityComparer<Variant>
        {
            public static readonly VariantComparer Instance = new();
            public bool Equals(Variant x, Variant y) => object.Equals(x.Obj, y.Obj);
            public int GetHashCode(Variant v) => v.Obj?.GetHashCode() ?? 0;
        }
    }

    /// <summary>A typed dictionary.</summary>
    public partial class Dictionary<[MustBeVariant] TKey, [MustBeVariant] TValue> : System.Collections.Generic.Dictionary<TKey, TValue>
    {
        public Dictionary() { }
        public Dictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }

        /// <summary>From an untyped Godot dictionary, converting keys and values.</summary>
        public Dictionary(Dictionary dictionary)
        {
            if (dictionary == null) return;
            foreach (var pair in dictionary)
                Add((TKey)Interop.ConvertTo(pair.Key, typeof(TKey)), (TValue)Interop.ConvertTo(pair.Value, typeof(TValue)));
        }
    }
}
