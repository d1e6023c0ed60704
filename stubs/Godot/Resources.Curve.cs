// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): Curve and Gradient, read from Godot's text resource
// format (.tres: `[gd_resource type="Curve" …]`, then `[resource]` with `key = value` lines) and sampled for real.
// Written from the game's calls; no engine code runs here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Godot
{
    /// <summary>A curve of points with tangents: cubic Bézier between neighbouring points.</summary>
    public partial class Curve : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }

        private struct Point
        {
            public float X, Y, LeftTangent, RightTangent;
            public int LeftMode, RightMode;
        }

        private List<Point> _points = new();

        public float MinValue { get; set; } = 0f;

        public float MaxValue { get; set; } = 1f;

        public int GetPointCount() => _points.Count;

        /// <summary>
        /// The curve's height at <paramref name="offset"/>: between points i and i+1 (dx apart), the cubic
        /// Bézier through y_i, y_i + right_tangent_i·dx/3, y_i+1 − left_tangent_i+1·dx/3, y_i+1; the end
        /// points' heights outside them; 0 with no points.
        /// </summary>
        public float Sample(float offset)
        {
            int n = _points.Count;
            if (n == 0) return 0f;
            if (n == 1 || offset <= _points[0].X) return _points[0].Y;
            if (offset >= _points[n - 1].X) return _points[n - 1].Y;
            int i = 0;
            while (i < n - 2 && offset >= _points[i + 1].X) i++;
            Point a = _points[i], b = _points[i + 1];
            float d = b.X - a.X;
            if (d <= 0f) return b.Y;
            float t = (offset - a.X) / d;
            float p0 = a.Y, p1 = a.Y + a.RightTangent * d / 3f, p2 = b.Y - b.LeftTangent * d / 3f, p3 = b.Y;
            float u = 1f - t;
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }

        /// <summary>
        /// A curve from a .tres text: `_data = [Vector2(x, y), left_tangent, right_tangent, left_mode, right_mode, …]`
        /// (one or several lines), `point_count`, `min_value`, `max_value`. An empty curve for null text.
        /// </summary>
        internal static Curve FromText(string text)
        {
            var curve = new Curve();
            if (text == null) return curve;
            var props = TextResource.Properties(text);
            if (props.TryGetValue("min_value", out var min)) curve.MinValue = TextResource.Numbers(min).FirstOrDefault();
            if (props.TryGetValue("max_value", out var max)) curve.MaxValue = TextResource.Numbers(max).FirstOrDefault(1f);
            if (props.TryGetValue("_data", out var data))
            {
                var numbers = TextResource.Numbers(data);
                int count = numbers.Count / 6;
                if (props.TryGetValue("point_count", out var pc) && TextResource.Numbers(pc).Count > 0)
                    count = Math.Min(count, (int)TextResource.Numbers(pc)[0]);
                for (int k = 0; k < count; k++)
                    curve._points.Add(new Point
                    {
                        X = numbers[k * 6], Y = numbers[k * 6 + 1], LeftTangent = numbers[k * 6 + 2], RightTangent = numbers[k * 6 + 3],
                        LeftMode = (int)numbers[k * 6 + 4], RightMode = (int)numbers[k * 6 + 5],
                    });
                curve._points.Sort((p, q) => p.X.CompareTo(q.X));
            }
            return curve;
        }

        /// <summary>The `[resource]` body of the curve in the .tres format.</summary>
        internal string ToText()
        {
            var sb = new StringBuilder();
            sb.Append("_data = [");
            sb.Append(string.Join(", ", _points.Select(p =>
                $"Vector2({TextResource.Num(p.X)}, {TextResource.Num(p.Y)}), {TextResource.Num(p.LeftTangent)}, {TextResource.Num(p.RightTangent)}, {p.LeftMode}, {p.RightMode}")));
            sb.Append("]\n");
            sb.Append($"point_count = {_points.Count}\n");
            sb.Append($"min_value = {TextResource.Num(MinValue)}\nmax_value = {TextResource.Num(MaxValue)}\n");
            return sb.ToString();
        }
    }

    /// <summary>Colours at offsets, sampled with linear (or constant, or cubic) interpolation.</summary>
    public partial class Gradient : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }

        public enum InterpolationModeEnum : long { Linear = 0, Constant = 1, Cubic = 2 }

        // A new gradient goes from black at 0 to white at 1.
        private float[] _offsets = { 0f, 1f };
        private Color[] _colors = { new Color(0, 0, 0, 1), new Color(1, 1, 1, 1) };

        public InterpolationModeEnum InterpolationMode { get; set; }

        public float[] Offsets
        {
            get => (float[])_offsets.Clone();
            set { _offsets = (float[])(value ?? System.Array.Empty<float>()).Clone(); Sort(); }
        }

        public Color[] Colors
        {
            get => (Color[])_colors.Clone();
            set { _colors = (Color[])(value ?? System.Array.Empty<Color>()).Clone(); Sort(); }
        }

        public int GetPointCount() => Math.Min(_offsets.Length, _colors.Length);

        /// <summary>The colour at the offset; the first or last colour outside the points.</summary>
        public Color Sample(float offset)
        {
            int n = GetPointCount();
            if (n == 0) return new Color(0, 0, 0, 1);
            if (n == 1 || offset <= _offsets[0]) return _colors[0];
            if (offset >= _offsets[n - 1]) return _colors[n - 1];
            int i = 0;
            while (i < n - 2 && offset >= _offsets[i + 1]) i++;
            if (InterpolationMode == InterpolationModeEnum.Constant) return _colors[i];
            float d = _offsets[i + 1] - _offsets[i];
            float t = d <= 0f ? 1f : (offset - _offsets[i]) / d;
            Color a = _colors[i], b = _colors[i + 1];
            if (InterpolationMode == InterpolationModeEnum.Cubic)
            {
                Color pre = _colors[Math.Max(i - 1, 0)], post = _colors[Math.Min(i + 2, n - 1)];
                return new Color(Cubic(pre.R, a.R, b.R, post.R, t), Cubic(pre.G, a.G, b.G, post.G, t),
                    Cubic(pre.B, a.B, b.B, post.B, t), Cubic(pre.A, a.A, b.A, post.A, t));
            }
            return new Color(a.R + (b.R - a.R) * t, a.G + (b.G - a.G) * t, a.B + (b.B - a.B) * t, a.A + (b.A - a.A) * t);
        }

        /// <summary>Catmull-Rom spline through p1 (t = 0) and p2 (t = 1).</summary>
        private static float Cubic(float p0, float p1, float p2, float p3, float t)
            => 0.5f * (2f * p1 + (-p0 + p2) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t + (-p0 + 3f * p1 - 3f * p2 + p3) * t * t * t);

        private void Sort()
        {
            int n = Math.Min(_offsets.Length, _colors.Length);
            var order = Enumerable.Range(0, n).OrderBy(k => _offsets[k]).ToArray();
            _offsets = order.Select(k => _offsets[k]).ToArray();
            _colors = order.Select(k => _colors[k]).ToArray();
        }

        /// <summary>
        /// A gradient from a .tres text: `offsets = PackedFloat32Array(…)`, `colors = PackedColorArray(r, g, b, a, …)`,
        /// `interpolation_mode`. Black to white for null text or missing keys.
        /// </summary>
        internal static Gradient FromText(string text)
        {
            var gradient = new Gradient();
            if (text == null) return gradient;
            var props = TextResource.Properties(text);
            if (props.TryGetValue("interpolation_mode", out var mode) && TextResource.Numbers(mode).Count > 0)
                gradient.InterpolationMode = (InterpolationModeEnum)(long)TextResource.Numbers(mode)[0];
            if (props.TryGetValue("offsets", out var offsets)) gradient._offsets = TextResource.Numbers(offsets).ToArray();
            if (props.TryGetValue("colors", out var colors))
            {
                var c = TextResource.Numbers(colors);
                gradient._colors = Enumerable.Range(0, c.Count / 4).Select(k => new Color(c[k * 4], c[k * 4 + 1], c[k * 4 + 2], c[k * 4 + 3])).ToArray();
            }
            gradient.Sort();
            return gradient;
        }

        internal string ToText()
        {
            int n = GetPointCount();
            var sb = new StringBuilder();
            if (InterpolationMode != InterpolationModeEnum.Linear) sb.Append($"interpolation_mode = {(long)InterpolationMode}\n");
            sb.Append("offsets = PackedFloat32Array(").Append(string.Join(", ", _offsets.Take(n).Select(TextResource.Num))).Append(")\n");
            sb.Append("colors = PackedColorArray(")
                .Append(string.Join(", ", _colors.Take(n).SelectMany(c => new[] { c.R, c.G, c.B, c.A }).Select(TextResource.Num))).Append(")\n");
            return sb.ToString();
        }
    }

    /// <summary>Reads Godot's text resource format far enough for Curve and Gradient.</summary>
    internal static class TextResource
    {
        /// <summary>The type in the `[gd_resource type="…"]` header, or null.</summary>
        public static string HeaderType(string text)
        {
            int at = text.IndexOf("[gd_resource", StringComparison.Ordinal);
            if (at < 0) return null;
            int end = text.IndexOf(']', at);
            string header = end < 0 ? text.Substring(at) : text.Substring(at, end - at);
            int t = header.IndexOf("type=\"", StringComparison.Ordinal);
            if (t < 0) return null;
            int close = header.IndexOf('"', t + 6);
            return close < 0 ? null : header.Substring(t + 6, close - t - 6);
        }

        /// <summary>
        /// The `key = value` pairs of the `[resource]` section; a value runs on over following lines until its
        /// brackets and parentheses are closed.
        /// </summary>
        public static Dictionary<string, string> Properties(string text)
        {
            var props = new Dictionary<string, string>();
            var lines = text.Replace("\r", "").Split('\n');
            bool inResource = false;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith('[') && Depth(line) == 0)
                {
                    inResource = line.StartsWith("[resource", StringComparison.Ordinal);
                    continue;
                }
                if (!inResource) continue;
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                string key = line.Substring(0, eq).Trim();
                var value = new StringBuilder(line.Substring(eq + 1).Trim());
                while (Depth(value.ToString()) > 0 && i + 1 < lines.Length) value.Append(' ').Append(lines[++i].Trim());
                props[key] = value.ToString();
            }
            return props;
        }

        private static int Depth(string s)
        {
            int depth = 0;
            bool quoted = false;
            foreach (char c in s)
            {
                if (c == '"') quoted = !quoted;
                else if (quoted) continue;
                else if (c is '[' or '(' or '{') depth++;
                else if (c is ']' or ')' or '}') depth--;
            }
            return depth;
        }

        /// <summary>
        /// Every number in a value, in order, skipping names such as Vector2 or PackedFloat32Array (so
        /// `[Vector2(0, 1), 0.5, 0, 0, 0]` gives 0, 1, 0.5, 0, 0, 0); `inf` and `nan` count as numbers.
        /// </summary>
        public static List<float> Numbers(string value)
        {
            var numbers = new List<float>();
            int i = 0;
            while (i < value.Length)
            {
                char c = value[i];
                if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < value.Length && (char.IsLetterOrDigit(value[i]) || value[i] == '_')) i++;
                    string word = value.Substring(start, i - start);
                    bool negative = start > 0 && value[start - 1] == '-';
                    if (word == "inf" || word == "inf_neg") numbers.Add(negative || word == "inf_neg" ? float.NegativeInfinity : float.PositiveInfinity);
                    else if (word == "nan") numbers.Add(float.NaN);
                }
                else if (char.IsDigit(c) || ((c == '-' || c == '+' || c == '.') && i + 1 < value.Length && (char.IsDigit(value[i + 1]) || value[i + 1] == '.')))
                {
                    int start = i++;
                    while (i < value.Length && (char.IsDigit(value[i]) || value[i] == '.' || value[i] == 'e' || value[i] == 'E'
                        || ((value[i] == '-' || value[i] == '+') && (value[i - 1] == 'e' || value[i - 1] == 'E')))) i++;
                    if (float.TryParse(value.AsSpan(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) numbers.Add(f);
                }
                else i++;
            }
            return numbers;
        }

        public static string Num(float f) => f.ToString("R", CultureInfo.InvariantCulture);
    }
}
