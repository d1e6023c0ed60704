/*
 * Plain holder for the colours, hair index and name chosen for a new profile.
 */
using Godot;

public class NewProfileSettings
{
    public Color HairColor;
    public Color SkinColor;
    public Color HelmetColor;
    public Color SpacesuitColor;
    public int HairId;
    public string Name;
}
