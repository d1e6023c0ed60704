// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): GD (printing to stdout/stderr, one shared random
// number generator, Load), Mathf and Time.
// Printing is thread safe: each call writes whole lines under one lock. The random generator is PCG32, seeded at
// random at start; GD.Seed(n) makes a run reproducible.
// Written from the game's calls; no engine code runs here.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Godot
{
    public static partial class GD
    {
        private static readonly object OutputLock = new();

        /// <summary>Writes a line to standard output.</summary>
        public static void Print(string what) => WriteLine(Console.Out, what);

        /// <summary>Writes the arguments' string forms, concatenated, as one line to standard output.</summary>
        public static void Print(params object[] what) => WriteLine(Console.Out, Concat(what));

        /// <summary>Writes a line to standard error.</summary>
        public static void PrintErr(string what) => WriteLine(Console.Error, what);

        /// <summary>Writes the arguments' string forms, concatenated, as one line to standard error.</summary>
        public static void PrintErr(params object[] what) => WriteLine(Console.Error, Concat(what));

        private static void WriteLine(System.IO.TextWriter writer, string line)
        {
            lock (OutputLock)
            {
                writer.Write((line ?? "") + "\n");
                writer.Flush();
            }
        }

        /// <summary>Each argument by its own string conversion (invariant culture; null prints "null"), no separator.</summary>
        private static string Concat(object[] what)
        {
            if (what == null) return "null";
            var sb = new StringBuilder();
            foreach (var o in what)
                sb.Append(o == null ? "null" : Convert.ToString(o, CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        /// <summary>Loads a resource through <see cref="ResourceLoader.Load{T}"/> (cached by path).</summary>
        public static T Load<T>(string path) where T : class => ResourceLoader.Load<T>(path);

        // ---- random numbers: one PCG32 generator shared by all threads ------------------------------------

        private static readonly object RngLock = new();
        private const ulong PcgMultiplier = 6364136223846793005UL;
        private const ulong PcgStream = 1442695040888963407UL;
        private static ulong _state;
        private static ulong _increment;

        static GD() => Randomize();

        /// <summary>Reseeds the shared generator: the same seed gives the same sequence.</summary>
        public static void Seed(ulong seed)
        {
            lock (RngLock)
            {
                _state = 0;
                _increment = (PcgStream << 1) | 1;
                Step();
                _state += seed;
                Step();
            }
        }

        /// <summary>Reseeds the shared generator from the clock and the system's entropy.</summary>
        public static void Randomize() => Seed(unchecked((ulong)Random.Shared.NextInt64() ^ (ulong)Stopwatch.GetTimestamp()));

        private static uint Step()
        {
            ulong old = _state;
            _state = unchecked(old * PcgMultiplier + _increment);
            uint xorShifted = (uint)(((old >> 18) ^ old) >> 27);
            int rot = (int)(old >> 59);
            return (xorShifted >> rot) | (xorShifted << ((-rot) & 31));
        }

        private static uint NextUInt()
        {
            lock (RngLock) return Step();
        }

        /// <summary>Random 32-bit unsigned integer.</summary>
        public static uint Randi() => NextUInt();

        /// <summary>Random float in [0, 1).</summary>
        public static float Randf() => (NextUInt() >> 8) * (1.0f / 16777216.0f);

        /// <summary>Random double between <paramref name="from"/> and <paramref name="to"/>.</summary>
        public static double RandRange(double from, double to) => from + (to - from) * (NextUInt() * (1.0 / 4294967296.0));

        /// <summary>Random int between <paramref name="from"/> and <paramref name="to"/>, both inclusive (swapped if reversed); unbiased.</summary>
        public static int RandRange(int from, int to)
        {
            if (from > to) (from, to) = (to, from);
            ulong range = (ulong)((long)to - from) + 1;
            if (range > uint.MaxValue) return unchecked((int)NextUInt());
            uint threshold = (uint)((0x100000000UL - range) % range);
            uint r;
            do r = NextUInt(); while (r < threshold);
            return (int)(from + (long)(r % range));
        }
    }

    /// <summary>Float math as Godot defines it (float and double overloads where the game calls both).</summary>
    public static partial class Mathf
    {
        public const float Pi = 3.1415927f;
        public const float Tau = 6.2831855f;
        public const float Epsilon = 1e-06f;

        public static int Abs(int s) => Math.Abs(s);
        public static float Abs(float s) => Math.Abs(s);
        public static double Abs(double s) => Math.Abs(s);

        public static float Sin(float s) => MathF.Sin(s);
        public static double Sin(double s) => Math.Sin(s);
        public static float Cos(float s) => MathF.Cos(s);
        public static double Cos(double s) => Math.Cos(s);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static double Atan2(double y, double x) => Math.Atan2(y, x);
        public static float Sqrt(float s) => MathF.Sqrt(s);
        public static double Sqrt(double s) => Math.Sqrt(s);
        public static float Pow(float x, float y) => MathF.Pow(x, y);
        public static double Pow(double x, double y) => Math.Pow(x, y);
        public static float Floor(float s) => MathF.Floor(s);
        public static double Floor(double s) => Math.Floor(s);

        public static float DegToRad(float deg) => deg * (Pi / 180.0f);
        public static double DegToRad(double deg) => deg * (Math.PI / 180.0);

        /// <summary>Keeps <paramref name="value"/> within [min, max]; like GodotSharp, throws ArgumentException if min &gt; max.</summary>
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static double Clamp(double value, double min, double max) => Math.Clamp(value, min, max);

        public static int Max(int a, int b) => a > b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static double Max(double a, double b) => a > b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static double Min(double a, double b) => a < b ? a : b;

        public static float Lerp(float from, float to, float weight) => from + (to - from) * weight;
        public static double Lerp(double from, double to, double weight) => from + (to - from) * weight;

        /// <summary>The weight that Lerp(from, to, weight) would need to give <paramref name="weight"/>.</summary>
        public static float InverseLerp(float from, float to, float weight) => (weight - from) / (to - from);
        public static double InverseLerp(double from, double to, double weight) => (weight - from) / (to - from);

        public static float MoveToward(float from, float to, float delta)
            => Math.Abs(to - from) <= delta ? to : from + Math.Sign(to - from) * delta;
        public static double MoveToward(double from, double to, double delta)
            => Math.Abs(to - from) <= delta ? to : from + Math.Sign(to - from) * delta;

        /// <summary>Linear volume to decibels: 20·log10(linear).</summary>
        public static float LinearToDb(float linear) => MathF.Log(linear) * 8.685889638065037f;
        public static double LinearToDb(double linear) => Math.Log(linear) * 8.685889638065037;

        /// <summary>Rounds half to even: 2.5 → 2, 3.5 → 4, −2.5 → −2.</summary>
        public static int RoundToInt(float s) => (int)MathF.Round(s);
        public static int RoundToInt(double s) => (int)Math.Round(s);
        public static int FloorToInt(float s) => (int)MathF.Floor(s);
        public static int FloorToInt(double s) => (int)Math.Floor(s);
        public static int CeilToInt(float s) => (int)MathF.Ceiling(s);
        public static int CeilToInt(double s) => (int)Math.Ceiling(s);
    }

    /// <summary>Clock: ticks since the program started, and the system date.</summary>
    public static partial class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static readonly TimeSpan StartOffset = SinceProcessStart();

        private static TimeSpan SinceProcessStart()
        {
            try
            {
                var elapsed = DateTime.Now - Process.GetCurrentProcess().StartTime;
                return elapsed > TimeSpan.Zero ? elapsed : TimeSpan.Zero;
            }
            catch (Exception)
            {
                return TimeSpan.Zero;
            }
        }

        /// <summary>Milliseconds since the program started (monotonic).</summary>
        public static ulong GetTicksMsec() => (ulong)(StartOffset + Clock.Elapsed).Ticks / TimeSpan.TicksPerMillisecond;

        /// <summary>Microseconds since the program started (monotonic).</summary>
        public static ulong GetTicksUsec() => (ulong)(StartOffset + Clock.Elapsed).Ticks / (TimeSpan.TicksPerMillisecond / 1000);

        /// <summary>Today's date as "YYYY-MM-DD", local time unless <paramref name="utc"/>.</summary>
        public static string GetDateStringFromSystem(bool utc = false)
            => (utc ? DateTime.UtcNow : DateTime.Now).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>Seconds since the Unix epoch, with fractions.</summary>
        public static double GetUnixTimeFromSystem() => (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
    }
}
