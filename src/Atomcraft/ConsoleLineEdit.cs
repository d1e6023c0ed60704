/*
 * A text box that records in a static which instance currently has focus. It also drops any typed
 * character outside a fixed set of letters, digits and a few symbols.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;
public partial class ConsoleLineEdit : LineEdit
{
    public static ConsoleLineEdit CurrentlyFocused { get; private set; }
    /// <summary>
    /// False when no box is focused or when the recorded node has been freed.
    /// </summary>
    public static bool IsAnyFocused => GodotObject.IsInstanceValid(CurrentlyFocused);

    // ASCII letters and digits + space and _-().
    readonly HashSet<char> _allowedChars = new ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 _-().");

    public override void _Ready()
    {
        FocusEntered += OnFocusEntered;
        FocusExited += OnFocusExited;
    }

    void OnFocusEntered()
    {
        CurrentlyFocused = this;
    }

    void OnFocusExited()
    {
        // Checks identity first, so that a box losing focus does not clear a different box that is
        // already recorded.
        if (CurrentlyFocused == this)
            CurrentlyFocused = null;
    }

    public override void _GuiInput(InputEvent @event)
    {
        // Only events that carry a character are filtered; keys such as Backspace or arrows have
        // Unicode 0 and pass through.
        if (@event is InputEventKey { Unicode: > 0 } keyEvent)
        {
            var c = (char)keyEvent.Unicode;
            if (!_allowedChars.Contains(c))
            {
                // Marks the event handled, so the character is never inserted.
                AcceptEvent();
                return;
            }
        }

        base._GuiInput(@event);
    }
}
