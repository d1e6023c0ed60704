using Godot;

/// <summary>
/// Reusable gradients for special effects.
/// </summary>
public static class Gradients
{
    public static Gradient HeatVision { get; private set; }
    
    public static void Init()
    {
        // Reuse returns the cached resource, so every user shares one Gradient; if the cast fails
        // HeatVision is null.
        HeatVision = ResourceLoader.Load("res://Art/Gradients/HeatVision.tres", cacheMode: ResourceLoader.CacheMode.Reuse) as Gradient;
    }
}
