/*
 * Manages five flame children named Flame1 to Flame5 and lights them small, either all at once or
 * one after another, or hides them. Init must run before the other methods, because Flames is null
 * until then. Each lighting call first hides every flame.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class CookingFlames : Control
{
    private const int FLAME_COUNT = 5;

    List<CookingFlame> Flames;
    bool AreFlamesOn = false;
    public CookingFlames Init()
    {
        Flames = new List<CookingFlame>();
        // Node names start at 1 while list indexes start at 0.
        for (int i = 1; i <= FLAME_COUNT; i++)
        {
            CookingFlame flame = GetNode<CookingFlame>($"Flame{i}");
            flame.Init();
            Flames.Add(flame);
        }

        TurnOffAllFlames();
        return this;
    }

    public void TurnOnFlames(int flameCount)
    {
        TurnOffAllFlames();
        // With zero or negative counts no flame is lit; a count above five stops at the last flame
        // through the break.
        for (int i = 0; i < flameCount; i++)
        {
            if (i >= Flames.Count)
                break;

            GD.Print("Turning on flame " + i + " at position " + Flames[i].Position);
            Flames[i].Show(isBig: false);
        }
        AreFlamesOn = true;
    }

    public void TurnOnFlamesStaggered()
    {
        TurnOffAllFlames();

        for (int i = 0; i < Flames.Count; i++)
        {
            CookingFlame flame = Flames[i];

            Timer waitTimer = new Timer();
            // Delays grow by 0.1 s per flame: flame 0 appears after 0.1 s and flame 4 after 0.5 s.
            waitTimer.WaitTime = 0.1f * (i + 1);
            waitTimer.OneShot = true;
            // Each iteration has its own flame and timer variables, so each callback shows its own
            // flame and frees only its own timer.
            waitTimer.Connect("timeout", Callable.From(() =>
            {
                flame.Show(isBig: false);
                waitTimer.QueueFree();
            }));

            AddChild(waitTimer);

            waitTimer.Start();
        }
        // Set immediately, before any timer has fired.
        AreFlamesOn = true;
    }

    public void TurnOffAllFlames()
    {
        foreach (var flame in Flames)
        {
            flame.Hide();
        }
        AreFlamesOn = false;
    }

    public void Process(float delta)
    {
    }
}
