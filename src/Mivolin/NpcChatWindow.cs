/*
 * Steps through an NPC's dialogue tree, keeping the current node's name and starting at "Start"
 * whenever the window opens. Refresh writes the node's text to the NPC portrait and shows one
 * button for each option, using at most four buttons. Pressing an option either closes the window,
 * when the option has no next node, or moves to the next node and refreshes. Init must run first
 * so the buttons named Button1 to Button4 are collected and wired.
 */
namespace Atomcraft;

using System.Collections.Generic;
using System.Linq;
using Godot;

public partial class NpcChatWindow : Control, INpcTabWindow
{
    private string CurrentNodeName;
    private List<Button> OptionButtons = new List<Button>();
    private List<LocalizedLabel> OptionLabels = new List<LocalizedLabel>();

    public NpcChatWindow Init()
    {
        // The for variable i is shared across iterations, so each lambda captures its own copy in
        // buttonIndex; otherwise every button would report the final value. Button1 to Button4 map
        // to indexes 0 to 3.
        for (var i = 1; i <= 4; i += 1)
        {
            var button = GetNode<Button>($"Button{i}");
            var buttonIndex = i - 1;
            button.Pressed += () => OnButtonPressed(buttonIndex);
            OptionButtons.Add(button);

            var label = button.GetNode<LocalizedLabel>("Label");
            OptionLabels.Add(label);
        }

        return this;
    }

    public void OnLocalizationChanged()
    {
        foreach (var label in OptionLabels)
        {
            label.OnLocalizationChanged();
        }
    }

    void OnButtonPressed(int buttonIndex)
    {
        if (NPCWindow.NPCType == null)
        {
            GD.PrintErr("NPCType is null");
            return;
        }

        var dialogueTree = NPCWindow.NPCType.DialogueTree;
        if (dialogueTree == null)
        {
            return;
        }

        // The node is looked up by direct indexing, so the current name must exist in the tree.
        // Only "Start" or a name checked with ContainsKey below is ever stored here.
        var currentNode = dialogueTree.Nodes[CurrentNodeName];
        var options = currentNode.Options;

        if (buttonIndex < 0 || buttonIndex >= options.Count)
        {
            GD.PrintErr($"Invalid button index: {buttonIndex}");
            return;
        }

        var option = options[buttonIndex];
        var nextNode = option.NextNode;
        // An option with no next node ends the conversation.
        if (nextNode == null)
        {
            Gameplay.CloseCurrentWindow();
            return;
        }

        // An unknown target is logged, and the dialogue stays on the current node.
        if (!dialogueTree.Nodes.ContainsKey(nextNode))
        {
            GD.PrintErr("Dialogue tree does not contain node: " + nextNode);
            return;
        }

        CurrentNodeName = nextNode;
        Refresh();
    }

    public void OnOpen()
    {
        CurrentNodeName = "Start";
        Refresh();
    }

    public void Refresh()
    {
        // If Refresh runs before OnOpen, it falls back to the start node.
        if (CurrentNodeName == null)
        {
            CurrentNodeName = "Start";
        }

        var npcType = NPCWindow.NPCType;
        if (npcType == null)
        {
            return;
        }
        if (npcType.DialogueTree == null)
        {
            return;
        }

        var currentNode = npcType.DialogueTree.Nodes[CurrentNodeName];
        NPCWindow.WritePortraitTextFixedDuration(Tr(currentNode.LocId), 1f);

        // Every button is hidden and disabled first, so a node with fewer options hides the
        // extras. For example, going from a node with three options to one with a single option
        // leaves only the first button visible.
        foreach (var button in OptionButtons)
        {
            button.Text = "";
            button.Disabled = true;
            button.Visible = false;
        }

        var options = currentNode.Options;
        // Options beyond the fourth are not shown.
        for (var i = 0; i < options.Count && i < OptionButtons.Count; i += 1)
        {
            OptionLabels[i].Text = Tr(options[i].LocId);
            OptionButtons[i].Disabled = false;
            OptionButtons[i].Visible = true;
        }
    }

    public void Process(float delta)
    {
    }

    /// <summary>
    /// These explicit interface members pass straight through to the Control's own Show and Hide.
    /// </summary>
    void INpcTabWindow.Show()
    {
        Show();
    }

    void INpcTabWindow.Hide()
    {
        Hide();
    }
}
