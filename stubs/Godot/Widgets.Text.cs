// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): text widgets: Label, RichTextLabel, and the editable
// LineEdit and TextEdit, which take typing as the engine delivers it (InputEventKey presses reaching _GuiInput:
// printable characters insert at the caret, Backspace/Delete remove, arrows/Home/End move the caret, Enter submits a
// LineEdit). They keep their text and raise their signals; nothing is drawn.
// Written from the game's calls; no engine code runs here.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Godot
{
    /// <summary>Lets the mouse through (MouseFilter Ignore by default, as in Godot).</summary>
    public partial class Label : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName { }

        public Label() { MouseFilter = MouseFilterEnum.Ignore; }

        private string _text = "";

        public string Text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public void SetText(string text) => Text = text;

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Left;

        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Top;
    }

    /// <summary>Keeps its text; with BBCode on, GetParsedText strips the [tags].</summary>
    public partial class RichTextLabel : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName { }

        /// <summary>
        /// Any bracketed word is stripped, including tags Godot does not know. Godot shows
        /// unrecognised tags as plain text, so GetParsedText can come out shorter here.
        /// </summary>
        private static readonly Regex BbcodeTag = new(@"\[/?[a-zA-Z_]+[^\]]*\]", RegexOptions.Compiled);

        private string _text = "";

        public string Text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public bool BbcodeEnabled { get; set; }

        public void AppendText(string bbcode) => _text += bbcode ?? "";

        /// <summary>
        /// Empties Text as well, unlike Godot 4, where clear() only clears the tag stack and leaves
        /// the text property as it was.
        /// </summary>
        public void Clear() => _text = "";

        /// <summary>The text without BBCode tags (when BbcodeEnabled).</summary>
        public string GetParsedText() => BbcodeEnabled ? BbcodeTag.Replace(_text, "") : _text;
    }

    /// <summary>
    /// One line of editable text with a caret. Setting Text by code emits nothing (as in Godot 4); typing
    /// emits `text_changed`, Enter emits `text_submitted`, characters past MaxLength are dropped and emitted
    /// as `text_change_rejected`.
    /// </summary>
    public partial class LineEdit : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName
        {
            public static readonly StringName TextChanged = "text_changed";
            public static readonly StringName TextChangeRejected = "text_change_rejected";
            public static readonly StringName TextSubmitted = "text_submitted";
        }

        public delegate void TextChangedEventHandler(string newText);

        public delegate void TextChangeRejectedEventHandler(string rejectedSubstring);

        public delegate void TextSubmittedEventHandler(string newText);

        public event TextChangedEventHandler TextChanged
        {
            add => AddSignalHandler(SignalName.TextChanged, value);
            remove => RemoveSignalHandler(SignalName.TextChanged, value);
        }

        public event TextChangeRejectedEventHandler TextChangeRejected
        {
            add => AddSignalHandler(SignalName.TextChangeRejected, value);
            remove => RemoveSignalHandler(SignalName.TextChangeRejected, value);
        }

        public event TextSubmittedEventHandler TextSubmitted
        {
            add => AddSignalHandler(SignalName.TextSubmitted, value);
            remove => RemoveSignalHandler(SignalName.TextSubmitted, value);
        }

        private string _text = "";
        private int _caret;
        private int _maxLength;

        /// <summary>Set by code: cut to MaxLength, caret kept (clamped), no signal.</summary>
        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                if (_maxLength > 0 && _text.Length > _maxLength) _text = _text.Substring(0, _maxLength);
                _caret = Math.Min(_caret, _text.Length);
            }
        }

        public string PlaceholderText { get; set; } = "";

        /// <summary>0 = no limit. Setting it cuts longer text.</summary>
        public int MaxLength
        {
            get => _maxLength;
            set
            {
                _maxLength = Math.Max(0, value);
                Text = _text;
            }
        }

        /// <summary>When false, typing does not change the text (the caret still moves).</summary>
        public bool Editable { get; set; } = true;

        public int CaretColumn
        {
            get => _caret;
            set => _caret = Math.Clamp(value, 0, _text.Length);
        }

        /// <summary>Erases the text; emits `text_changed` if there was any.</summary>
        public void Clear()
        {
            bool had = _text.Length > 0;
            _text = "";
            _caret = 0;
            if (had) Emit(SignalName.TextChanged, _text);
        }

        public override void _GuiInput(InputEvent @event)
        {
            if (@event is not InputEventKey { Pressed: true } key) return;
            switch (key.Keycode)
            {
                case Key.Enter:
                case Key.KpEnter:
                    AcceptEvent();
                    Emit(SignalName.TextSubmitted, _text);
                    return;
                // Modifiers are not read. Ctrl+Backspace removes one character here, where Godot
                // removes a word. There is no selection, clipboard or undo either.
                case Key.Backspace:
                    AcceptEvent();
                    if (Editable && _caret > 0)
                    {
                        _text = _text.Remove(_caret - 1, 1);
                        _caret--;
                        Emit(SignalName.TextChanged, _text);
                    }
                    return;
                case Key.Delete:
                    AcceptEvent();
                    if (Editable && _caret < _text.Length)
                    {
                        _text = _text.Remove(_caret, 1);
                        Emit(SignalName.TextChanged, _text);
                    }
                    return;
                case Key.Left:
                    AcceptEvent();
                    _caret = Math.Max(0, _caret - 1);
                    return;
                case Key.Right:
                    AcceptEvent();
                    _caret = Math.Min(_text.Length, _caret + 1);
                    return;
                case Key.Home:
                    AcceptEvent();
                    _caret = 0;
                    return;
                case Key.End:
                    AcceptEvent();
                    _caret = _text.Length;
                    return;
            }
            if (!TextInput.IsPrintable(key.Unicode)) return;
            AcceptEvent();
            if (!Editable) return;
            string typed = char.ConvertFromUtf32((int)key.Unicode);
            if (_maxLength > 0 && _text.Length + typed.Length > _maxLength)
            {
                Emit(SignalName.TextChangeRejected, typed);
                return;
            }
            _text = _text.Insert(_caret, typed);
            _caret += typed.Length;
            Emit(SignalName.TextChanged, _text);
        }
    }

    /// <summary>
    /// Several lines of editable text with a caret (line, column). Setting Text by code emits `text_changed`
    /// when the text differs; so does typing and InsertTextAtCaret. Enter inserts a line break.
    /// </summary>
    public partial class TextEdit : Control
    {
        public new class MethodName : Control.MethodName { }
        public new class PropertyName : Control.PropertyName { }
        public new partial class SignalName : Control.SignalName
        {
            public static readonly StringName TextChanged = "text_changed";
        }

        public event Action TextChanged
        {
            add => AddSignalHandler(SignalName.TextChanged, value);
            remove => RemoveSignalHandler(SignalName.TextChanged, value);
        }

        private readonly List<string> _lines = new() { "" };
        private int _caretLine;
        private int _caretColumn;

        public string Text
        {
            get => string.Join("\n", _lines);
            set
            {
                string text = value ?? "";
                if (text == Text) return;
                _lines.Clear();
                _lines.AddRange(text.Split('\n'));
                ClampCaret();
                Emit(SignalName.TextChanged);
            }
        }

        public string PlaceholderText { get; set; } = "";

        /// <summary>When false, typing does not change the text (the caret still moves).</summary>
        public bool Editable { get; set; } = true;

        public int GetLineCount() => _lines.Count;

        public string GetLine(int line) => line >= 0 && line < _lines.Count ? _lines[line] : "";

        /// <summary>Inserts text (which may hold line breaks) at the caret and moves the caret past it.</summary>
        public void InsertTextAtCaret(string text, int caretIndex = -1)
        {
            if (string.IsNullOrEmpty(text)) return;
            Insert(text);
            Emit(SignalName.TextChanged);
        }

        public void SetCaretLine(int line, bool adjustViewport = true, bool canBeHidden = true, int wrapIndex = 0, int caretIndex = 0)
        {
            _caretLine = line;
            ClampCaret();
        }

        public void SetCaretColumn(int column, bool adjustViewport = true, int caretIndex = 0)
        {
            _caretColumn = column;
            ClampCaret();
        }

        public override void _GuiInput(InputEvent @event)
        {
            if (@event is not InputEventKey { Pressed: true } key) return;
            switch (key.Keycode)
            {
                case Key.Enter:
                case Key.KpEnter:
                    AcceptEvent();
                    if (Editable) InsertTextAtCaret("\n");
                    return;
                case Key.Backspace:
                    AcceptEvent();
                    if (!Editable) return;
                    if (_caretColumn > 0)
                    {
                        _lines[_caretLine] = _lines[_caretLine].Remove(_caretColumn - 1, 1);
                        _caretColumn--;
                    }
                    else if (_caretLine > 0)
                    {
                        _caretColumn = _lines[_caretLine - 1].Length;
                        _lines[_caretLine - 1] += _lines[_caretLine];
                        _lines.RemoveAt(_caretLine);
                        _caretLine--;
                    }
                    else return;
                    Emit(SignalName.TextChanged);
                    return;
                case Key.Delete:
                    AcceptEvent();
                    if (!Editable) return;
                    if (_caretColumn < _lines[_caretLine].Length)
                        _lines[_caretLine] = _lines[_caretLine].Remove(_caretColumn, 1);
                    else if (_caretLine < _lines.Count - 1)
                    {
                        _lines[_caretLine] += _lines[_caretLine + 1];
                        _lines.RemoveAt(_caretLine + 1);
                    }
                    else return;
                    Emit(SignalName.TextChanged);
                    return;
                case Key.Left:
                    AcceptEvent();
                    if (_caretColumn > 0) _caretColumn--;
                    else if (_caretLine > 0) { _caretLine--; _caretColumn = _lines[_caretLine].Length; }
                    return;
                case Key.Right:
                    AcceptEvent();
                    if (_caretColumn < _lines[_caretLine].Length) _caretColumn++;
                    else if (_caretLine < _lines.Count - 1) { _caretLine++; _caretColumn = 0; }
                    return;
                // The clamped column is kept. After passing a shorter line, the caret stays at
                // that line's length. Godot keeps the caret's horizontal position across shorter
                // lines.
                case Key.Up:
                    AcceptEvent();
                    _caretLine--;
                    ClampCaret();
                    return;
                case Key.Down:
                    AcceptEvent();
                    _caretLine++;
                    ClampCaret();
                    return;
                case Key.Home:
                    AcceptEvent();
                    _caretColumn = 0;
                    return;
                case Key.End:
                    AcceptEvent();
                    _caretColumn = _lines[_caretLine].Length;
                    return;
            }
            if (!TextInput.IsPrintable(key.Unicode)) return;
            AcceptEvent();
            if (Editable) InsertTextAtCaret(char.ConvertFromUtf32((int)key.Unicode));
        }

        private void Insert(string text)
        {
            string line = _lines[_caretLine];
            string before = line.Substring(0, _caretColumn), after = line.Substring(_caretColumn);
            string[] parts = text.Split('\n');
            if (parts.Length == 1)
            {
                _lines[_caretLine] = before + text + after;
                _caretColumn += text.Length;
                return;
            }
            _lines[_caretLine] = before + parts[0];
            for (int i = 1; i < parts.Length; i++) _lines.Insert(_caretLine + i, parts[i]);
            _caretLine += parts.Length - 1;
            _caretColumn = parts[^1].Length;
            _lines[_caretLine] += after;
        }

        private void ClampCaret()
        {
            _caretLine = Math.Clamp(_caretLine, 0, _lines.Count - 1);
            _caretColumn = Math.Clamp(_caretColumn, 0, _lines[_caretLine].Length);
        }
    }

    internal static class TextInput
    {
        /// <summary>A key event's Unicode that types a character: not 0, not a control character, a valid code point.</summary>
        public static bool IsPrintable(long unicode)
            => unicode >= 32 && unicode != 127 && !(unicode >= 0x80 && unicode < 0xA0)
               && unicode <= 0x10FFFF && !(unicode >= 0xD800 && unicode <= 0xDFFF);
    }
}
