using Godot;

namespace Atomcraft;

public partial class DiscoveryAnnouncement : Control {
	private TextureRect Frame;
	private Label Label;
	private TextureRect Pixel;
	private Vector2 TargetRectGlobalPosition;
	private Vector2 StartRectGlobalPosition;
	private const float SLIDE_DURATION = 1;
	private float RemainingSlideDuration;
	private const float WAIT_DURATION = 4;
	private float RemainingWaitDuration;
	
	public DiscoveryAnnouncement Init() {
		Frame = GetNode<TextureRect>("Frame");
		Label = GetNode<Label>("Label");
		Pixel = GetNode<TextureRect>("Pixel");
		
		TargetRectGlobalPosition = GlobalPosition;
		// Starts one full height below the resting spot, so the panel slides up into place.
		StartRectGlobalPosition = TargetRectGlobalPosition + new Vector2(0, Size.Y);
		Hide();
		
		return this;
	}
	public void Show(short materialTypeId) {
		RemainingSlideDuration = SLIDE_DURATION;
		RemainingWaitDuration = WAIT_DURATION;
		GlobalPosition = StartRectGlobalPosition;
		
		// Out-of-range ids still show the panel text but return before Visible is set, so nothing
		// appears unless already visible.
		if (materialTypeId < 0 || materialTypeId >= Materials.Count) {
			Label.Text = "DISCOVERED:\nINVALID MATERIAL";
			return;
		}
		BaseMaterial baseMaterial = Materials.TryGetBaseMaterial(materialTypeId);
		Label.Text = "DISCOVERED:\n" + baseMaterial.Name;
		Pixel.Modulate = baseMaterial.Color;
		
		Visible = true;
	}
	public void Process(float delta, int tick) {
		if (!Visible)
			return;
		
		if (RemainingSlideDuration > 0) {
			RemainingSlideDuration -= delta;
			// Lerp factor grows from 0 to 1 as the slide time runs out; e.g. 0.25s left gives
			// 0.75.
			GlobalPosition = GlobalPosition.Lerp(TargetRectGlobalPosition, (1 - (RemainingSlideDuration / SLIDE_DURATION)));
		}
		// The wait countdown only begins once the slide has finished, giving about 5s on screen in
		// total.
		if (RemainingSlideDuration <= 0 && RemainingWaitDuration > 0) {
			RemainingWaitDuration -= delta;
		}
		if (RemainingWaitDuration <= 0) {
			Visible = false;
		}
		
		// Toggles colors on every frame whose tick falls in an even 20-tick block, e.g. ticks 0–19
		// and 40–59, then holds for the next 20.
		if ((int)(tick / 20f) % 2 == 0) { // flashing text
			Label.Modulate = Label.Modulate == Godot.Colors.White ? Godot.Colors.Yellow : Godot.Colors.White;
			Frame.Modulate = Frame.Modulate == Godot.Colors.White ? Godot.Colors.Yellow : Godot.Colors.White;
		}
	}
}
