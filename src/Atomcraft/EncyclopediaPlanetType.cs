/*
 * An encyclopedia button that shows a planet type's spaceship-screen texture. Init must run before
 * SetPlanetType so the TextureRect exists. When pressed, it passes the stored planet type ID to
 * Encyclopedia.
 */
using Godot;

namespace Atomcraft;

public partial class EncyclopediaPlanetType : Control
{
    private TextureRect TextureRect;
    private Button Button;
    private int PlanetTypeID;

    public void Init()
    {
        TextureRect = GetNode<TextureRect>("TextureRect");
        Button = GetNode<Button>("Button");

        Button.Connect(Button.SignalName.Pressed, new Callable(this, nameof(OnButtonPressed)));
    }

    public void OnButtonPressed()
    {
        Encyclopedia.SetPlanetTypeID(PlanetTypeID);
    }

    public void SetPlanetType(int planetTypeId)
    {
        PlanetTypeID = planetTypeId;
        PlanetType planetType = PlanetTypes.Get(PlanetTypeID);
        TextureRect.Texture = planetType.SpaceshipScreenTexture;
    }
}
