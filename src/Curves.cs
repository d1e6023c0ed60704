/*
 * Loads shared Curve resources and precomputes a running-sum table of the avatar jump acceleration
 * curve. Init must run before the curve properties or GetIntegratedAcceleration are used, because
 * the table is built there. GetIntegratedAcceleration returns the area under the jump curve
 * between two times by subtracting two interpolated table entries.
 */
using Godot;

public static class Curves
{
    private const int JUMP_ACCELERATION_CURVE_RESOLUTION = 1000;
    private const float LENGTH_OF_JUMP_ACCELERATION_CURVE = 0.375f;

    public static Curve AvatarLateralAcceleration { get; private set; }
    public static Curve AvatarJumpAcceleration { get; private set; }
    public static float[] AvatarIntegratedJump { get; private set; }
    public static Curve BatAcceleration { get; private set; }
    public static Curve GhostAcceleration { get; private set; }
    public static Curve MaterialDropCurve { get; private set; }
    public static Curve CursorVelocity { get; private set; }
    public static Curve FireColorInterpolation { get; private set; }

    public static void Init()
    {
        // CacheMode.Reuse returns an already-cached resource for the same path, so other loads of
        // that path share these Curve instances.
        AvatarJumpAcceleration = ResourceLoader.Load<Curve>("res://Scripts/Curves/AvatarJumpAcceleration.tres", null, ResourceLoader.CacheMode.Reuse);
        AvatarLateralAcceleration = ResourceLoader.Load<Curve>("res://Scripts/Curves/AvatarLateralAcceleration.tres", null, ResourceLoader.CacheMode.Reuse);
        FireColorInterpolation = ResourceLoader.Load<Curve>("res://Scripts/Curves/FireColorInterpolation.tres", null, ResourceLoader.CacheMode.Reuse);
        GhostAcceleration = ResourceLoader.Load<Curve>("res://Scripts/Curves/GhostAcceleration.tres", null, ResourceLoader.CacheMode.Reuse);
        BatAcceleration = ResourceLoader.Load<Curve>("res://Scripts/Curves/BatAcceleration.tres", null, ResourceLoader.CacheMode.Reuse);
        MaterialDropCurve = ResourceLoader.Load<Curve>("res://Scripts/Curves/MaterialDropCurve.tres", null, ResourceLoader.CacheMode.Reuse);
        CursorVelocity = ResourceLoader.Load<Curve>("res://Scripts/Curves/CursorVelocity.tres", null, ResourceLoader.CacheMode.Reuse);

        AvatarIntegratedJump = BuildIntegralTable(AvatarJumpAcceleration, JUMP_ACCELERATION_CURVE_RESOLUTION, LENGTH_OF_JUMP_ACCELERATION_CURVE);
    }

    private static float[] BuildIntegralTable(Curve curve, int resolution, float duration)
    {
        // The table holds resolution + 1 entries: lut[0] is the zero area at time 0 and
        // lut[resolution] is the area over the whole duration.
        var lut = new float[resolution + 1];
        lut[0] = 0f;
        float step = duration / resolution;

        for (int i = 1; i <= resolution; i++)
        {
            float x = i * step;
            // Each step samples at its right end, and with 1000 steps over 0.375 each step is
            // 0.000375 wide.
            float a = curve.Sample(x);
            lut[i] = lut[i - 1] + a * step;
        }
        return lut;
    }

    public static float GetIntegratedAcceleration(float t1, float t2)
    {
        // Clamping both times to [0, 0.375] keeps the indices inside the table, and a reversed or
        // empty interval returns 0.
        t1 = Mathf.Max(0, Mathf.Min(LENGTH_OF_JUMP_ACCELERATION_CURVE, t1));
        t2 = Mathf.Max(0, Mathf.Min(LENGTH_OF_JUMP_ACCELERATION_CURVE, t2));

        if (t1 >= t2)
        {
            return 0.0f;
        }

        // 1000 / 0.375 is about 2666.67 entries per time unit, so t = 0.375 maps to index 1000.
        const float scaleFactor = JUMP_ACCELERATION_CURVE_RESOLUTION / LENGTH_OF_JUMP_ACCELERATION_CURVE; // pre-calculated on compile-time
        float a = GetInterpolatedValue(t1 * scaleFactor);
        float b = GetInterpolatedValue(t2 * scaleFactor);
        return b - a;
    }

    private static float GetInterpolatedValue(float index)
    {
        int i = (int)Mathf.Floor(index);
        float t = index - i;

        // Only a time clamped to the end reaches index 1000, which has no i + 1 neighbour, so the
        // last entry is returned directly.
        if (i >= JUMP_ACCELERATION_CURVE_RESOLUTION)
        {
            return AvatarIntegratedJump[JUMP_ACCELERATION_CURVE_RESOLUTION];
        }

        return AvatarIntegratedJump[i] + (t * (AvatarIntegratedJump[i+ 1] - AvatarIntegratedJump[i]));
    }
}
