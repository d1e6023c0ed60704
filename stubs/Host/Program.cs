// Stand-in for the Godot engine's own program: the start. It builds the scene tree with the game's main
// scene root (a `Game` node, as the missing main scene would), runs frames of 1/60 s of game time, and
// reads commands from standard input, one a line, to act as the player. End of input quits as a window
// close does. The game's command-line arguments are this program's own (OS.GetCmdlineArgs).
using System.Globalization;
using System.Text;
using Godot;

namespace Host;

public static class Program
{
    public const double FrameTime = 1.0 / 60.0;

    public static int Main(string[] args) => Run(Console.In, Console.Out);

    /// <summary>
    /// Runs the game until a quit command, the end of the input, or the game quitting by itself.
    /// Returns the game's exit code.
    /// </summary>
    public static int Run(TextReader input, TextWriter output)
    {
        var tree = StartGame();
        var host = new Driver(tree, output);
        string line;
        while (!host.Quitting && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith('#')) continue;
            output.WriteLine("> " + line);
            try { host.Execute(line); }
            catch (Exception e) { output.WriteLine("host: " + e.Message); }
        }
        if (!host.Quitting) tree.CloseRequest();
        tree.Shutdown();
        output.Flush();
        return tree.ExitCode;
    }

    /// <summary>
    /// Makes the scene tree and adds the main scene's root to it (its _Ready runs then). The root
    /// processes while the tree is paused: the game reads its input (e.g. the key that closes the
    /// pause menu) and runs its server from its own _Process.
    /// </summary>
    public static SceneTree StartGame()
    {
        var tree = new SceneTree();
        tree.Root.AddChild(new Atomcraft.Game { Name = "Game", ProcessMode = Node.ProcessModeEnum.Always });
        return tree;
    }
}

/// <summary>Carries out the player's commands on the running tree, printing what they show.</summary>
public sealed class Driver(SceneTree tree, TextWriter output)
{
    public bool Quitting { get; private set; }

    public void Execute(string line)
    {
        var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait": Frames(arg == "" ? 1 : int.Parse(arg)); break;
            case "press": Press(Find(arg)); Frames(1); break;
            case "press-hidden": Press(Find(arg), hidden: true); Frames(1); break;
            case "tap": Hold(arg, true); Frames(1); Hold(arg, false); Frames(1); break;
            case "hold": Hold(arg, true); break;
            case "release": Hold(arg, false); break;
            case "hover": Hover(arg == "" ? null : Find(arg)); Frames(1); break;
            case "mouse":
                Hover(null);
                var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var to = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                // A mouse move reaches the game as the device's motion event (hover, mouse_entered/exited).
                Input.ParseInputEvent(new InputEventMouseMotion { Position = to, GlobalPosition = to });
                break;
            case "type":
                var (target, text) = FindBeforeText(arg);
                Type(target, text);
                Frames(1);
                break;
            case "select":
                var pathValue = arg.Split(' ', 2);
                Select(Find(pathValue[0]), pathValue.Length > 1 ? pathValue[1].Trim() : "");
                Frames(1);
                break;
            case "screen": Screen(arg == "" ? tree.Root : Find(arg)); break;
            case "quit": tree.CloseRequest(); Quitting = true; break;
            default: output.WriteLine("host: unknown command (wait N, press PATH, press-hidden PATH, tap|hold|release ACTION, mouse X Y, hover [PATH], type PATH TEXT, select PATH VALUE, screen [PATH], quit)"); break;
        }
    }

    private void Frames(int count)
    {
        for (int i = 0; i < count && !Quitting; i++)
            if (!tree.ProcessFrame(Program.FrameTime)) Quitting = true;
    }

    /// <summary>
    /// Presses or releases an input action, or one of the modifier keys Shift, Ctrl and Alt, which the game
    /// also reads as keys; a key, as from the keyboard, also presses the actions bound to it.
    /// </summary>
    private static void Hold(string name, bool pressed)
    {
        if (name is "Shift" or "Ctrl" or "Alt")
        {
            var key = Enum.Parse<Key>(name);
            Input.ParseInputEvent(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = pressed });
        }
        else if (pressed) Input.ActionPress(name);
        else Input.ActionRelease(name);
    }

    /// <summary>Finds an existing node by path (absolute, or relative to /root/Game), creating none.</summary>
    private Node Find(string path)
    {
        Node node = tree.Root;
        if (!path.StartsWith("/root")) path = "/root/Game/" + path;
        foreach (var name in path.Split('/', StringSplitOptions.RemoveEmptyEntries).Skip(1))
        {
            node = node.GetChildren().FirstOrDefault(c => c.Name == name)
                ?? throw new ArgumentException($"no node at {path} (stops at {node.GetPath()})");
        }
        return node;
    }

    /// <summary>The node whose path is the shortest leading part of "PATH TEXT" that names one (a name may hold spaces), and the text after it.</summary>
    private (Node, string) FindBeforeText(string arg)
    {
        for (int space = arg.IndexOf(' '); space > 0; space = arg.IndexOf(' ', space + 1))
        {
            try { return (Find(arg[..space]), arg[(space + 1)..]); }
            catch (ArgumentException) { }
        }
        return (Find(arg), "");
    }

    private Control _hovered;

    /// <summary>
    /// Moves the mouse onto the control: mouse_exited on the control it leaves, then mouse_entered on this
    /// one (the pointer is put at its centre). Without a control the pointer leaves the one it was over.
    /// </summary>
    private void Hover(Node node)
    {
        if (node != null && node is not Control) throw new ArgumentException($"{node.GetPath()} is not a control");
        var control = (Control)node;
        if (control != null) Input.WarpMouse(control.GetGlobalRect().GetCenter());
        if (control == _hovered) return;
        if (GodotObject.IsInstanceValid(_hovered)) _hovered.EmitSignal(Control.SignalName.MouseExited);
        _hovered = control;
        control?.EmitSignal(Control.SignalName.MouseEntered);
    }

    /// <summary>
    /// A left click on the control: press and release, as the mouse would give them. Only press-hidden
    /// clicks a control that is not visible (no player could: it reaches buttons the code keeps but hides).
    /// </summary>
    private static void Press(Node node, bool hidden = false)
    {
        if (node is not Control control) throw new ArgumentException($"{node.GetPath()} is not a control");
        if (!hidden && !control.IsVisibleInTree()) throw new ArgumentException($"{node.GetPath()} is not visible");
        foreach (bool pressed in new[] { true, false })
        {
            var click = new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = pressed, Position = control.GetGlobalRect().GetCenter() };
            click.GlobalPosition = click.Position;
            control.EmitSignal(Control.SignalName.GuiInput, click);
            control._GuiInput(click);
        }
    }

    /// <summary>
    /// Clears the line edit, types the text into it key by key, then presses Enter. In a file dialog the
    /// text is the file's name (or full path) typed into its name field, and Enter confirms it.
    /// </summary>
    private void Type(Node node, string text)
    {
        if (node is FileDialog dialog)
        {
            if (!dialog.Visible) throw new ArgumentException($"{node.GetPath()} is not visible");
            if (text.Contains("://") || text.StartsWith('/')) dialog.CurrentPath = text;
            else dialog.CurrentFile = text;
            dialog.Hide();
            dialog.EmitSignal(FileDialog.SignalName.FileSelected, dialog.CurrentPath);
            return;
        }
        if (node is not Control control) throw new ArgumentException($"{node.GetPath()} is not a control");
        control.GrabFocus();
        if (control is LineEdit lineEdit) lineEdit.Clear();
        if (control is TextEdit textEdit) textEdit.Text = "";
        foreach (char c in text)
            tree.Root.PushInput(new InputEventKey { Pressed = true, Unicode = c, Keycode = c is >= ' ' and <= '~' ? (Key)char.ToUpperInvariant(c) : Key.None });
        tree.Root.PushInput(new InputEventKey { Pressed = true, Keycode = Key.Enter });
    }

    /// <summary>
    /// Picks a value in the popup of the control, as the player would: an item (by index) of an
    /// option button, or a colour (e.g. #00ff00) of a colour picker button.
    /// </summary>
    private static void Select(Node node, string value)
    {
        switch (node)
        {
            case OptionButton option:
                int index = int.Parse(value, CultureInfo.InvariantCulture);
                option.Select(index);
                option.EmitSignal(OptionButton.SignalName.ItemSelected, (long)index);
                break;
            case ColorPickerButton picker:
                picker.Color = new Color(value);
                picker.EmitSignal(ColorPickerButton.SignalName.ColorChanged, picker.Color);
                break;
            case Godot.Range range:
                // As a drag does: a changed value emits value_changed.
                range.Value = double.Parse(value, CultureInfo.InvariantCulture);
                break;
            default: throw new ArgumentException($"{node.GetPath()} is not an option button, a colour picker button or a range");
        }
    }

    /// <summary>Prints the visible nodes under the node that show a text or a value.</summary>
    private void Screen(Node root)
    {
        var sb = new StringBuilder();
        void Walk(Node node)
        {
            if (node is CanvasItem item && !item.IsVisibleInTree()) return;
            if (node is Window window && !window.Visible) return;
            string shown = node switch
            {
                LineEdit e => $"[{e.Text}]",
                TextEdit e => $"[{e.Text}]",
                RichTextLabel r => r.GetParsedText(),
                Label l => l.Text,
                OptionButton o => $"{o.Text} ({o.Selected})",
                BaseButton b when b.ToggleMode => $"{(b as Button)?.Text} [{(b.ButtonPressed ? "x" : " ")}]",
                Button b => $"{b.Text} (button)",
                BaseButton => "(button)",
                Godot.Range r => r.Value.ToString(CultureInfo.InvariantCulture),
                FileDialog f => $"file dialog [{f.CurrentPath}]",
                _ => null,
            };
            if (!string.IsNullOrEmpty(shown))
                sb.AppendLine($"{((string)node.GetPath()).Substring(((string)root.GetPath()).Length).TrimStart('/')}: {shown.Replace('\n', ' ')}");
            foreach (var child in node.GetChildren()) Walk(child);
        }
        Walk(root);
        output.Write(sb.ToString());
    }
}
