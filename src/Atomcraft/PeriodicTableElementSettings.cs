/*
 * Bundles the textures and colors used to draw one periodic table element.
 */
using Godot;

namespace Atomcraft;

public class PeriodicTableElementSettings
{
    public int AtomicNumber;

    public Texture2D ElementSymbol;
    public Texture2D BorderDiscovered;
    public Texture2D BGCompletelyFilled;

    public Color DiscoveredBackgroundColor;
    public Color DiscoveredFillColor;

    public PeriodicTableElementSettings(int atomicNumber, PeriodicTableSeries series, string elementSymbolTexturePath)
    {
        AtomicNumber = atomicNumber;

        // CacheMode.Reuse hands back the already loaded resource when the same path was loaded
        // before.
        ElementSymbol = ResourceLoader.Load<Texture2D>(elementSymbolTexturePath, cacheMode: ResourceLoader.CacheMode.Reuse);

        // Series-specific stuff
        BorderDiscovered = Textures.GetPeriodicTableDiscoveredBorder(series);
        // Series-based lookups give every element of a series the same border, filled background
        // and colors; only the symbol texture differs per element.
        BGCompletelyFilled = Textures.GetPeriodicTableBGCompletelyFilled(series);
        DiscoveredBackgroundColor = Textures.GetPeriodicTableBackgroundColor(series);
        DiscoveredFillColor = Textures.GetPeriodicTableFillColor(series);
    }
}
