/*
 * Shows the state panel for the toolbar's current tool type and hides all the others. Init looks
 * up each child panel by node name, initialises it and stores it in ToolHUDs. Process calls
 * Refresh on every frame. Refresh hides every panel, then opens and shows the first panel whose
 * AppliesToToolTypeName accepts ToolbarHUD.CurrentToolType.Name. Init must run before any other
 * member, because ToolHUDs is null until then.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class ToolStateHUD : Control
{
    List<IToolStateHUD> ToolHUDs;

    /// <summary>
    /// Find returns the first match in list order, so if two panels accept the same name, the
    /// earlier one in Init wins. It returns null when none accept the name.
    /// </summary>
    IToolStateHUD CurrentToolHUD => ToolHUDs.Find(hud => hud.AppliesToToolTypeName(ToolbarHUD.CurrentToolType.Name));

    public ToolStateHUD Init()
    {
        // The order of this list decides which panel CurrentToolHUD picks when more than one
        // applies.
        ToolHUDs = [
            GetNode<HandStateHUD>("HandStateHUD").Init (),
            GetNode<BlueprintStateHUD>("BlueprintStateHUD").Init (),
            GetNode<BlenderGunStateHUD>("BlenderGunStateHUD").Init (),
            GetNode<DrillStateHUD>("DrillStateHUD").Init (),
            GetNode<HammerStateHUD>("HammerStateHUD").Init (),
            GetNode<CrowbarStateHUD>("CrowbarStateHUD").Init (),
            GetNode<LaserStateHUD>("LaserStateHUD").Init (),
            GetNode<WrenchStateHUD>("WrenchStateHUD").Init (),
            GetNode<ElectrolyzerStateHUD>("ElectrolyzerStateHUD").Init(),
            GetNode<RocketLauncherStateHUD>("RocketLauncherStateHUD").Init(),
            GetNode<NukeLauncherStateHUD>("NukeLauncherStateHUD").Init(),
            GetNode<DefaultToolStateHUD>("DefaultToolStateHUD").Init(),
            GetNode<TeleportationBeltStateHUD>("TeleportationBeltStateHUD").Init(),
            GetNode<TeleporterStateHUD>("TeleporterStateHUD").Init(),
            GetNode<ParticleAcceleratorStateHUD>("ParticleAcceleratorStateHUD").Init()
            ];

        return this;
    }

    public void OnLocalizationChanged()
    {
        foreach (var hud in ToolHUDs)
        {
            hud.OnLocalizationChanged();
        }
    }

    public void Refresh()
    {
        foreach (var hud in ToolHUDs)
        {
            hud.Hide();
        }

        var currentTool = CurrentToolHUD;
        // Process calls Refresh on every frame, so OnOpen runs each frame while a tool is
        // selected, not only when the tool changes. When no panel applies, nothing is shown.
        currentTool?.OnOpen();
        currentTool?.Show();
    }

    public void Process(float delta)
    {
        Refresh();
    }
}
