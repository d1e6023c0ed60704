using System;
using System.Runtime.CompilerServices;

public static class ShortMath
{
    /// <summary>
    /// Safely adds two shorts with saturation at the limits.
    /// </summary>
    /// <param name="a">First integer.</param>
    /// <param name="b">Second integer.</param>
    /// <returns>The sum of the two shorts, clamped to [MinValue, MaxValue].</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static short Add(short a, short b)
    {
        // The sum is computed in int, so it cannot wrap before clamping. For example, 30000 +
        // 10000 = 40000, which becomes 32767.
        return (short)Math.Max(Math.Min(a + b, short.MaxValue), short.MinValue); // Return the sum of a and b, clamped to the range of short
    }

    /// <summary>
    /// Safely subtracts two shorts with saturation at the limits.
    /// </summary>
    /// <param name="a">First integer.</param>
    /// <param name="b">Second integer.</param>
    /// <returns>The difference between the two shorts, clamped to [MinValue, MaxValue].</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static short Subtract(short a, short b)
    {
        // Clamping also covers the one-sided cases. For example, -32768 - 1 gives -32768, and 0 -
        // (-32768) gives 32767.
        return (short)Math.Max(Math.Min(a - b, short.MaxValue), short.MinValue); // Return the difference of a and b, clamped to the range of short
    }

    /// <summary>
    /// Safely multiplies two shorts with saturation at the limits.
    /// </summary>
    /// <param name="a">First integer.</param>
    /// <param name="b">Second integer.</param>
    /// <returns>The product of the two shorts, clamped to [MinValue, MaxValue].</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static short Multiply(short a, short b)
    {
        // The int product of two shorts always fits, since the largest is 32768 * 32768 = 2^30.
        // Only the sign decides which limit applies.
        int result = a * b;

        if (a == 0 || b == 0)
        {
            return 0;
        }

        // Operands with the same sign give a non-negative product, so only the upper bound can be
        // exceeded. For example, -200 * -200 = 40000, which becomes 32767.
        if ((a > 0 && b > 0) || (a < 0 && b < 0))
        {
            return (short)Math.Min(result, short.MaxValue);
        }

        // Operands with opposite signs give a negative product. For example, 200 * -200 = -40000,
        // which becomes -32768.
        return (short)Math.Max(result, short.MinValue);
    }

    /// <summary>
    /// Safely divides two shorts, handling division by zero.
    /// </summary>
    /// <param name="a">Dividend.</param>
    /// <param name="b">Divisor.</param>
    /// <returns>The quotient of the two shorts, clamped to [MinValue, MaxValue].</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static short Divide(short a, short b)
    {
        if (b == 0)
        {
            // Division by zero returns 32767 even when a is negative or zero.
            return short.MaxValue;  // Handle division by zero by returning MaxValue
        }
        // The int quotient can exceed the range only for -32768 / -1 = 32768, which clamps to
        // 32767. Integer division truncates toward zero.
        return (short)Math.Max(Math.Min(a / b, short.MaxValue), short.MinValue);  // Clamp the result
    }

    /// <summary>
    /// Clamps a short value between a specified minimum and maximum short.
    /// </summary>
    /// <param name="value">The value to clamp.</param>
    /// <param name="min">The minimum value.</param>
    /// <param name="max">The maximum value.</param>
    /// <returns>The clamped value.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static short Clamp(short value, short min, short max)
    {
        // Assumes min <= max. If min > max, any value below min returns min.
        if (value < min) return min;
        if (value > max) return max;
        return value;
    }

    /// <summary>
    /// Converts an int to a short safely by clamping to the valid range for shorts.
    /// </summary>
    /// <param name="value">The int value to convert to a short.</param>
    /// <returns>The converted short value, clamped to the range of the short data type.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static short SafeCast(int value)
    {
        return (short)Math.Max(Math.Min(value, short.MaxValue), short.MinValue);
    }

    /// <summary>
    /// Returns the lower of two short values.
    /// </summary>
    /// <param name="a">The first value to compare.</param>
    /// <param name="b">The second value to compare.</param>
    /// <returns>The smaller of a or b.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static short Min(short a, short b)
    {
        return Math.Min(a, b);
    }
}
