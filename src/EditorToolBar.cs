/*
 * Keeps one shared, static record of the editor's tool buttons and of the tool type last reported
 * as hovered. Init must run first: it looks up each child button node, binds it to its tool type
 * and stores the list. SetActiveToolButton then walks that list to mark the matching button active
 * and clear the rest.
 */
using System.Collections.Generic;
using Godot;
using Atomcraft;

public partial class EditorToolBar : Control
{
    private static List<EditorToolSelectionButton> ToolButtons;
    /// <summary>
    /// True whenever a hovered tool type has been set; passing null to SetHoveredToolType clears it
    /// again.
    /// </summary>
    public static bool IsButtonHovered => HoveredToolType.HasValue;
    public static EditorToolType? HoveredToolType { get; private set; } = null;
    
    public static void SetHoveredToolType(EditorToolType? toolType)
    {
        HoveredToolType = toolType;
    }
    
    public EditorToolBar Init()
    {
        ToolButtons = new()
        {
            GetNode<EditorToolSelectionButton>("ButtonPaintbrush").Init(EditorToolType.Paintbrush),
            GetNode<EditorToolSelectionButton>("ButtonLineTool").Init(EditorToolType.Line),
            GetNode<EditorToolSelectionButton>("ButtonRectTool").Init(EditorToolType.Rectangle),
            GetNode<EditorToolSelectionButton>("ButtonCircleTool").Init(EditorToolType.Circle),
            GetNode<EditorToolSelectionButton>("ButtonFillTool").Init(EditorToolType.Fill),
            GetNode<EditorToolSelectionButton>("ButtonBlueprint").Init(EditorToolType.Blueprint),
            GetNode<EditorToolSelectionButton>("ButtonBluehammer").Init(EditorToolType.Bluehammer),
        };
        return this;
    }
    
    public static void SetActiveToolButton(EditorToolType toolType)
    {
        foreach (EditorToolSelectionButton button in ToolButtons)
        {
            button.SetActive(button.ToolType == toolType);
        }
    }
}
