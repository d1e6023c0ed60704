/*
 * Stores a colour as four plain float fields so it can be serialized, and converts to and from
 * Godot Color. The parameterless constructor and the alpha default both give an opaque colour,
 * with black as the default.
 */
using Godot;
using MessagePack;
using System;

[Serializable]
public class ColorSerializable
{
    public float R;
    public float G;
    public float B;
    public float A;

    public ColorSerializable()
    {
        R = 0.0f;
        G = 0.0f;
        B = 0.0f;
        A = 1.0f;
    }

    public ColorSerializable(float r, float g, float b, float a = 1.0f)
    {
        R = r;
        G = g;
        B = b;
        A = a;
    }

    public ColorSerializable(Color color)
    {
        R = color.R;
        G = color.G;
        B = color.B;
        A = color.A;
    }

    public Color ToColor()
    {
        return new Color(R, G, B, A);
    }
}
