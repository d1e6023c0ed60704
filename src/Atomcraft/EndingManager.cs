/*
 * Starts the game ending: it sets the flag, closes the console, passes the override type on,
 * switches the UI, notifies audio and achievements, then launches the spaceship. Init and Process
 * do nothing.
 */
using Godot;
using System;

namespace Atomcraft;

public static class EndingManager
{
    public static bool IsEndingActive = false;

    public static void Init()
    {
    }

    /// <summary>
    /// A null argument is still passed on to InterplanetaryTravel.
    /// </summary>
    public static void TriggerEnding(EndingType? overrideEndingType = null)
    {
        IsEndingActive = true;

        if (Console.IsOpen) {
            Console.Toggle();
        }

        InterplanetaryTravel.SetOverrideEndingType(overrideEndingType);
        Game.UI.SetUIPage(PageId.Gameplay, false);
        Audio.OnEndingTriggered();
        Achievements.Grant(Achievements.ENDING_BLAST_OFF);
        Game.World.Spaceship.TakeOff();
    }

    public static void Process(float delta)
    {
    }
}
