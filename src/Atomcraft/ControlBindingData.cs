/*
 * Represents an input action's binding in two forms. ControlBindingData holds a live InputEvent.
 * ControlBindingData_Serializable holds a string-keyed dictionary. Each converts to the other, and
 * only InputEventKey survives the round trip; any other event type ends up null.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public class ControlBindingData
{
    public string ActionName;
    public string LocID_DisplayName;
    public InputEvent BoundInputEvent;

    public ControlBindingData(string actionName, string locID_DisplayName, InputEvent boundInputEvent)
    {
        ActionName = actionName;
        LocID_DisplayName = locID_DisplayName;
        BoundInputEvent = boundInputEvent;
    }

    /// <summary>
    /// LocID_DisplayName has no counterpart in the serializable form, so it stays null here.
    /// </summary>
    public ControlBindingData(ControlBindingData_Serializable serializable)
    {
        ActionName = serializable.ActionName;

        if (serializable.BoundInputEvent == null)
        {
            BoundInputEvent = null;
            return;
        }

        // Values arrive as object, which is why they go through dynamic before casting. Any type
        // string other than "key" leaves BoundInputEvent null. A missing dictionary key throws.
        if ((dynamic)serializable.BoundInputEvent["type"] == "key")
        {
            // When "physical" is true, PhysicalKeycode is set to the saved keycode, otherwise to
            // 0. A saved keycode 65 with physical true restores both fields as 65.
            var inputEventKey = new InputEventKey
            {
                Keycode = (Key)(dynamic)serializable.BoundInputEvent["keycode"],
                PhysicalKeycode = (Key)((bool)(dynamic)serializable.BoundInputEvent["physical"] ? (long)(Key)(dynamic)serializable.BoundInputEvent["keycode"] : 0L),
                CtrlPressed = (bool)(dynamic)serializable.BoundInputEvent["ctrl"],
                AltPressed = (bool)(dynamic)serializable.BoundInputEvent["alt"],
                ShiftPressed = (bool)(dynamic)serializable.BoundInputEvent["shift"],
                MetaPressed = (bool)(dynamic)serializable.BoundInputEvent["meta"]
            };
            BoundInputEvent = inputEventKey;
        }
    }
}

[Serializable]
public class ControlBindingData_Serializable
{
    public string ActionName;
    public Dictionary<string, object> BoundInputEvent;

    public ControlBindingData_Serializable()
    {
        ActionName = "";
        BoundInputEvent = new Dictionary<string, object>();
    }

    /// <summary>
    /// For a non-key or null event, BoundInputEvent is never assigned and stays null.
    /// </summary>
    public ControlBindingData_Serializable(ControlBindingData bindingData)
    {
        var inputEventKey = bindingData.BoundInputEvent as InputEventKey;
        
        ActionName = bindingData.ActionName;

        if (inputEventKey != null)
        {
            // Keycode is saved as int, or the physical keycode when the keycode is zero. The
            // physical keycode is otherwise reduced to whether it was nonzero.
            BoundInputEvent = new Dictionary<string, object>
            {
                ["type"] = "key",
                ["keycode"] = inputEventKey.Keycode != Key.None ? (int)inputEventKey.Keycode : (int)inputEventKey.PhysicalKeycode,
                ["physical"] = (ulong)(long)inputEventKey.PhysicalKeycode != 0,
                ["ctrl"] = inputEventKey.CtrlPressed,
                ["alt"] = inputEventKey.AltPressed,
                ["shift"] = inputEventKey.ShiftPressed,
                ["meta"] = inputEventKey.MetaPressed
            };
        }
    }
}
