/*
 * Shows one craftable as a labeled button with an icon tinted in its material's color. Pressing it
 * hands the craftable to the current craftable panel. After Init, callers use SetCraftable, which
 * stores the craftable and refreshes the label and tint.
 */
using Godot;
namespace Atomcraft;

public partial class CraftableButton : Control {
  public Button Button { get; private set; }
  private TextureRect TextureRect;
  private LocalizedLabel Label;
  public Craftable Craftable { get; private set; }
  public void Init() {
    Button = GetNode<Button>("Button");
    TextureRect = GetNode<TextureRect>("TextureRect");
    Label = GetNode<LocalizedLabel>("Button/Label").Init();
    Button.Pressed += OnButtonPressed;
    
    // Starts hidden; nothing in this class shows it again.
    Hide();
  }
  public void OnLocalizationChanged() {
    Label.OnLocalizationChanged();
    if(Craftable != null) {
      var m = Utils.ToMaterial(Craftable.MaterialTypeId);
      string localizedName = m.GetLocalizedNameWithBackup();
      // Falls back to the raw material name when no localized name is returned.
      Label.Text = localizedName ?? m.Name;
    }
  }
  public void SetCraftable(Craftable craftable) {
    Craftable = craftable;
    Refresh();
  }

  public void Refresh() {
    BaseMaterial baseMaterial = Utils.ToMaterial(Craftable.MaterialTypeId);
    // For an unknown material id, it logs an error and hides the button instead of drawing it.
    if(baseMaterial == null) {
      GD.PrintErr($"CraftableButton.Refresh: could not find material for craftable {Craftable.MaterialTypeId}");
      Hide();
      return;
    }
    TextureRect.Modulate = baseMaterial.Color;

    string localizedName = baseMaterial.GetLocalizedNameWithBackup();
    Label.Text = localizedName ?? baseMaterial.Name;

  }

  public void OnButtonPressed() {
    CurrentCraftablePanel.Instance.SetCraftable(Craftable);
  }
}
