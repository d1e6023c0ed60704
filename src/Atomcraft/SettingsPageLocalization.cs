/*
 * Settings page that hosts a single flag grid and forwards its lifecycle and per-frame calls to
 * it. Init must run first because it fetches the grid node.
 */
using Godot;

namespace Atomcraft;

public partial class SettingsPageLocalization : SettingsPage {
    public override SettingsPageId ID { get; set; } = SettingsPageId.Localization;

    public FlagGrid FlagGrid { get; private set; }

    public override SettingsPage Init() {
        FlagGrid = GetNode<FlagGrid>("FlagGrid").Init();
        return this;
    }

    public override Control GetTopmostControl() {
        return FlagGrid;
    }

    public override void OnOpen() {
        FlagGrid.OnOpen();
    }

    public override void OnClose() {}

    /// <summary>
    /// Reuses the grid's open routine so that its contents are rebuilt in the new language.
    /// </summary>
    public override void OnLocalizationChanged() {
        FlagGrid.OnOpen();
    }

    public override void Process(float delta) {
        FlagGrid.Process(delta);
    }
}
