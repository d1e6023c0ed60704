/*
 * A brush tool button that swaps between its on and off textures and passes presses, tagged with
 * its brush type, to EditorToolControls.
 */
using Godot;

namespace Atomcraft;

public partial class EditorToolBrushButton : Control {
	private TextureRect TextureRect;
	private Button Button;

	private EditorToolBrushType BrushType;
	private Texture2D BrushTextureOn;
	private Texture2D BrushTextureOff;

	public bool IsActive { get; private set; }

	/// <summary>
	/// Only redraws the button. Pressing doesn't call this, so the active state changes only when
	/// other code sets it.
	/// </summary>
	public void SetActive(bool active) {
		IsActive = active;
		TextureRect.Texture = IsActive ? BrushTextureOn : BrushTextureOff;
	}

	public EditorToolBrushButton Init(Texture2D textureOn, Texture2D textureOff, EditorToolBrushType brushType) {
		TextureRect = GetNode<TextureRect>("TextureRect");
		Button = GetNode<Button>("Button");

		BrushTextureOn = textureOn;
		BrushTextureOff = textureOff;
		BrushType = brushType;

		Button.Pressed += OnButtonPressed;
		return this;
	}

	private void OnButtonPressed() {
		EditorToolControls.OnBrushButtonPressed(BrushType);
	}
}
