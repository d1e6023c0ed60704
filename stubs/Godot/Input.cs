// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): input: the action table and mouse position that the host feeds, InputMap, input events.
// Actions carry the frame (Engine.GetProcessFrames) in which they were last pressed and released, so "just pressed"
// and "just released" hold for exactly one frame; a press made between frames belongs to the next frame. Any action
// name is accepted (the input map lived in project.godot, which is not shipped); InputMap keeps the events bound to
// each action, and Input.ParseInputEvent turns matching key and mouse events into action presses.
// Written from the game's calls; no engine code runs here.
using System;
using System.Collections.Generic;
using System.Linq;
using Godot.Collections;

namespace Godot
{
    public enum Key : long
    {
        None = 0, Space = 32, Exclam = 33, Quotedbl = 34, Numbersign = 35, Dollar = 36, Percent = 37, Ampersand = 38,
        Apostrophe = 39, Parenleft = 40, Parenright = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46,
        Slash = 47, Key0 = 48, Key1 = 49, Key2 = 50, Key3 = 51, Key4 = 52, Key5 = 53, Key6 = 54,
        Key7 = 55, Key8 = 56, Key9 = 57, Colon = 58, Semicolon = 59, Less = 60, Equal = 61, Greater = 62,
        Question = 63, At = 64, A = 65, B = 66, C = 67, D = 68, E = 69, F = 70,
        G = 71, H = 72, I = 73, J = 74, K = 75, L = 76, M = 77, N = 78,
        O = 79, P = 80, Q = 81, R = 82, S = 83, T = 84, U = 85, V = 86,
        W = 87, X = 88, Y = 89, Z = 90, Bracketleft = 91, Backslash = 92, Bracketright = 93, Asciicircum = 94,
        Underscore = 95, Quoteleft = 96, Braceleft = 123, Bar = 124, Braceright = 125, Asciitilde = 126, Yen = 165, Section = 167,
        Special = 4194304, Escape = 4194305, Tab = 4194306, Backtab = 4194307, Backspace = 4194308, Enter = 4194309, KpEnter = 4194310, Insert = 4194311,
        Delete = 4194312, Pause = 4194313, Print = 4194314, Sysreq = 4194315, Clear = 4194316, Home = 4194317, End = 4194318, Left = 4194319,
        Up = 4194320, Right = 4194321, Down = 4194322, Pageup = 4194323, Pagedown = 4194324, Shift = 4194325, Ctrl = 4194326, Meta = 4194327,
        Alt = 4194328, Capslock = 4194329, Numlock = 4194330, Scrolllock = 4194331, F1 = 4194332, F2 = 4194333, F3 = 4194334, F4 = 4194335,
        F5 = 4194336, F6 = 4194337, F7 = 4194338, F8 = 4194339, F9 = 4194340, F10 = 4194341, F11 = 4194342, F12 = 4194343,
        F13 = 4194344, F14 = 4194345, F15 = 4194346, F16 = 4194347, F17 = 4194348, F18 = 4194349, F19 = 4194350, F20 = 4194351,
        F21 = 4194352, F22 = 4194353, F23 = 4194354, F24 = 4194355, F25 = 4194356, F26 = 4194357, F27 = 4194358, F28 = 4194359,
        F29 = 4194360, F30 = 4194361, F31 = 4194362, F32 = 4194363, F33 = 4194364, F34 = 4194365, F35 = 4194366, Menu = 4194370,
        Hyper = 4194371, Help = 4194373, Back = 4194376, Forward = 4194377, Stop = 4194378, Refresh = 4194379, Volumedown = 4194380, Volumemute = 4194381,
        Volumeup = 4194382, Mediaplay = 4194388, Mediastop = 4194389, Mediaprevious = 4194390, Medianext = 4194391, Mediarecord = 4194392, Homepage = 4194393, Favorites = 4194394,
        Search = 4194395, Standby = 4194396, Openurl = 4194397, Launchmail = 4194398, Launchmedia = 4194399, Launch0 = 4194400, Launch1 = 4194401, Launch2 = 4194402,
        Launch3 = 4194403, Launch4 = 4194404, Launch5 = 4194405, Launch6 = 4194406, Launch7 = 4194407, Launch8 = 4194408, Launch9 = 4194409, Launcha = 4194410,
        Launchb = 4194411, Launchc = 4194412, Launchd = 4194413, Launche = 4194414, Launchf = 4194415, Globe = 4194416, Keyboard = 4194417, JisEisu = 4194418,
        JisKana = 4194419, KpMultiply = 4194433, KpDivide = 4194434, KpSubtract = 4194435, KpPeriod = 4194436, KpAdd = 4194437, Kp0 = 4194438, Kp1 = 4194439,
        Kp2 = 4194440, Kp3 = 4194441, Kp4 = 4194442, Kp5 = 4194443, Kp6 = 4194444, Kp7 = 4194445, Kp8 = 4194446, Kp9 = 4194447,
        Unknown = 8388607,
    }

    public enum MouseButton : long
    {
        None = 0, Left = 1, Right = 2, Middle = 3, WheelUp = 4, WheelDown = 5, WheelLeft = 6, WheelRight = 7, Xbutton1 = 8, Xbutton2 = 9
    }

    [Flags]
    public enum MouseButtonMask : long
    {
        Left = 1, Right = 2, Middle = 4, MbXbutton1 = 128, MbXbutton2 = 256
    }

    public partial class InputEvent : Resource
    {
        public new class MethodName : Resource.MethodName { }
        public new class PropertyName : Resource.PropertyName { }
        public new partial class SignalName : Resource.SignalName { }

        public const long DeviceIdEmulation = -1;

        public int Device { get; set; }

        public virtual bool IsPressed() => false;

        public virtual bool IsEcho() => false;

        public virtual string AsText() => "";

        /// <summary>True when InputMap binds an event like this one to the action.</summary>
        public bool IsAction(StringName action, bool exactMatch = false) => InputMap.EventIsAction(this, action, exactMatch);

        public bool IsActionPressed(StringName action, bool allowEcho = false, bool exactMatch = false)
            => IsPressed() && (allowEcho || !IsEcho()) && IsAction(action, exactMatch);

        public bool IsActionReleased(StringName action, bool exactMatch = false) => !IsPressed() && IsAction(action, exactMatch);

        /// <summary>Whether <paramref name="ev"/> triggers this event when this one is bound to an action.</summary>
        internal virtual bool ActionMatch(InputEvent ev, bool exactMatch) => false;

        /// <summary>What this event presses or releases (one key or button), to tell apart events held at once.</summary>
        internal virtual string SourceId => GetType().Name;
    }

    public partial class InputEventFromWindow : InputEvent
    {
        public new class MethodName : InputEvent.MethodName { }
        public new class PropertyName : InputEvent.PropertyName { }
        public new partial class SignalName : InputEvent.SignalName { }
    }

    public partial class InputEventWithModifiers : InputEventFromWindow
    {
        public new class MethodName : InputEventFromWindow.MethodName { }
        public new class PropertyName : InputEventFromWindow.PropertyName { }
        public new partial class SignalName : InputEventFromWindow.SignalName { }

        public bool AltPressed { get; set; }
        public bool ShiftPressed { get; set; }
        public bool CtrlPressed { get; set; }
        public bool MetaPressed { get; set; }

        /// <summary>"Ctrl+Shift+Alt+Meta" for the modifiers held, "" for none.</summary>
        public override string AsText() => ModifiersText();

        private string ModifiersText()
        {
            var mods = new List<string>();
            if (CtrlPressed) mods.Add("Ctrl");
            if (ShiftPressed) mods.Add("Shift");
            if (AltPressed) mods.Add("Alt");
            if (MetaPressed) mods.Add("Meta");
            return string.Join("+", mods);
        }

        /// <summary>The text after the modifiers held, e.g. "Ctrl+" + text.</summary>
        internal string WithModifiers(string text)
        {
            string mods = ModifiersText();
            return mods.Length == 0 ? text : mods + "+" + text;
        }

        /// <summary>
        /// Modifiers of a bound event must be held by a pressed event (all of them and no others when exact);
        /// releases match whatever is held.
        /// </summary>
        internal bool ModifiersMatch(InputEventWithModifiers ev, bool exactMatch)
        {
            int mine = Mask(this), theirs = Mask(ev);
            if (exactMatch) return mine == theirs;
            return !ev.IsPressed() || (mine & theirs) == mine;
        }

        private static int Mask(InputEventWithModifiers e)
            => (e.CtrlPressed ? 1 : 0) | (e.ShiftPressed ? 2 : 0) | (e.AltPressed ? 4 : 0) | (e.MetaPressed ? 8 : 0);
    }

    public partial class InputEventKey : InputEventWithModifiers
    {
        public new class MethodName : InputEventWithModifiers.MethodName { }
        public new class PropertyName : InputEventWithModifiers.PropertyName { }
        public new partial class SignalName : InputEventWithModifiers.SignalName { }

        public bool Pressed { get; set; }
        public Key Keycode { get; set; }
        public Key PhysicalKeycode { get; set; }
        public Key KeyLabel { get; set; }
        public long Unicode { get; set; }
        public bool Echo { get; set; }

        public override bool IsPressed() => Pressed;

        public override bool IsEcho() => Echo;

        /// <summary>"Ctrl+A", "Space", "W (Physical)", "(Unset)".</summary>
        public override string AsText()
        {
            string key;
            if (Keycode == Key.None && PhysicalKeycode == Key.None && KeyLabel != Key.None) key = KeyName(KeyLabel) + " (Unicode)";
            else if (Keycode != Key.None) key = KeyName(Keycode);
            else if (PhysicalKeycode != Key.None) key = KeyName(PhysicalKeycode) + " (Physical)";
            else return "(Unset)";
            return WithModifiers(key);
        }

        public string AsTextKeycode() => WithModifiers(Keycode == Key.None ? "(Unset)" : KeyName(Keycode));

        public string AsTextPhysicalKeycode() => WithModifiers(PhysicalKeycode == Key.None ? "(Unset)" : KeyName(PhysicalKeycode));

        public string AsTextKeyLabel() => WithModifiers(KeyLabel == Key.None ? "(Unset)" : KeyName(KeyLabel));

        /// <summary>Same keycode, or same physical keycode (or, for a bound event with neither, same label).</summary>
        internal override bool ActionMatch(InputEvent ev, bool exactMatch)
        {
            if (ev is not InputEventKey k) return false;
            bool same = (Keycode != Key.None && Keycode == k.Keycode)
                || (PhysicalKeycode != Key.None && PhysicalKeycode == k.PhysicalKeycode)
                || (Keycode == Key.None && PhysicalKeycode == Key.None && KeyLabel != Key.None && KeyLabel == k.KeyLabel);
            return same && ModifiersMatch(k, exactMatch);
        }

        internal override string SourceId => "key:" + (long)(Keycode != Key.None ? Keycode : PhysicalKeycode != Key.None ? PhysicalKeycode : KeyLabel);

        private static readonly System.Collections.Generic.Dictionary<Key, string> Names = new()
        {
            [Key.Quotedbl] = "QuoteDbl", [Key.Numbersign] = "NumberSign", [Key.Parenleft] = "ParenLeft", [Key.Parenright] = "ParenRight",
            [Key.Bracketleft] = "BracketLeft", [Key.Bracketright] = "BracketRight", [Key.Backslash] = "BackSlash",
            [Key.Asciicircum] = "AsciiCircum", [Key.Underscore] = "UnderScore", [Key.Quoteleft] = "QuoteLeft",
            [Key.Braceleft] = "BraceLeft", [Key.Braceright] = "BraceRight", [Key.Asciitilde] = "AsciiTilde",
            [Key.Backtab] = "BackTab", [Key.Sysreq] = "SysReq", [Key.Pageup] = "PageUp", [Key.Pagedown] = "PageDown",
            [Key.Capslock] = "CapsLock", [Key.Numlock] = "NumLock", [Key.Scrolllock] = "ScrollLock",
            [Key.Volumedown] = "VolumeDown", [Key.Volumemute] = "VolumeMute", [Key.Volumeup] = "VolumeUp",
            [Key.Mediaplay] = "MediaPlay", [Key.Mediastop] = "MediaStop", [Key.Mediaprevious] = "MediaPrevious",
            [Key.Medianext] = "MediaNext", [Key.Mediarecord] = "MediaRecord", [Key.Homepage] = "HomePage",
            [Key.Openurl] = "OpenURL", [Key.Launchmail] = "LaunchMail", [Key.Launchmedia] = "LaunchMedia",
        };

        /// <summary>The key's display name, e.g. "A", "5", "Enter", "Kp 5", "PageUp".</summary>
        internal static string KeyName(Key key)
        {
            if (Names.TryGetValue(key, out var name)) return name;
            if (key >= Key.Key0 && key <= Key.Key9) return ((char)key).ToString();
            string s = key.ToString();
            if (s.StartsWith("Kp", StringComparison.Ordinal) && s.Length > 2) return "Kp " + s.Substring(2);
            return s;
        }
    }

    public partial class InputEventMouse : InputEventWithModifiers
    {
        public new class MethodName : InputEventWithModifiers.MethodName { }
        public new class PropertyName : InputEventWithModifiers.PropertyName { }
        public new partial class SignalName : InputEventWithModifiers.SignalName { }

        public MouseButtonMask ButtonMask { get; set; }

        /// <summary>Position in the viewport.</summary>
        public Vector2 Position { get; set; }

        public Vector2 GlobalPosition { get; set; }
    }

    public partial class InputEventMouseButton : InputEventMouse
    {
        public new class MethodName : InputEventMouse.MethodName { }
        public new class PropertyName : InputEventMouse.PropertyName { }
        public new partial class SignalName : InputEventMouse.SignalName { }

        public float Factor { get; set; } = 1f;
        public MouseButton ButtonIndex { get; set; }
        public bool Pressed { get; set; }
        public bool DoubleClick { get; set; }

        public override bool IsPressed() => Pressed;

        /// <summary>"Left Mouse Button", "Ctrl+Mouse Wheel Up", "… (Double Click)".</summary>
        public override string AsText()
        {
            string text = ButtonIndex switch
            {
                MouseButton.Left => "Left Mouse Button",
                MouseButton.Right => "Right Mouse Button",
                MouseButton.Middle => "Middle Mouse Button",
                MouseButton.WheelUp => "Mouse Wheel Up",
                MouseButton.WheelDown => "Mouse Wheel Down",
                MouseButton.WheelLeft => "Mouse Wheel Left",
                MouseButton.WheelRight => "Mouse Wheel Right",
                MouseButton.Xbutton1 => "Mouse Thumb Button 1",
                MouseButton.Xbutton2 => "Mouse Thumb Button 2",
                _ => $"Button {(long)ButtonIndex}",
            };
            if (DoubleClick) text += " (Double Click)";
            return WithModifiers(text);
        }

        internal override bool ActionMatch(InputEvent ev, bool exactMatch)
            => ev is InputEventMouseButton mb && mb.ButtonIndex == ButtonIndex && ModifiersMatch(mb, exactMatch);

        internal override string SourceId => "mouse:" + (long)ButtonIndex;
    }

    public partial class InputEventMouseMotion : InputEventMouse
    {
        public new class MethodName : InputEventMouse.MethodName { }
        public new class PropertyName : InputEventMouse.PropertyName { }
        public new partial class SignalName : InputEventMouse.SignalName { }

        /// <summary>Movement since the previous motion event.</summary>
        public Vector2 Relative { get; set; }

        public Vector2 Velocity { get; set; }

        public override string AsText() => $"Mouse motion at position ({Position.X}, {Position.Y}) with velocity ({Velocity.X}, {Velocity.Y})";
    }

    /// <summary>The action table, key and mouse-button state and the mouse position, fed by the host.</summary>
    public static partial class Input
    {
        public enum MouseModeEnum : long { Visible = 0, Hidden = 1, Captured = 2, Confined = 3, ConfinedHidden = 4, Max = 5 }

        public enum CursorShape : long
        {
            Arrow = 0, Ibeam = 1, PointingHand = 2, Cross = 3, Wait = 4, Busy = 5, Drag = 6, CanDrop = 7, Forbidden = 8,
            Vsize = 9, Hsize = 10, Bdiagsize = 11, Fdiagsize = 12, Move = 13, Vsplit = 14, Hsplit = 15, Help = 16
        }

        private sealed class ActionState
        {
            /// <summary>What holds the action down: "api" (ActionPress) or the keys and buttons bound to it.</summary>
            public readonly HashSet<string> HeldBy = new();
            public float Strength;
            public ulong PressedFrame = ulong.MaxValue;
            public ulong ReleasedFrame = ulong.MaxValue;
            public bool Pressed => HeldBy.Count > 0;
        }

        private static readonly System.Collections.Generic.Dictionary<string, ActionState> Actions = new();
        private static readonly HashSet<Key> KeysPressed = new();
        private static MouseButtonMask _buttons;

        /// <summary>The mouse position in viewport coordinates (set by WarpMouse and by mouse events).</summary>
        internal static Vector2 MousePosition { get; set; }

        public static MouseModeEnum MouseMode { get; set; }

        /// <summary>
        /// The frame that a press made now belongs to: the frame being processed, or the next one when
        /// called between frames.
        /// </summary>
        private static ulong CurrentFrame => Engine.InFrame ? Engine.GetProcessFrames() : Engine.GetProcessFrames() + 1;

        /// <summary>
        /// Called by the scene tree at the end of each frame. Action states are stamped with frame numbers,
        /// so "just" states expire by themselves; nothing is left to clear here.
        /// </summary>
        internal static void EndFrame() { }

        // ---- actions ----------------------------------------------------------------------------------

        public static bool IsActionPressed(StringName action, bool exactMatch = false)
            => Actions.TryGetValue(action, out var s) && s.Pressed;

        /// <summary>True during the frame the action was pressed in, even if it was released again since.</summary>
        public static bool IsActionJustPressed(StringName action, bool exactMatch = false)
            => Actions.TryGetValue(action, out var s) && s.PressedFrame == CurrentFrame;

        /// <summary>True during the frame the action was released in, even if it was pressed again since.</summary>
        public static bool IsActionJustReleased(StringName action, bool exactMatch = false)
            => Actions.TryGetValue(action, out var s) && s.ReleasedFrame == CurrentFrame;

        public static float GetActionStrength(StringName action, bool exactMatch = false)
            => Actions.TryGetValue(action, out var s) && s.Pressed ? s.Strength : 0f;

        /// <summary>Strength of the positive action minus that of the negative one.</summary>
        public static float GetAxis(StringName negativeAction, StringName positiveAction)
            => GetActionStrength(positiveAction) - GetActionStrength(negativeAction);

        /// <summary>Presses an action (any name), as if a bound input were held.</summary>
        public static void ActionPress(StringName action, float strength = 1f) => Press(action, "api", strength);

        /// <summary>Releases an action fully, whatever holds it down.</summary>
        public static void ActionRelease(StringName action)
        {
            if (!Actions.TryGetValue(action, out var s) || !s.Pressed) return;
            s.HeldBy.Clear();
            s.Strength = 0f;
            s.ReleasedFrame = CurrentFrame;
        }

        private static void Press(string action, string source, float strength)
        {
            if (!Actions.TryGetValue(action, out var s)) Actions[action] = s = new ActionState();
            if (!s.Pressed) s.PressedFrame = CurrentFrame;
            s.HeldBy.Add(source);
            s.Strength = Math.Clamp(strength, 0f, 1f);
        }

        private static void Release(string action, string source)
        {
            if (!Actions.TryGetValue(action, out var s) || !s.HeldBy.Remove(source) || s.Pressed) return;
            s.Strength = 0f;
            s.ReleasedFrame = CurrentFrame;
        }

        // ---- keys, buttons, mouse ---------------------------------------------------------------------

        public static bool IsKeyPressed(Key keycode) => KeysPressed.Contains(keycode);

        public static bool IsMouseButtonPressed(MouseButton button)
            => button != MouseButton.None && (_buttons & (MouseButtonMask)(1L << ((int)button - 1))) != 0;

        /// <summary>Moves the mouse (viewport coordinates).</summary>
        public static void WarpMouse(Vector2 position) => MousePosition = position;

        /// <summary>Inert: there is no cursor to draw.</summary>
        public static void SetCustomMouseCursor(Resource image, CursorShape shape = CursorShape.Arrow, Vector2? offset = null) { }

        /// <summary>
        /// Feeds an event as if it came from a device: updates key, button and mouse state and the actions
        /// the event is bound to in InputMap, then delivers it to the scene tree's viewport (if there is one).
        /// </summary>
        public static void ParseInputEvent(InputEvent @event)
        {
            if (@event == null) return;
            switch (@event)
            {
                case InputEventKey key:
                    if (key.Keycode != Key.None) { if (key.Pressed) KeysPressed.Add(key.Keycode); else KeysPressed.Remove(key.Keycode); }
                    break;
                case InputEventMouseButton mb:
                    MousePosition = mb.Position;
                    if (mb.ButtonIndex != MouseButton.None)
                    {
                        var bit = (MouseButtonMask)(1L << ((int)mb.ButtonIndex - 1));
                        _buttons = mb.Pressed ? _buttons | bit : _buttons & ~bit;
                    }
                    break;
                case InputEventMouseMotion mm:
                    MousePosition = mm.Position;
                    break;
            }

            if (!@event.IsEcho())
            {
                foreach (var action in InputMap.ActionsMatching(@event))
                {
                    if (@event.IsPressed()) Press(action, @event.SourceId, 1f);
                    else Release(action, @event.SourceId);
                }
            }

            SceneTree.Instance?.Root?.PushInput(@event);
        }
    }

    /// <summary>The events bound to each action. Starts empty; any action name is accepted.</summary>
    public static partial class InputMap
    {
        private sealed class ActionEntry
        {
            public float Deadzone = 0.2f;
            public readonly List<InputEvent> Events = new();
        }

        private static readonly System.Collections.Generic.Dictionary<string, ActionEntry> Map = new();

        /// <summary>The input map starts as the project settings' [input] section gives it.</summary>
        static InputMap()
        {
            foreach (var (name, setting) in ProjectSettings.WithPrefix("input/"))
            {
                var action = name.Substring("input/".Length);
                var dict = setting.AsGodotDictionary();
                AddAction(action, dict["deadzone"].AsSingle());
                foreach (var ev in dict["events"].AsGodotArray<InputEvent>()) ActionAddEvent(action, ev);
            }
        }

        private static ActionEntry Entry(string action)
        {
            if (!Map.TryGetValue(action, out var e)) Map[action] = e = new ActionEntry();
            return e;
        }

        public static bool HasAction(StringName action) => Map.ContainsKey(action);

        public static Array<StringName> GetActions()
        {
            var list = new Array<StringName>();
            foreach (var name in Map.Keys) list.Add(name);
            return list;
        }

        public static void AddAction(StringName action, float deadzone = 0.2f) => Entry(action).Deadzone = deadzone;

        /// <summary>Binds an event to the action (creating the action); an equal event is not added twice.</summary>
        public static void ActionAddEvent(StringName action, InputEvent @event)
        {
            if (@event == null) { GD.PrintErr("ERROR: Parameter \"event\" is null."); return; }
            var entry = Entry(action);
            if (!entry.Events.Any(e => e.ActionMatch(@event, true) && @event.ActionMatch(e, true))) entry.Events.Add(@event);
        }

        public static bool ActionHasEvent(StringName action, InputEvent @event)
            => Map.TryGetValue(action, out var e) && e.Events.Any(b => b.ActionMatch(@event, true));

        public static void ActionEraseEvent(StringName action, InputEvent @event)
        {
            if (Map.TryGetValue(action, out var e)) e.Events.RemoveAll(b => b == @event || b.ActionMatch(@event, true));
        }

        public static void ActionEraseEvents(StringName action)
        {
            if (Map.TryGetValue(action, out var e)) e.Events.Clear();
        }

        /// <summary>The events bound to the action (a new array; empty for an unknown action).</summary>
        public static Array<InputEvent> ActionGetEvents(StringName action)
        {
            var list = new Array<InputEvent>();
            if (Map.TryGetValue(action, out var e)) foreach (var ev in e.Events) list.Add(ev);
            return list;
        }

        public static bool EventIsAction(InputEvent @event, StringName action, bool exactMatch = false)
            => @event != null && Map.TryGetValue(action, out var e) && e.Events.Any(b => b.ActionMatch(@event, exactMatch));

        /// <summary>The actions that the event presses or releases.</summary>
        internal static List<string> ActionsMatching(InputEvent @event)
            => Map.Where(kv => kv.Value.Events.Any(b => b.ActionMatch(@event, false))).Select(kv => kv.Key).ToList();
    }
}
