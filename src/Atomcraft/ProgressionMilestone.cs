using Godot;

namespace Atomcraft;

public partial class ProgressionMilestone : Control
{
    TextureRect Off;
    TextureRect On;
    TextureRect Check;
    Button Button;

    public ProgressionMilestone Init()
    {
        Off = GetNode<TextureRect>("Off");
        On = GetNode<TextureRect>("On");
        Check = GetNode<TextureRect>("Check");
        Button = GetNode<Button>("Button");
        Button.Pressed += OnButtonPressed;
        
        return this;
    }

    void OnButtonPressed()
    {
    }

    /// <summary>
    /// At most one texture shows; completed but unavailable shows only Off, as availability is
    /// checked first.
    /// </summary>
    public void SetState(bool isAvailable, bool isCompleted)
    {
        Off.Visible = !isAvailable;
        On.Visible = isAvailable && !isCompleted;
        Check.Visible = isAvailable && isCompleted;
    }

    public void Process(float delta)
    {
    }
}
