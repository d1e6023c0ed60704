// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): buttons and dialogs: BaseButton (press, toggle, hold,
// hover), Button, CheckBox, CheckButton, ColorPickerButton, OptionButton, TextureButton, AcceptDialog,
// ConfirmationDialog, FileDialog. They keep their values and raise their signals as the engine does when their
// state changes; nothing is drawn. Text widgets are in Widgets.Text.cs, ranges in Widgets.Range.cs, texture and
// colour rectangles in Widgets.Rects.cs, the inert 2D render and audio nodes in Widgets.Render.cs.
// Written from the game's calls; no engine code runs here.
using System;
using System.Collections.Generic;

namespace Godot
{
    public partial class AcceptDialog : Window
    {
        public new class MethodName : Window.MethodName { }
        public new class PropertyName : Window.PropertyName { }
        public new partial class SignalName : Window.SignalName
        {
            public static readonly StringName Confirmed = "confirmed";
            public static readonly StringName Canceled = "canceled";
        }

        public event Action Confirmed
        {
            add => AddSignalHandler(SignalName.Confirmed, value);
            remove => RemoveSignalHandler(SignalName.Confirmed, value);
        }

        public event Action Canceled
        {
            add => AddSignalHandler(SignalName.Canceled, value);
            remove => RemoveSignalHandler(SignalName.Canceled, value);
        }

        public string DialogText { get; set; } = "";
    }

    public partial class ConfirmationDialog : AcceptDialog
    {
        public new class MethodName : AcceptDialog.MethodName { }
        public new class PropertyName : AcceptDialog.PropertyName { }
        public new partial class SignalName : AcceptDialog.SignalName { }
    }

    /// <summary>
    /// Keeps its settings. Nothing browses files here: whoever plays the user sets CurrentPath and emits
    /// `file_selected` (or `canceled`), as the dialog does when its OK (or Cancel) button is pressed.
    /// </summary>
    public partial class FileDialog : ConfirmationDialog
    {
        public new class MethodName : ConfirmationDialog.MethodName { }
        public new class PropertyName : ConfirmationDialog.PropertyName { }
        public new partial class SignalName : ConfirmationDialog.SignalName
        {
            public static readonly StringName FileSelected = "file_selected";
        }

        public enum AccessEnum : long { Resources = 0, Userdata = 1, Filesystem = 2 }

        public enum FileModeEnum : long { OpenFile = 0, OpenFiles = 1, OpenDir = 2, OpenAny = 3, SaveFile = 4 }

        public delegate void FileSelectedEventHandler(string path);

        public event FileSelectedEventHandler FileSelected
        {
            add => AddSignalHandler(SignalName.FileSelected, value);
            remove => RemoveSignalHandler(SignalName.FileSelected, value);
        }

        private AccessEnum _access = AccessEnum.Resources;
        private string _currentDir;

        public FileModeEnum FileMode { get; set; } = FileModeEnum.SaveFile;

        /// <summary>Changing the access resets the current folder to the root of that access.</summary>
        public AccessEnum Access
        {
            get => _access;
            set { _access = value; _currentDir = null; }
        }

        public string[] Filters { get; set; } = System.Array.Empty<string>();

        /// <summary>The folder shown; until set, the root of <see cref="Access"/> (res://, user://, or the working folder).</summary>
        public string CurrentDir
        {
            get => _currentDir ?? _access switch
            {
                AccessEnum.Resources => "res://",
                AccessEnum.Userdata => "user://",
                _ => System.IO.Directory.GetCurrentDirectory(),
            };
            set => _currentDir = string.IsNullOrEmpty(value) ? null : value;
        }

        public string CurrentFile { get; set; } = "";

        /// <summary>CurrentDir joined with CurrentFile; setting it splits at the last '/'.</summary>
        public string CurrentPath
        {
            get
            {
                var dir = CurrentDir;
                return dir.EndsWith("/") ? dir + CurrentFile : dir + "/" + CurrentFile;
            }
            set
            {
                value ??= "";
                int slash = value.LastIndexOf('/');
                if (slash < 0) { CurrentFile = value; return; }
                string dir = value.Substring(0, slash);
                if (dir.EndsWith(":/")) dir += "/";
                CurrentDir = dir.Length == 0 ? "/" : dir;
                CurrentFile = value.Substring(slash + 1);
            }
        }
    }

    /// <summary>
    /// Press, toggle and hold state. A left click (a mouse button in <see cref="ButtonMask"/>) reaching
    /// <see cref="_GuiInput"/> presses it: `button_down` on the press, then, on the press or on the release as
    /// <see cref="ActionMode"/> says, `toggled` (toggle buttons) and `pressed`, and `button_up` on the release.
    /// </summary>
    public partial class BaseButton : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName
        {
            public static readonly StringName Pressed = "pressed";
            public static readonly StringName ButtonUp = "button_up";
            public static readonly StringName ButtonDown = "button_down";
            public static readonly StringName Toggled = "toggled";
        }

        public enum ActionModeEnum : long { Press = 0, Release = 1 }

        public delegate void ToggledEventHandler(bool toggledOn);

        public event Action Pressed
        {
            add => AddSignalHandler(SignalName.Pressed, value);
            remove => RemoveSignalHandler(SignalName.Pressed, value);
        }

        public event Action ButtonUp
        {
            add => AddSignalHandler(SignalName.ButtonUp, value);
            remove => RemoveSignalHandler(SignalName.ButtonUp, value);
        }

        public event Action ButtonDown
        {
            add => AddSignalHandler(SignalName.ButtonDown, value);
            remove => RemoveSignalHandler(SignalName.ButtonDown, value);
        }

        public event ToggledEventHandler Toggled
        {
            add => AddSignalHandler(SignalName.Toggled, value);
            remove => RemoveSignalHandler(SignalName.Toggled, value);
        }

        private bool _disabled;
        private bool? _toggleMode;
        private bool _toggledOn;
        private bool _held;

        /// <summary>A disabled button ignores clicks (and lets go of one being held).</summary>
        public bool Disabled
        {
            get => _disabled;
            set { _disabled = value; if (value) _held = false; }
        }

        /// <summary>
        /// As set; until set, on for CheckBox and CheckButton, and on for any button whose `toggled` signal has a
        /// handler (the scenes that set toggle_mode on those buttons are not part of this build).
        /// </summary>
        public bool ToggleMode
        {
            get => _toggleMode ?? HasSignalHandlers(SignalName.Toggled);
            set => _toggleMode = value;
        }

        /// <summary>
        /// Toggle buttons: the toggled state; setting a new value emits `toggled` (never `pressed`).
        /// Other buttons: true while held down; setting it does nothing, as in Godot.
        /// </summary>
        public bool ButtonPressed
        {
            get => ToggleMode ? _toggledOn : _held;
            set
            {
                if (!ToggleMode || _toggledOn == value) return;
                _toggledOn = value;
                Emit(SignalName.Toggled, value);
            }
        }

        public ActionModeEnum ActionMode { get; set; } = ActionModeEnum.Release;

        public MouseButtonMask ButtonMask { get; set; } = MouseButtonMask.Left;

        /// <summary>True while the mouse is over the button: it is visible in the tree and its global rect holds the mouse.</summary>
        public bool IsHovered() => IsVisibleInTree() && GetGlobalRect().HasPoint(GetGlobalMousePosition());

        public override void _GuiInput(InputEvent @event)
        {
            if (@event is not InputEventMouseButton mb || Disabled) return;
            int index = (int)mb.ButtonIndex;
            if (index <= 0 || ((long)ButtonMask & (1L << (index - 1))) == 0) return;
            AcceptEvent();
            if (mb.Pressed)
            {
                if (_held) return;
                _held = true;
                Emit(SignalName.ButtonDown);
                if (ActionMode == ActionModeEnum.Press) Activate();
            }
            else if (_held)
            {
                _held = false;
                if (ActionMode == ActionModeEnum.Release) Activate();
                Emit(SignalName.ButtonUp);
            }
        }

        private void Activate()
        {
            if (ToggleMode)
            {
                _toggledOn = !_toggledOn;
                Emit(SignalName.Toggled, _toggledOn);
            }
            Emit(SignalName.Pressed);
        }
    }

    public partial class Button : BaseButton
    {
        public new class MethodName : BaseButton.MethodName { }
        public new class PropertyName : BaseButton.PropertyName { }
        public new partial class SignalName : BaseButton.SignalName { }

        public string Text { get; set; } = "";

        public Texture2D Icon { get; set; }

        public bool Flat { get; set; }

        public HorizontalAlignment Alignment { get; set; } = HorizontalAlignment.Center;
    }

    /// <summary>Toggle mode is on by default.</summary>
    public partial class CheckBox : Button
    {
        public new class MethodName : Button.MethodName { }
        public new class PropertyName : Button.PropertyName { }
        public new partial class SignalName : Button.SignalName { }

        public CheckBox() { ToggleMode = true; }
    }

    /// <summary>Toggle mode is on by default.</summary>
    public partial class CheckButton : Button
    {
        public new class MethodName : Button.MethodName { }
        public new class PropertyName : Button.PropertyName { }
        public new partial class SignalName : Button.SignalName { }

        public CheckButton() { ToggleMode = true; }
    }

    /// <summary>Setting Color by code emits nothing; the picker (the user) emits `color_changed`.</summary>
    public partial class ColorPickerButton : Button
    {
        public new class MethodName : Button.MethodName { }
        public new class PropertyName : Button.PropertyName { }
        public new partial class SignalName : Button.SignalName
        {
            public static readonly StringName ColorChanged = "color_changed";
        }

        public delegate void ColorChangedEventHandler(Color color);

        public event ColorChangedEventHandler ColorChanged
        {
            add => AddSignalHandler(SignalName.ColorChanged, value);
            remove => RemoveSignalHandler(SignalName.ColorChanged, value);
        }

        public Color Color { get; set; } = new Color(0f, 0f, 0f, 1f);
    }

    /// <summary>
    /// A list of items (text and id); the button's Text shows the selected item's text. Selecting by code
    /// (Selected, Select) emits nothing; the user's choice emits `item_selected`. The first item added is
    /// selected, as in Godot. Items that the missing scenes would hold are made on first use: SetItemText,
    /// Select or Selected with an index past the end add items up to it (id = index, empty text; the first
    /// one made is selected, as the scene's first item would be).
    /// </summary>
    public partial class OptionButton : Button
    {
        public new class MethodName : Button.MethodName { }
        public new class PropertyName : Button.PropertyName { }
        public new partial class SignalName : Button.SignalName
        {
            public static readonly StringName ItemSelected = "item_selected";
        }

        public delegate void ItemSelectedEventHandler(long index);

        public event ItemSelectedEventHandler ItemSelected
        {
            add => AddSignalHandler(SignalName.ItemSelected, value);
            remove => RemoveSignalHandler(SignalName.ItemSelected, value);
        }

        private sealed class Item
        {
            public string Text = "";
            public int Id;
        }

        private readonly List<Item> _items = new();
        private int _selected = -1;

        /// <summary>Index of the selected item, or -1.</summary>
        public int Selected
        {
            get => _selected;
            set => Select(value);
        }

        /// <summary>Adds an item; id -1 means its index.</summary>
        public void AddItem(string label, int id = -1)
        {
            _items.Add(new Item { Text = label ?? "", Id = id < 0 ? _items.Count : id });
            if (_items.Count == 1) Select(0);
        }

        public void SetItemText(int idx, string text)
        {
            if (idx < 0) return;
            EnsureItems(idx + 1);
            _items[idx].Text = text ?? "";
            if (idx == _selected) Text = _items[idx].Text;
        }

        public string GetItemText(int idx) => idx >= 0 && idx < _items.Count ? _items[idx].Text : "";

        public int GetItemCount() => _items.Count;

        public void Clear()
        {
            _items.Clear();
            _selected = -1;
            Text = "";
        }

        /// <summary>Selects the item at idx (-1 selects nothing), without emitting `item_selected`.</summary>
        public void Select(int idx)
        {
            if (idx < 0)
            {
                _selected = -1;
                Text = "";
                return;
            }
            EnsureItems(idx + 1);
            _selected = idx;
            Text = _items[idx].Text;
        }

        /// <summary>Id of the selected item, or -1.</summary>
        public int GetSelectedId() => _selected >= 0 && _selected < _items.Count ? _items[_selected].Id : -1;

        private void EnsureItems(int count)
        {
            bool wasEmpty = _items.Count == 0;
            while (_items.Count < count) _items.Add(new Item { Id = _items.Count });
            if (wasEmpty && _items.Count > 0 && _selected < 0)
            {
                _selected = 0;
                Text = _items[0].Text;
            }
        }
    }

    public partial class TextureButton : BaseButton
    {
        public new class MethodName : BaseButton.MethodName { }
        public new class PropertyName : BaseButton.PropertyName { }
        public new partial class SignalName : BaseButton.SignalName { }

        public Texture2D TextureNormal { get; set; }

        public Texture2D TexturePressed { get; set; }

        public Texture2D TextureHover { get; set; }

        public Texture2D TextureDisabled { get; set; }
    }
}
