/*
 * Builds and runs the upgrade-tree tab. Init finds one Panel in the scene, then ties each upgrade
 * name and level to an UpgradeTreeNode under that panel and keeps them in a dictionary keyed by
 * UpgradeState. OnOpen, Refresh, OnLocalizationChanged and Process all loop over that dictionary,
 * so Init must run before any of them, or the dictionary and Panel are still null. Process runs
 * each frame. It passes the delta to every node, and for a hovered node it places the shared
 * upgrade tooltip and hands left clicks to that node.
 */
using Godot;
using Godot.Bridge;
using System.Collections.Generic;

namespace Atomcraft;

[ScriptPath("res://Scripts/UpgradeTreeWindow.cs")]
public partial class UpgradeTreeWindow : Control, IHubTabWindow
{
    /// <summary>
    /// Holds one entry per bound node. Dictionary.Add throws if a key equal to a stored one is
    /// added again, and what counts as equal is decided by UpgradeState's own equality.
    /// </summary>
    Dictionary<UpgradeState, UpgradeTreeNode> NodesByUpgradeState;
    /// <summary>
    /// AddUpgradeNode resolves every path relative to this panel, so it must be set before the
    /// first AddUpgradeNode call.
    /// </summary>
    Panel Panel; // Assigned in Init()

    /// <summary>
    /// Looks up the node at nodePath under Panel, lets the node set itself up from upgradeState,
    /// and stores the UpgradeTreeNode that Init returns. If the path finds nothing, the Init call
    /// fails before the dictionary changes.
    /// </summary>
    public void AddUpgradeNode(UpgradeState upgradeState, string nodePath)
    {
        UpgradeTreeNode upgradeRoot = Panel.GetNode<UpgradeTreeNode>(nodePath).Init(upgradeState);
        // The entry is added only after lookup and Init succeed, so a failed lookup leaves the
        // dictionary as it was.
        NodesByUpgradeState.Add(upgradeState, upgradeRoot);
    }
    /// <summary>
    /// Returns this so the caller can build and set up the window in one expression.
    /// </summary>
    public UpgradeTreeWindow Init()
    {
        // A fresh dictionary on each call means a second Init starts empty rather than throwing on
        // keys it already added.
        NodesByUpgradeState = new();
        Panel = GetNode<Panel>("ScrollContainerTools/HBoxContainer/Panel");

        // Drill Chain

        AddUpgradeNode(new UpgradeState{ UpgradeName = "Drill", UpgradeLevel = 1 }, "Drill/Drill_3");
        // Drill levels 1 to 8 sit at scene nodes Drill_3 to Drill_10, so the node suffix is the
        // level plus two. For example, level 2 here is Drill_4 and level 8 is Drill_10.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Drill", UpgradeLevel = 2 }, "Drill/Drill_4");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Drill", UpgradeLevel = 3 }, "Drill/Drill_5");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Drill", UpgradeLevel = 4 }, "Drill/Drill_6");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Drill", UpgradeLevel = 5 }, "Drill/Drill_7");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Drill", UpgradeLevel = 6 }, "Drill/Drill_8");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Drill", UpgradeLevel = 7 }, "Drill/Drill_9");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Drill", UpgradeLevel = 8 }, "Drill/Drill_10");
        // DrillSpeed nodes number from 1, so for this chain the suffix equals the level.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "DrillSpeed", UpgradeLevel = 1 }, "Drill/DrillSpeed_1");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "DrillSpeed", UpgradeLevel = 2 }, "Drill/DrillSpeed_2");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "DrillSpeed", UpgradeLevel = 3 }, "Drill/DrillSpeed_3");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Chisel", UpgradeLevel = 1 }, "Drill/Chisel");

        // Misc Branch

        AddUpgradeNode(new UpgradeState{ UpgradeName = "Firestarter", UpgradeLevel = 1 }, "Misc/Firestarter");
        // Every Misc entry is a single level-1 upgrade with its own scene node.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Compass", UpgradeLevel = 1 }, "Misc/Compass");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "FarmersGlove", UpgradeLevel = 1 }, "Misc/FarmersGlove");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Cooking", UpgradeLevel = 1 }, "Misc/Cooking");
        // Node names need not match upgrade names. ToolBelt is bound to the Toolbelt node here, so
        // each path must follow the scene's own spelling.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "ToolBelt", UpgradeLevel = 1 }, "Misc/Toolbelt");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "MaterialBelt", UpgradeLevel = 1 }, "Misc/MaterialBelt");

        // Hammer Branch

        AddUpgradeNode(new UpgradeState{ UpgradeName = "Hammer", UpgradeLevel = 1 }, "Hammer/Hammer");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "MeasuringTape", UpgradeLevel = 1 }, "Hammer/MeasuringTape");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Crowbar", UpgradeLevel = 1 }, "Hammer/Crowbar");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Blueprint", UpgradeLevel = 1 }, "Hammer/BlueprintTool");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "PixelCraftingTab", UpgradeLevel = 1 }, "Hammer/PixelCraftingTab");
        // The material category entries sit one level deeper, under PixelCategories, and the
        // Computers category is bound to the node named Computing.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "MaterialCategoryTemperature", UpgradeLevel = 1 }, "Hammer/PixelCategories/Temperature");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "MaterialCategoryFilters", UpgradeLevel = 1 }, "Hammer/PixelCategories/Filters");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "MaterialCategoryElectronics", UpgradeLevel = 1 }, "Hammer/PixelCategories/Electronics");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "MaterialCategoryLasers", UpgradeLevel = 1 }, "Hammer/PixelCategories/Lasers");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "MaterialCategoryComputers", UpgradeLevel = 1 }, "Hammer/PixelCategories/Computing");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "MaterialCategoryExperimental", UpgradeLevel = 1 }, "Hammer/PixelCategories/Experimental");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Wrench", UpgradeLevel = 1 }, "Hammer/PixelCategories/Wrench");

        // Material Guide Branch

        AddUpgradeNode(new UpgradeState{ UpgradeName = "MaterialGuide", UpgradeLevel = 1 }, "MaterialGuideTab/MaterialGuideTab");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "BlenderGun", UpgradeLevel = 1 }, "MaterialGuideTab/Blender");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "ReactionPin", UpgradeLevel = 1 }, "MaterialGuideTab/ReactionPin");

        // Backpack Branch

        AddUpgradeNode(new UpgradeState{ UpgradeName = "Backpack", UpgradeLevel = 1 }, "Backpack/Backpack_2");
        // Backpack nodes are numbered level plus one. Level 1 is Backpack_2 and level 4 is
        // Backpack_5.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Backpack", UpgradeLevel = 2 }, "Backpack/Backpack_3");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Backpack", UpgradeLevel = 3 }, "Backpack/Backpack_4");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Backpack", UpgradeLevel = 4 }, "Backpack/Backpack_5");
        // JetpackSpeed follows the same plus-one numbering as Backpack, but its nodes sit under
        // their own JetpackSpeed parent rather than under Backpack.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "JetpackSpeed", UpgradeLevel = 1 }, "JetpackSpeed/JetpackSpeed_2");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "JetpackSpeed", UpgradeLevel = 2 }, "JetpackSpeed/JetpackSpeed_3");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "JetpackSpeed", UpgradeLevel = 3 }, "JetpackSpeed/JetpackSpeed_4");
        // HealthRegen nodes number from 1, so the suffix equals the level.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "HealthRegen", UpgradeLevel = 1 }, "HealthRegen/HealthRegen_1");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "HealthRegen", UpgradeLevel = 2 }, "HealthRegen/HealthRegen_2");

        // Electricity Branch

        AddUpgradeNode(new UpgradeState{ UpgradeName = "ElectricCapacity", UpgradeLevel = 1 }, "Electricity/Electricity_1");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "ElectricCapacity", UpgradeLevel = 2 }, "Electricity/Electricity_2");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "ElectricCapacity", UpgradeLevel = 3 }, "Electricity/Electricity_3");
        // LaserRecharge levels are bound to the ElectricRecharge_1 to _3 nodes, and the suffix
        // equals the level.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserRecharge", UpgradeLevel = 1 }, "Electricity/ElectricRecharge_1");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserRecharge", UpgradeLevel = 2 }, "Electricity/ElectricRecharge_2");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserRecharge", UpgradeLevel = 3 }, "Electricity/ElectricRecharge_3");
        // The upgrade name keeps its space, so the key string is "Artifact Detector", unlike the
        // node name Scanner.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Artifact Detector", UpgradeLevel = 1 }, "Electricity/Scanner");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Flashlight", UpgradeLevel = 1 }, "Electricity/Flashlight");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Flashlight", UpgradeLevel = 2 }, "Electricity/Flashlight2");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Electrolyzer", UpgradeLevel = 1 }, "Electricity/Electrolyzer");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserWidth", UpgradeLevel = 1 }, "Electricity/LaserWidth");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserStrength", UpgradeLevel = 1 }, "Electricity/Laser_1");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserStrength", UpgradeLevel = 2 }, "Electricity/Laser_2");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserStrength", UpgradeLevel = 3 }, "Electricity/Laser_3");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserStrength", UpgradeLevel = 4 }, "Electricity/Laser_4");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserStrength", UpgradeLevel = 5 }, "Electricity/Laser_5");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserStrength", UpgradeLevel = 6 }, "Electricity/Laser_6");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "LaserStrength", UpgradeLevel = 7 }, "Electricity/Laser_7");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "FreezeRay", UpgradeLevel = 1 }, "Electricity/FreezeRay");

        // Rocket Branch

        AddUpgradeNode(new UpgradeState{ UpgradeName = "RocketLauncher", UpgradeLevel = 1 }, "RocketLauncher/RocketLauncher");
        // Rocket and, further down, Nuke are the only entries that set UsePlayerUpgradeLevel.
        // Every other entry leaves it unset.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Rocket", UpgradeLevel = 1, UsePlayerUpgradeLevel = true }, "RocketLauncher/Rocket");

        // Heat Branch

        AddUpgradeNode(new UpgradeState{ UpgradeName = "Helmet", UpgradeLevel = 1 }, "Helmet/Helmet");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "HeatResist", UpgradeLevel = 1 }, "Helmet/HeatResist");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Thermometer", UpgradeLevel = 1 }, "Helmet/Thermometer");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "HeatVision", UpgradeLevel = 1 }, "Helmet/HeatVision");

        // Nuke Branch

        AddUpgradeNode(new UpgradeState{ UpgradeName = "GeigerCounter", UpgradeLevel = 1 }, "Radioactivity/GeigerCounter");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "RadiationResist", UpgradeLevel = 1 }, "Radioactivity/Radsuit");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Particle Accelerator", UpgradeLevel = 1 }, "Radioactivity/ParticleAccelerator");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Gravity Glove", UpgradeLevel = 1 }, "Radioactivity/GravityGlove");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Morph Hammer", UpgradeLevel = 1 }, "Radioactivity/MorphHammer");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Mega Crowbar", UpgradeLevel = 1 }, "Radioactivity/MegaCrowbar");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Teledrill", UpgradeLevel = 1 }, "Radioactivity/Teledrill");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "TeleportationBelt", UpgradeLevel = 1 }, "Radioactivity/TeleportBelt");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Teleporter", UpgradeLevel = 1 }, "Radioactivity/Teleporter");
        // The launcher and its ammo share a NukeLauncher parent one level below Radioactivity.
        AddUpgradeNode(new UpgradeState{ UpgradeName = "NukeLauncher", UpgradeLevel = 1 }, "Radioactivity/NukeLauncher/NukeLauncher");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "Nuke", UpgradeLevel = 1, UsePlayerUpgradeLevel = true }, "Radioactivity/NukeLauncher/Nuke");
        AddUpgradeNode(new UpgradeState{ UpgradeName = "WalkThroughWallsBoots", UpgradeLevel = 1 }, "Radioactivity/WalkThroughWallsBoots");

        // All bindings are registered by this point, so the other methods can loop over the full
        // tree.
        return this;
    }
    
    /// <summary>
    /// Called when the tab is opened. It may advance the tutorial, then it always refreshes every
    /// node.
    /// </summary>
    public void OnOpen()
    {
        // The null check on LocalProfile comes first, so it short-circuits before TutorialStep is
        // read. The completion attempt is made only at tutorial step 3, and only while the subgoal
        // at index 2 is still open, so reopening the tab does not retry it.
        if (Game.LocalProfile != null && Game.LocalProfile.TutorialStep == 3 && !TutorialGoal.Subgoals[2].IsComplete)
        {
            TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.OpenUpgradesTab);
        }
        // Refresh runs whether or not the tutorial branch was taken.
        Refresh();
    }
    /// <summary>
    /// Forwards the language change to every bound node. Unlike Refresh, it does not need save
    /// data.
    /// </summary>
    public void OnLocalizationChanged()
    {
        foreach (KeyValuePair<UpgradeState, UpgradeTreeNode> pair in NodesByUpgradeState)
        {
            pair.Value.OnLocalizationChanged();
        }
    }
    public void Refresh()
    {
        // With no save data loaded, the nodes keep whatever they last showed.
        if (Game.LocalPlayerSaveData == null)
            return;

        foreach (KeyValuePair<UpgradeState, UpgradeTreeNode> pair in NodesByUpgradeState)
        {
            UpgradeState upgradeState = pair.Key;
            UpgradeTreeNode node = pair.Value;
            // Each node's state is refreshed first and its text is rebuilt after, so the text
            // follows the state that was just loaded.
            node.RefreshState();
            node.OnLocalizationChanged();
        }
    }

    public void Process(float delta)
    {
        // Process is stricter than Refresh: both the save data and its UpgradeLevels must exist,
        // or the whole frame is skipped.
        if (Game.LocalPlayerSaveData?.UpgradeLevels == null)
        {
            return;
        }

        foreach (KeyValuePair<UpgradeState, UpgradeTreeNode> pair in NodesByUpgradeState)
        {
            UpgradeState upgradeState = pair.Key;
            UpgradeTreeNode node = pair.Value;
            // Every node gets its per-frame update, whether or not it is hovered.
            node.Process(delta);

            // Hovering
            if (node.IsHovered)
            {
                // Vector2 is a struct, so this is a local copy, and changing its X below leaves
                // HubWindow.TOOLTIP_OFFSET unchanged.
                Vector2 TooltipOffset = HubWindow.TOOLTIP_OFFSET;
                // Flips the tooltip to the left of the cursor when it would run past the
                // viewport's right edge. Take a cursor X of 1800, a tooltip width of 300, an
                // offset of 20 and a viewport 1920 wide: 1800 + 300 + 20 = 2120 is greater than
                // 1920, so the offset becomes -320. The tooltip then spans 1480 to 1780.
                if (GetGlobalMousePosition().X + Gameplay.UpgradeTooltip.Width.X + TooltipOffset.X > GetViewportRect().Size.X)
                {
                    TooltipOffset.X = -Gameplay.UpgradeTooltip.Width.X - HubWindow.TOOLTIP_OFFSET.X;
                }

                // Show is called only while the tooltip is hidden, so its position is fixed on the
                // first hovered frame and does not follow the mouse after that.
                if (!Gameplay.UpgradeTooltip.Visible)
                {
                    // The left-click check after this block runs on every hovered frame, whether
                    // or not the tooltip was just shown. IsActionJustPressed is true only on the
                    // frame LMB goes down, so one press calls OnLeftClicked once per hovered node.
                    Gameplay.UpgradeTooltip.Show(node, GetGlobalMousePosition() + TooltipOffset, delta);
                }

                // Left-Clicked
                if (Input.IsActionJustPressed("LMB", false))
                    node.OnLeftClicked();
            }
        }
    }
}
