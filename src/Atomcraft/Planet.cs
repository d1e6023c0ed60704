/*
 * Shows a clickable planet sprite that passes its index to the spaceship navigation page when its
 * child Button is pressed. It plays a selection animation and shows a hover sprite while the
 * button is hovered. Init must run before the other methods, since it looks up the child nodes.
 */
using Godot;

namespace Atomcraft;

public partial class Planet : Sprite2D
{
    private int PlanetIndex;
    
    private Button Button = null!;
    private Sprite2D Hovered = null!;
    private AnimatedSprite2D SelectionFrame = null!;

    public void Init(int planetIndex)
    {
        PlanetIndex = planetIndex;
        
        Button = GetNode<Button>("Button");
        // The handler is named as a string, so renaming OnButtonPressed means updating this line
        // too.
        Button.Connect("pressed", new Callable(this, "OnButtonPressed"));
        Hovered = GetNode<Sprite2D>("Hovered");
        Hovered.Visible = false;
        SelectionFrame = GetNode<AnimatedSprite2D>("SelectionFrame");
        SelectionFrame.Play("default");
    }

    public void PlaySelectionAnimation(bool isSelected)
    {
        SelectionFrame.Play(isSelected ? "select" : "default");
    }

    public void OnButtonPressed() 
    {
        if (Game.VERBOSE) GD.Print("Planet.OnButtonPressed " + PlanetIndex);
        
        var spaceshipNavigation = (SpaceshipNavigation)Game.UI
            .GetUIPage(PageId.SpaceshipNavigation);
        spaceshipNavigation.SetSelectedPlanet(PlanetIndex);
    }

    /// <summary>
    /// This is a plain method, not Godot's _Process override, so it runs only when its owner calls
    /// it.
    /// </summary>
    public void Process(float delta)
    {
        // Update visibility of planet hover sprite to act as hover
        Hovered.Visible = Button.IsHovered();
    }
}
