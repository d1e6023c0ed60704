/*
 * Turns one material step's audio cue into a map from cue to positions. A cue ID of -1 means there
 * is no entry.
 */
using Godot;
using System.Collections.Generic;
public struct SimulationStepResult
{
    public Dictionary<int, List<Vector2>> AudioEvents; // Maps AudioCueId to a list of positions

    public SimulationStepResult(MaterialStepResult materialStepResult)
        : this()
    {
        AudioEvents = new Dictionary<int, List<Vector2>>();
        if (materialStepResult.AudioCueId != -1)
        {
            // The only position recorded is Vector2.Zero.
            AudioEvents[materialStepResult.AudioCueId] = new List<Vector2> { Vector2.Zero };
        }
    }
}
