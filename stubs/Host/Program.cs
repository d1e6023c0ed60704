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

    /// <summary>Makes the scene tree and adds the main scene's root to it (its _Ready runs then).</summary>
    public static SceneTree StartGame()
    {
        var tree = new SceneTree();
        // The main scene's root processes always: its _Process keeps pumping the UI and the network
        // while the game pauses the tree (Server.SetPaused).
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
            case "tap": Input.ActionPress(arg); Frames(1); Input.ActionRelease(arg); Frames(1); break;
            case "hold": Input.ActionPress(arg); break;
            case "release": Input.ActionRelease(arg); break;
            case "mouse":
                var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Input.WarpMouse(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
                break;
            case "type":
                var pathText = arg.Split(' ', 2);
                Type(Find(pathText[0]), pathText.Length > 1 ? pathText[1] : "");
                Frames(1);
                break;
            case "screen": Screen(arg == "" ? tree.Root : Find(arg)); break;
            case "quit": tree.CloseRequest(); Quitting = true; break;
            default: output.WriteLine("host: unknown command (wait N, press PATH, press-hidden PATH, tap|hold|release ACTION, mouse X Y, type PATH TEXT, screen [PATH], quit)"); break;
        }
    }

    private void Frames(int count)
    {
        for (int i = 0; i < count && !Quitting; i++)
            if (!tree.ProcessFrame(Program.FrameTime)) Quitting = true;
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

    /// <summary>Clears the line edit, types the text into it key by key, then presses Enter.</summary>
    private void Type(Node node, string text)
    {
        if (node is not Control control) throw new ArgumentException($"{node.GetPath()} is not a control");
        control.GrabFocus();
        if (control is LineEdit lineEdit) lineEdit.Clear();
        if (control is TextEdit textEdit) textEdit.Text = "";
        foreach (char c in text)
            tree.Root.PushInput(new InputEventKey { Pressed = true, Unicode = c });
        tree.Root.PushInput(new InputEventKey { Pressed = true, Keycode = Key.Enter });
    }

    /// <summary>Prints the visible nodes under the node that show a text or a value.</summary>
    private void Screen(Node root)
    {
        var sb = new StringBuilder();
        void Walk(Node node)
        {
            if (node is CanvasItem item && !item.IsVisibleInTree()) return;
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
