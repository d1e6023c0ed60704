/*
 * Declares AudioCue as a class with no members.
 */
using System;
using Godot;
using Godot.Collections;
using Array = Godot.Collections.Array;

public class AudioCue
{
}
