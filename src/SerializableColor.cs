/*
 * Colour's four channels in a MessagePack-serializable form, keyed by field name and converted
 * back with ToColor.
 */
using Godot;
using MessagePack;

[MessagePackObject(true)]
public class SerializableColor
{
    public float R;
    public float G;
    public float B;
    public float A;

    public SerializableColor() {}
    public SerializableColor(Color color)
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
