using Godot;

/// <summary>
/// Holds both medal textures; the popup only uses Medal_On.
/// </summary>
public class AchievementType
{
    public string Name;
    public string LocId;
    public Texture2D Medal_On;
    public Texture2D Medal_Off;
    public bool IsDemo;
}
