/*
 * A milestone marker with three images: locked, available or completed. SetState chooses which
 * image is visible. Pressing the button completes the milestone only while the available image is
 * showing.
 */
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

    /// <summary>
    /// An available milestone is completed when pressed: its world save flag (ProgressionMilestone1
    /// to 3 set Milestone1Completed to Milestone3Completed) is set and its check shows.
    /// </summary>
    void OnButtonPressed()
    {
        // The On image is visible only when the milestone is available and not completed, so
        // locked or already completed milestones ignore presses.
        if (!On.Visible) return;
        // Node names other than the three listed set no flag but still switch the marker to the
        // completed look.
        switch (Name.ToString())
        {
            case "ProgressionMilestone1": Game.SaveData_World.Milestone1Completed = true; break;
            case "ProgressionMilestone2": Game.SaveData_World.Milestone2Completed = true; break;
            case "ProgressionMilestone3": Game.SaveData_World.Milestone3Completed = true; break;
        }
        SetState(true, true);
    }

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
