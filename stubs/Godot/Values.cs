// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): values and math: Vector2, Vector2I, Rect2, Rect2I,
// Transform2D, Error and the small alignment enums. Colours are in Values.Color.cs; GD, Mathf and Time in
// Values.GD.cs; Godot.Collections in Values.Collections.cs.
// Computed for real with Godot's documented rules. Vector2, Vector2I (and Color) travel in MessagePack messages and
// Newtonsoft saves, so their only public instance members that a serializer sees are the X/Y (R/G/B/A) fields.
// Written from the game's calls; no engine code runs here.
using System;
using System.Globalization;

namespace Godot
{
    /// <summary>2D vector of floats. Serialized as its two public fields X and Y.</summary>
    public partial struct Vector2 : IEquatable<Vector2>
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 Zero => new(0, 0);
        public static Vector2 One => new(1, 1);
        public static Vector2 Up => new(0, -1);
        public static Vector2 Down => new(0, 1);
        public static Vector2 Left => new(-1, 0);
        public static Vector2 Right => new(1, 0);

        public float Length() => MathF.Sqrt(X * X + Y * Y);
        public float LengthSquared() => X * X + Y * Y;

        /// <summary>Unit vector in the same direction; the zero vector stays zero.</summary>
        public Vector2 Normalized()
        {
            float lengthSquared = X * X + Y * Y;
            if (lengthSquared == 0) return new Vector2(0, 0);
            float length = MathF.Sqrt(lengthSquared);
            return new Vector2(X / length, Y / length);
        }

        public float DistanceTo(Vector2 to) => (to - this).Length();
        public float DistanceSquaredTo(Vector2 to) => (to - this).LengthSquared();
        public Vector2 DirectionTo(Vector2 to) => (to - this).Normalized();
        public float Dot(Vector2 with) => X * with.X + Y * with.Y;

        /// <summary>Angle to the positive X axis in radians, in [-π, π].</summary>
        public float Angle() => MathF.Atan2(Y, X);

        public Vector2 Lerp(Vector2 to, float weight) => new(Mathf.Lerp(X, to.X, weight), Mathf.Lerp(Y, to.Y, weight));

        /// <summary>Moves toward <paramref name="to"/> by at most <paramref name="delta"/>, never past it.</summary>
        public Vector2 MoveToward(Vector2 to, float delta)
        {
            Vector2 diff = to - this;
            float length = diff.Length();
            if (length <= delta || length < Mathf.Epsilon) return to;
            return this + diff / length * delta;
        }

        /// <summary>Rotated by <paramref name="angle"/> radians (counter-clockwise in a Y-up frame).</summary>
        public Vector2 Rotated(float angle)
        {
            float sin = MathF.Sin(angle), cos = MathF.Cos(angle);
            return new Vector2(X * cos - Y * sin, X * sin + Y * cos);
        }

        public static Vector2 operator +(Vector2 left, Vector2 right) => new(left.X + right.X, left.Y + right.Y);
        public static Vector2 operator -(Vector2 left, Vector2 right) => new(left.X - right.X, left.Y - right.Y);
        public static Vector2 operator -(Vector2 vec) => new(-vec.X, -vec.Y);
        public static Vector2 operator *(Vector2 vec, float scale) => new(vec.X * scale, vec.Y * scale);
        public static Vector2 operator *(float scale, Vector2 vec) => new(vec.X * scale, vec.Y * scale);
        public static Vector2 operator *(Vector2 left, Vector2 right) => new(left.X * right.X, left.Y * right.Y);
        public static Vector2 operator /(Vector2 vec, float divisor) => new(vec.X / divisor, vec.Y / divisor);
        public static Vector2 operator /(Vector2 vec, Vector2 divisorv) => new(vec.X / divisorv.X, vec.Y / divisorv.Y);
        public static bool operator ==(Vector2 left, Vector2 right) => left.Equals(right);
        public static bool operator !=(Vector2 left, Vector2 right) => !left.Equals(right);

        public bool Equals(Vector2 other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Vector2 other && Equals(other);
        /// <summary>
        /// The hash here is the same in every run. GodotSharp computes it with HashCode.Combine,
        /// which is seeded once per process, so its hashes change from run to run. Vector2I, Rect2,
        /// Rect2I and Transform2D below differ from GodotSharp in the same way.
        /// </summary>
        public override int GetHashCode() => unchecked(X.GetHashCode() * 397 ^ Y.GetHashCode());

        public override string ToString() => ToString(null);

        public string ToString(string format)
            => $"({X.ToString(format, CultureInfo.InvariantCulture)}, {Y.ToString(format, CultureInfo.InvariantCulture)})";
    }

    /// <summary>2D vector of ints. Serialized as its two public fields X and Y.</summary>
    public partial struct Vector2I : IEquatable<Vector2I>
    {
        public int X;
        public int Y;

        public Vector2I(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static Vector2I Zero => new(0, 0);
        public static Vector2I One => new(1, 1);
        public static Vector2I Up => new(0, -1);
        public static Vector2I Down => new(0, 1);
        public static Vector2I Left => new(-1, 0);
        public static Vector2I Right => new(1, 0);

        public float Length() => MathF.Sqrt((float)LengthSquared());
        public int LengthSquared() => X * X + Y * Y;
        public float DistanceTo(Vector2I to) => (to - this).Length();
        public int DistanceSquaredTo(Vector2I to) => (to - this).LengthSquared();

        public static Vector2I operator +(Vector2I left, Vector2I right) => new(left.X + right.X, left.Y + right.Y);
        public static Vector2I operator -(Vector2I left, Vector2I right) => new(left.X - right.X, left.Y - right.Y);
        public static Vector2I operator -(Vector2I vec) => new(-vec.X, -vec.Y);
        public static Vector2I operator *(Vector2I vec, int scale) => new(vec.X * scale, vec.Y * scale);
        public static Vector2I operator *(int scale, Vector2I vec) => new(vec.X * scale, vec.Y * scale);
        public static Vector2I operator *(Vector2I left, Vector2I right) => new(left.X * right.X, left.Y * right.Y);
        public static Vector2I operator /(Vector2I vec, int divisor) => new(vec.X / divisor, vec.Y / divisor);
        public static Vector2I operator /(Vector2I vec, Vector2I divisorv) => new(vec.X / divisorv.X, vec.Y / divisorv.Y);
        public static Vector2I operator %(Vector2I vec, int divisor) => new(vec.X % divisor, vec.Y % divisor);
        public static bool operator ==(Vector2I left, Vector2I right) => left.X == right.X && left.Y == right.Y;
        public static bool operator !=(Vector2I left, Vector2I right) => !(left == right);

        public static implicit operator Vector2(Vector2I value) => new(value.X, value.Y);

        /// <summary>Truncates each component toward zero: (-1.7, 2.7) becomes (-1, 2).</summary>
        public static explicit operator Vector2I(Vector2 value) => new((int)value.X, (int)value.Y);

        public bool Equals(Vector2I other) => this == other;
        public override bool Equals(object obj) => obj is Vector2I other && this == other;
        public override int GetHashCode() => unchecked(X * 73856093 ^ Y * 19349663);

        /// <summary>"(x, y)", as Godot prints it.</summary>
        public override string ToString() => ToString(null);

        public string ToString(string format)
            => $"({X.ToString(format, CultureInfo.InvariantCulture)}, {Y.ToString(format, CultureInfo.InvariantCulture)})";
    }

    /// <summary>Axis-aligned rectangle of floats: Position (top-left) and Size.</summary>
    public partial struct Rect2 : IEquatable<Rect2>
    {
        private Vector2 _position;
        private Vector2 _size;

        public Rect2(Vector2 position, Vector2 size)
        {
            _position = position;
            _size = size;
        }

        public Rect2(Vector2 position, float width, float height) : this(position, new Vector2(width, height)) { }
        public Rect2(float x, float y, Vector2 size) : this(new Vector2(x, y), size) { }
        public Rect2(float x, float y, float width, float height) : this(new Vector2(x, y), new Vector2(width, height)) { }

        public Vector2 Position { readonly get => _position; set => _position = value; }
        public Vector2 Size { readonly get => _size; set => _size = value; }

        /// <summary>Bottom-right corner (Position + Size); setting it changes Size.</summary>
        public Vector2 End { readonly get => _position + _size; set => _size = value - _position; }

        public readonly Vector2 GetCenter() => _position + _size * 0.5f;

        /// <summary>True if the point is inside; points on the right and bottom edges are outside.</summary>
        public readonly bool HasPoint(Vector2 point)
            => point.X >= _position.X && point.Y >= _position.Y
               && point.X < _position.X + _size.X && point.Y < _position.Y + _size.Y;

        /// <summary>True if the rectangles overlap; touching edges count only with <paramref name="includeBorders"/>.</summary>
        public readonly bool Intersects(Rect2 b, bool includeBorders = false)
        {
            if (includeBorders)
            {
                if (_position.X > b._position.X + b._size.X || _position.X + _size.X < b._position.X) return false;
                if (_position.Y > b._position.Y + b._size.Y || _position.Y + _size.Y < b._position.Y) return false;
            }
            else
            {
                if (_position.X >= b._position.X + b._size.X || _position.X + _size.X <= b._position.X) return false;
                if (_position.Y >= b._position.Y + b._size.Y || _position.Y + _size.Y <= b._position.Y) return false;
            }
            return true;
        }

        public static bool operator ==(Rect2 left, Rect2 right) => left.Equals(right);
        public static bool operator !=(Rect2 left, Rect2 right) => !left.Equals(right);

        public readonly bool Equals(Rect2 other) => _position == other._position && _size == other._size;
        public override readonly bool Equals(object obj) => obj is Rect2 other && Equals(other);
        public override readonly int GetHashCode() => unchecked(_position.GetHashCode() * 397 ^ _size.GetHashCode());
        public override readonly string ToString() => $"{_position}, {_size}";
    }

    /// <summary>Axis-aligned rectangle of ints: Position (top-left) and Size.</summary>
    public partial struct Rect2I : IEquatable<Rect2I>
    {
        private Vector2I _position;
        private Vector2I _size;

        public Rect2I(Vector2I position, Vector2I size)
        {
            _position = position;
            _size = size;
        }

        public Rect2I(Vector2I position, int width, int height) : this(position, new Vector2I(width, height)) { }
        public Rect2I(int x, int y, Vector2I size) : this(new Vector2I(x, y), size) { }
        public Rect2I(int x, int y, int width, int height) : this(new Vector2I(x, y), new Vector2I(width, height)) { }

        public Vector2I Position { readonly get => _position; set => _position = value; }
        public Vector2I Size { readonly get => _size; set => _size = value; }
        public Vector2I End { readonly get => _position + _size; set => _size = value - _position; }

        public readonly bool HasPoint(Vector2I point)
            => point.X >= _position.X && point.Y >= _position.Y
               && point.X < _position.X + _size.X && point.Y < _position.Y + _size.Y;

        public static implicit operator Rect2(Rect2I value) => new(value._position, value._size);

        public static bool operator ==(Rect2I left, Rect2I right) => left.Equals(right);
        public static bool operator !=(Rect2I left, Rect2I right) => !left.Equals(right);

        public readonly bool Equals(Rect2I other) => _position == other._position && _size == other._size;
        public override readonly bool Equals(object obj) => obj is Rect2I other && Equals(other);
        public override readonly int GetHashCode() => unchecked(_position.GetHashCode() * 397 ^ _size.GetHashCode());
        public override readonly string ToString() => $"{_position}, {_size}";
    }

    /// <summary>
    /// 2D affine transform: basis columns X and Y, and Origin. A point p maps to X * p.X + Y * p.Y + Origin.
    /// </summary>
    public partial struct Transform2D : IEquatable<Transform2D>
    {
        public Vector2 X;
        public Vector2 Y;
        public Vector2 Origin;

        public Transform2D(Vector2 xAxis, Vector2 yAxis, Vector2 originPos)
        {
            X = xAxis;
            Y = yAxis;
            Origin = originPos;
        }

        public Transform2D(float xx, float xy, float yx, float yy, float ox, float oy)
            : this(new Vector2(xx, xy), new Vector2(yx, yy), new Vector2(ox, oy)) { }

        /// <summary>Rotation by <paramref name="rotation"/> radians, then translation to <paramref name="origin"/>.</summary>
        public Transform2D(float rotation, Vector2 origin)
        {
            float sin = MathF.Sin(rotation), cos = MathF.Cos(rotation);
            X = new Vector2(cos, sin);
            Y = new Vector2(-sin, cos);
            Origin = origin;
        }

        /// <summary>Scale, then skew, then rotation, then translation (as Node2D composes its transform).</summary>
        public Transform2D(float rotation, Vector2 scale, float skew, Vector2 origin)
        {
            X = new Vector2(MathF.Cos(rotation), MathF.Sin(rotation)) * scale.X;
            Y = new Vector2(-MathF.Sin(rotation + skew), MathF.Cos(rotation + skew)) * scale.Y;
            Origin = origin;
        }

        public static Transform2D Identity => new(new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, 0));

        /// <summary>Rotation of the X axis in radians.</summary>
        public readonly float Rotation => MathF.Atan2(X.Y, X.X);

        /// <summary>Length of each basis axis; Y is negative when the basis is mirrored.</summary>
        public readonly Vector2 Scale => new(X.Length(), MathF.Sign(Determinant()) * Y.Length());

        public readonly float Determinant() => X.X * Y.Y - X.Y * Y.X;

        /// <summary>Applies only the basis (rotation, scale, skew) to a vector.</summary>
        public readonly Vector2 BasisXform(Vector2 v) => X * v.X + Y * v.Y;

        /// <summary>Inverse of the full affine transform (any invertible basis).</summary>
        public readonly Transform2D AffineInverse()
        {
            float det = Determinant();
            if (det == 0) throw new InvalidOperationException("Transform2D: determinant is zero.");
            float inv = 1.0f / det;
            var x = new Vector2(Y.Y * inv, -X.Y * inv);
            var y = new Vector2(-Y.X * inv, X.X * inv);
            var basis = new Transform2D(x, y, Vector2.Zero);
            return new Transform2D(x, y, -basis.BasisXform(Origin));
        }

        public static Vector2 operator *(Transform2D transform, Vector2 vector) => transform.BasisXform(vector) + transform.Origin;

        /// <summary>Composition: (left * right) * p == left * (right * p).</summary>
        public static Transform2D operator *(Transform2D left, Transform2D right)
            => new(left.BasisXform(right.X), left.BasisXform(right.Y), left * right.Origin);

        public static bool operator ==(Transform2D left, Transform2D right) => left.Equals(right);
        public static bool operator !=(Transform2D left, Transform2D right) => !left.Equals(right);

        public readonly bool Equals(Transform2D other) => X == other.X && Y == other.Y && Origin == other.Origin;
        public override readonly bool Equals(object obj) => obj is Transform2D other && Equals(other);
        public override readonly int GetHashCode() => unchecked((X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Origin.GetHashCode());
        public override readonly string ToString() => $"[X: {X}, Y: {Y}, O: {Origin}]";
    }

    public enum Error : long
    {
        Ok = 0, Failed = 1, Unavailable = 2, Unconfigured = 3, Unauthorized = 4, ParameterRangeError = 5,
        OutOfMemory = 6, FileNotFound = 7, FileBadDrive = 8, FileBadPath = 9, FileNoPermission = 10,
        FileAlreadyInUse = 11, FileCantOpen = 12, FileCantWrite = 13, FileCantRead = 14, FileUnrecognized = 15,
        FileCorrupt = 16, FileMissingDependencies = 17, FileEof = 18, CantOpen = 19, CantCreate = 20,
        QueryFailed = 21, AlreadyInUse = 22, Locked = 23, Timeout = 24, CantConnect = 25, CantResolve = 26,
        ConnectionError = 27, CantAcquireResource = 28, CantFork = 29, InvalidData = 30, InvalidParameter = 31,
        AlreadyExists = 32, DoesNotExist = 33, DatabaseCantRead = 34, DatabaseCantWrite = 35,
        CompilationFailed = 36, MethodNotFound = 37, LinkFailed = 38, ScriptFailed = 39, CyclicLink = 40,
        InvalidDeclaration = 41, DuplicateSymbol = 42, ParseError = 43, Busy = 44, Skip = 45, Help = 46,
        Bug = 47, PrinterOnFire = 48
    }

    public enum HorizontalAlignment : long { Left = 0, Center = 1, Right = 2, Fill = 3 }

    public enum VerticalAlignment : long { Top = 0, Center = 1, Bottom = 2, Fill = 3 }
}
