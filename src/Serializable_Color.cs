/*
 * Colour's four float channels in a class marked Serializable, convertible back with ToColor.
 */
using Godot;
using System;

[Serializable]
public class Serializable_Color
{
    public float R;
    public float G;
    public float B;
    public float A;

    /// <summary>
    /// The default is opaque black, with alpha 1 rather than the transparent all-zero colour.
    /// </summary>
    public Serializable_Color()
    {
        this.R = 0f;
        this.G = 0f;
        this.B = 0f;
        this.A = 1f;
    }

    public Serializable_Color(Color color)
    {
        this.R = color.R;
        this.G = color.G;
        this.B = color.B;
        this.A = color.A;
    }
    
    public Color ToColor()
    {
        return new Color(R, G, B, A);
    }
}
