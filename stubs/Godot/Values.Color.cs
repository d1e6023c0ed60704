// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): Color and Colors. Colours parse HTML codes
// ("#rgb", "#rgba", "#rrggbb", "#rrggbbaa", with or without '#') and Godot's named colours (case-insensitive,
// '_', '-', ' ', '.' and '\'' ignored: "red", "DARK_BLUE", "dark blue").
// Color travels in MessagePack messages and Newtonsoft saves: its only serialized members are the fields R, G, B, A.
// Written from the game's calls; no engine code runs here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace Godot
{
    /// <summary>RGBA colour, each channel a float (normally 0..1). Serialized as its public fields R, G, B, A.</summary>
    public partial struct Color : IEquatable<Color>
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public Color(float r, float g, float b, float a = 1.0f)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>The colour <paramref name="c"/> with alpha <paramref name="a"/>.</summary>
        public Color(Color c, float a = 1.0f)
        {
            R = c.R;
            G = c.G;
            B = c.B;
            A = a;
        }

        /// <summary>From 32-bit 0xRRGGBBAA.</summary>
        public Color(uint rgba)
        {
            R = ((rgba >> 24) & 0xFF) / 255.0f;
            G = ((rgba >> 16) & 0xFF) / 255.0f;
            B = ((rgba >> 8) & 0xFF) / 255.0f;
            A = (rgba & 0xFF) / 255.0f;
        }

        /// <summary>From 64-bit 0xRRRRGGGGBBBBAAAA (16 bits per channel).</summary>
        public Color(ulong rgba)
        {
            R = ((rgba >> 48) & 0xFFFF) / 65535.0f;
            G = ((rgba >> 32) & 0xFFFF) / 65535.0f;
            B = ((rgba >> 16) & 0xFFFF) / 65535.0f;
            A = (rgba & 0xFFFF) / 65535.0f;
        }

        /// <summary>From an HTML code or a named colour; throws ArgumentOutOfRangeException for anything else.</summary>
        public Color(string code)
        {
            this = HtmlIsValid(code) ? FromHtml(code) : Named(code);
        }

        /// <summary>As <see cref="Color(string)"/>, with alpha replaced by <paramref name="alpha"/>.</summary>
        public Color(string code, float alpha) : this(code)
        {
            A = alpha;
        }

        /// <summary>Alpha in 0..255.</summary>
        [IgnoreDataMember, Newtonsoft.Json.JsonIgnore, MessagePack.IgnoreMember]
        public int A8
        {
            readonly get => (int)Math.Round(A * 255.0f);
            set => A = value / 255.0f;
        }

        /// <summary>Linear interpolation of all four channels, alpha included.</summary>
        public readonly Color Lerp(Color to, float weight)
            => new(Mathf.Lerp(R, to.R, weight), Mathf.Lerp(G, to.G, weight), Mathf.Lerp(B, to.B, weight), Mathf.Lerp(A, to.A, weight));

        /// <summary>True if the string is an HTML colour code: 3, 4, 6 or 8 hex digits, '#' optional.</summary>
        public static bool HtmlIsValid(ReadOnlySpan<char> color)
        {
            if (color.Length > 0 && color[0] == '#') color = color[1..];
            if (color.Length != 3 && color.Length != 4 && color.Length != 6 && color.Length != 8) return false;
            foreach (char c in color)
                if (!char.IsAsciiHexDigit(c)) return false;
            return true;
        }

        /// <summary>Parses "#rgb", "#rgba", "#rrggbb" or "#rrggbbaa" ('#' optional).</summary>
        public static Color FromHtml(ReadOnlySpan<char> rgba)
        {
            if (!HtmlIsValid(rgba))
                throw new ArgumentOutOfRangeException(nameof(rgba), $"Invalid color code: {rgba.ToString()}");
            if (rgba[0] == '#') rgba = rgba[1..];
            bool shortForm = rgba.Length <= 4;
            int digits = shortForm ? 1 : 2;
            float Channel(ReadOnlySpan<char> s, int index)
            {
                int value = int.Parse(s.Slice(index * digits, digits), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return shortForm ? value * 17 / 255.0f : value / 255.0f;
            }
            bool hasAlpha = rgba.Length == 4 || rgba.Length == 8;
            return new Color(Channel(rgba, 0), Channel(rgba, 1), Channel(rgba, 2), hasAlpha ? Channel(rgba, 3) : 1.0f);
        }

        private static Color Named(string name)
        {
            string key = NormalizeName(name);
            if (key != null && NamedColors.TryGetValue(key, out uint rgba)) return new Color(rgba);
            throw new ArgumentOutOfRangeException(nameof(name), $"Invalid Color Name: {name}");
        }

        private static string NormalizeName(string name)
            => name?.Replace(" ", "").Replace("-", "").Replace("_", "").Replace("'", "").Replace(".", "").ToUpperInvariant();

        public static Color operator +(Color left, Color right) => new(left.R + right.R, left.G + right.G, left.B + right.B, left.A + right.A);
        public static Color operator -(Color left, Color right) => new(left.R - right.R, left.G - right.G, left.B - right.B, left.A - right.A);

        /// <summary>Scales all four channels, alpha included.</summary>
        public static Color operator *(Color color, float scale) => new(color.R * scale, color.G * scale, color.B * scale, color.A * scale);
        public static Color operator *(float scale, Color color) => color * scale;
        public static Color operator *(Color left, Color right) => new(left.R * right.R, left.G * right.G, left.B * right.B, left.A * right.A);
        public static Color operator /(Color color, float scale) => new(color.R / scale, color.G / scale, color.B / scale, color.A / scale);

        public static bool operator ==(Color left, Color right) => left.Equals(right);
        public static bool operator !=(Color left, Color right) => !left.Equals(right);

        public readonly bool Equals(Color other) => R == other.R && G == other.G && B == other.B && A == other.A;
        public override readonly bool Equals(object obj) => obj is Color other && Equals(other);
        public override readonly int GetHashCode()
            => unchecked(((R.GetHashCode() * 397 ^ G.GetHashCode()) * 397 ^ B.GetHashCode()) * 397 ^ A.GetHashCode());

        public override readonly string ToString() => ToString(null);

        public readonly string ToString(string format)
            => $"({R.ToString(format, CultureInfo.InvariantCulture)}, {G.ToString(format, CultureInfo.InvariantCulture)}, "
               + $"{B.ToString(format, CultureInfo.InvariantCulture)}, {A.ToString(format, CultureInfo.InvariantCulture)})";

        /// <summary>Godot's named colours (X11 names, plus the Web* variants), 0xRRGGBBAA, keyed by upper-case name without separators.</summary>
        internal static readonly Dictionary<string, uint> NamedColors = new()
        {
            ["ALICEBLUE"] = 0xF0F8FFFF, ["ANTIQUEWHITE"] = 0xFAEBD7FF, ["AQUA"] = 0x00FFFFFF, ["AQUAMARINE"] = 0x7FFFD4FF,
            ["AZURE"] = 0xF0FFFFFF, ["BEIGE"] = 0xF5F5DCFF, ["BISQUE"] = 0xFFE4C4FF, ["BLACK"] = 0x000000FF,
            ["BLANCHEDALMOND"] = 0xFFEBCDFF, ["BLUE"] = 0x0000FFFF, ["BLUEVIOLET"] = 0x8A2BE2FF, ["BROWN"] = 0xA52A2AFF,
            ["BURLYWOOD"] = 0xDEB887FF, ["CADETBLUE"] = 0x5F9EA0FF, ["CHARTREUSE"] = 0x7FFF00FF, ["CHOCOLATE"] = 0xD2691EFF,
            ["CORAL"] = 0xFF7F50FF, ["CORNFLOWERBLUE"] = 0x6495EDFF, ["CORNSILK"] = 0xFFF8DCFF, ["CRIMSON"] = 0xDC143CFF,
            ["CYAN"] = 0x00FFFFFF, ["DARKBLUE"] = 0x00008BFF, ["DARKCYAN"] = 0x008B8BFF, ["DARKGOLDENROD"] = 0xB8860BFF,
            ["DARKGRAY"] = 0xA9A9A9FF, ["DARKGREEN"] = 0x006400FF, ["DARKKHAKI"] = 0xBDB76BFF, ["DARKMAGENTA"] = 0x8B008BFF,
            ["DARKOLIVEGREEN"] = 0x556B2FFF, ["DARKORANGE"] = 0xFF8C00FF, ["DARKORCHID"] = 0x9932CCFF, ["DARKRED"] = 0x8B0000FF,
            ["DARKSALMON"] = 0xE9967AFF, ["DARKSEAGREEN"] = 0x8FBC8FFF, ["DARKSLATEBLUE"] = 0x483D8BFF, ["DARKSLATEGRAY"] = 0x2F4F4FFF,
            ["DARKTURQUOISE"] = 0x00CED1FF, ["DARKVIOLET"] = 0x9400D3FF, ["DEEPPINK"] = 0xFF1493FF, ["DEEPSKYBLUE"] = 0x00BFFFFF,
            ["DIMGRAY"] = 0x696969FF, ["DODGERBLUE"] = 0x1E90FFFF, ["FIREBRICK"] = 0xB22222FF, ["FLORALWHITE"] = 0xFFFAF0FF,
            ["FORESTGREEN"] = 0x228B22FF, ["FUCHSIA"] = 0xFF00FFFF, ["GAINSBORO"] = 0xDCDCDCFF, ["GHOSTWHITE"] = 0xF8F8FFFF,
            ["GOLD"] = 0xFFD700FF, ["GOLDENROD"] = 0xDAA520FF, ["GRAY"] = 0xBEBEBEFF, ["GREEN"] = 0x00FF00FF,
            ["GREENYELLOW"] = 0xADFF2FFF, ["HONEYDEW"] = 0xF0FFF0FF, ["HOTPINK"] = 0xFF69B4FF, ["INDIANRED"] = 0xCD5C5CFF,
            ["INDIGO"] = 0x4B0082FF, ["IVORY"] = 0xFFFFF0FF, ["KHAKI"] = 0xF0E68CFF, ["LAVENDER"] = 0xE6E6FAFF,
            ["LAVENDERBLUSH"] = 0xFFF0F5FF, ["LAWNGREEN"] = 0x7CFC00FF, ["LEMONCHIFFON"] = 0xFFFACDFF, ["LIGHTBLUE"] = 0xADD8E6FF,
            ["LIGHTCORAL"] = 0xF08080FF, ["LIGHTCYAN"] = 0xE0FFFFFF, ["LIGHTGOLDENROD"] = 0xFAFAD2FF, ["LIGHTGRAY"] = 0xD3D3D3FF,
            ["LIGHTGREEN"] = 0x90EE90FF, ["LIGHTPINK"] = 0xFFB6C1FF, ["LIGHTSALMON"] = 0xFFA07AFF, ["LIGHTSEAGREEN"] = 0x20B2AAFF,
            ["LIGHTSKYBLUE"] = 0x87CEFAFF, ["LIGHTSLATEGRAY"] = 0x778899FF, ["LIGHTSTEELBLUE"] = 0xB0C4DEFF, ["LIGHTYELLOW"] = 0xFFFFE0FF,
            ["LIME"] = 0x00FF00FF, ["LIMEGREEN"] = 0x32CD32FF, ["LINEN"] = 0xFAF0E6FF, ["MAGENTA"] = 0xFF00FFFF,
            ["MAROON"] = 0xB03060FF, ["MEDIUMAQUAMARINE"] = 0x66CDAAFF, ["MEDIUMBLUE"] = 0x0000CDFF, ["MEDIUMORCHID"] = 0xBA55D3FF,
            ["MEDIUMPURPLE"] = 0x9370DBFF, ["MEDIUMSEAGREEN"] = 0x3CB371FF, ["MEDIUMSLATEBLUE"] = 0x7B68EEFF, ["MEDIUMSPRINGGREEN"] = 0x00FA9AFF,
            ["MEDIUMTURQUOISE"] = 0x48D1CCFF, ["MEDIUMVIOLETRED"] = 0xC71585FF, ["MIDNIGHTBLUE"] = 0x191970FF, ["MINTCREAM"] = 0xF5FFFAFF,
            ["MISTYROSE"] = 0xFFE4E1FF, ["MOCCASIN"] = 0xFFE4B5FF, ["NAVAJOWHITE"] = 0xFFDEADFF, ["NAVYBLUE"] = 0x000080FF,
            ["OLDLACE"] = 0xFDF5E6FF, ["OLIVE"] = 0x808000FF, ["OLIVEDRAB"] = 0x6B8E23FF, ["ORANGE"] = 0xFFA500FF,
            ["ORANGERED"] = 0xFF4500FF, ["ORCHID"] = 0xDA70D6FF, ["PALEGOLDENROD"] = 0xEEE8AAFF, ["PALEGREEN"] = 0x98FB98FF,
            ["PALETURQUOISE"] = 0xAFEEEEFF, ["PALEVIOLETRED"] = 0xDB7093FF, ["PAPAYAWHIP"] = 0xFFEFD5FF, ["PEACHPUFF"] = 0xFFDAB9FF,
            ["PERU"] = 0xCD853FFF, ["PINK"] = 0xFFC0CBFF, ["PLUM"] = 0xDDA0DDFF, ["POWDERBLUE"] = 0xB0E0E6FF,
            ["PURPLE"] = 0xA020F0FF, ["REBECCAPURPLE"] = 0x663399FF, ["RED"] = 0xFF0000FF, ["ROSYBROWN"] = 0xBC8F8FFF,
            ["ROYALBLUE"] = 0x4169E1FF, ["SADDLEBROWN"] = 0x8B4513FF, ["SALMON"] = 0xFA8072FF, ["SANDYBROWN"] = 0xF4A460FF,
            ["SEAGREEN"] = 0x2E8B57FF, ["SEASHELL"] = 0xFFF5EEFF, ["SIENNA"] = 0xA0522DFF, ["SILVER"] = 0xC0C0C0FF,
            ["SKYBLUE"] = 0x87CEEBFF, ["SLATEBLUE"] = 0x6A5ACDFF, ["SLATEGRAY"] = 0x708090FF, ["SNOW"] = 0xFFFAFAFF,
            ["SPRINGGREEN"] = 0x00FF7FFF, ["STEELBLUE"] = 0x4682B4FF, ["TAN"] = 0xD2B48CFF, ["TEAL"] = 0x008080FF,
            ["THISTLE"] = 0xD8BFD8FF, ["TOMATO"] = 0xFF6347FF, ["TRANSPARENT"] = 0xFFFFFF00, ["TURQUOISE"] = 0x40E0D0FF,
            ["VIOLET"] = 0xEE82EEFF, ["WEBGRAY"] = 0x808080FF, ["WEBGREEN"] = 0x008000FF, ["WEBMAROON"] = 0x800000FF,
            ["WEBPURPLE"] = 0x800080FF, ["WHEAT"] = 0xF5DEB3FF, ["WHITE"] = 0xFFFFFFFF, ["WHITESMOKE"] = 0xF5F5F5FF,
            ["YELLOW"] = 0xFFFF00FF, ["YELLOWGREEN"] = 0x9ACD32FF,
        };
    }

    /// <summary>The named colours the game uses, with Godot's values (Gray, Green and Purple are the X11 ones).</summary>
    public static partial class Colors
    {
        public static Color Black => new(0x000000FFu);
        public static Color Blue => new(0x0000FFFFu);
        public static Color Brown => new(0xA52A2AFFu);
        public static Color Cyan => new(0x00FFFFFFu);
        public static Color DarkGray => new(0xA9A9A9FFu);
        public static Color DarkOrange => new(0xFF8C00FFu);
        public static Color Gray => new(0xBEBEBEFFu);
        public static Color Green => new(0x00FF00FFu);
        public static Color Indigo => new(0x4B0082FFu);
        public static Color LightBlue => new(0xADD8E6FFu);
        public static Color LightGray => new(0xD3D3D3FFu);
        public static Color LightYellow => new(0xFFFFE0FFu);
        public static Color Magenta => new(0xFF00FFFFu);
        public static Color Orange => new(0xFFA500FFu);
        public static Color OrangeRed => new(0xFF4500FFu);
        public static Color Purple => new(0xA020F0FFu);
        public static Color Red => new(0xFF0000FFu);
        public static Color Teal => new(0x008080FFu);
        public static Color Transparent => new(0xFFFFFF00u);
        public static Color Violet => new(0xEE82EEFFu);
        public static Color White => new(0xFFFFFFFFu);
        public static Color Yellow => new(0xFFFF00FFu);
    }
}
