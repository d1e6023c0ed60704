/*
 * A multi-line text box that swallows typed characters from a blocked set. A static property
 * shared by all instances records which box has keyboard focus.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

/// <summary>
/// A SanitizedTextEdit that only allows certain characters and keeps track of whether it's focused.
/// </summary>
public partial class SanitizedTextEdit : TextEdit
{
    private readonly HashSet<char> _allowedChars =
        new("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 _-");

    private readonly HashSet<char> _disallowedChars = new("<>:\"/\\|?*\'`$%&;()[]{}#~!^");

    public static SanitizedTextEdit CurrentlyFocused { get; private set; }

    /// <summary>
    /// IsInstanceValid is false both for null and for a node that has since been freed.
    /// </summary>
    public static bool IsAnyFocused => GodotObject.IsInstanceValid(CurrentlyFocused);

    public override void _Ready()
    {
        FocusEntered += OnFocusEntered;
        FocusExited += OnFocusExited;
    }

    private void OnFocusEntered()
    {
        CurrentlyFocused = this;
    }

    private void OnFocusExited()
    {
        // Only clear if this box is still the recorded one, so a late focus-exit doesn't wipe a
        // box that has already taken focus.
        if (CurrentlyFocused == this) {
            CurrentlyFocused = null;
        }
    }

    public override void _GuiInput(InputEvent @event)
    {
        // Characters from paste bypass this key check.
        if (@event is InputEventKey { Unicode: > 0 } keyEvent) {
            var eventCharacter = (char)keyEvent.Unicode;

            if (_disallowedChars.Contains(eventCharacter)) {
                // Marking the event handled and skipping the base call keeps the TextEdit from
                // inserting the character.
                AcceptEvent();
                return;
            }
        }

        base._GuiInput(@event);
    }
}
