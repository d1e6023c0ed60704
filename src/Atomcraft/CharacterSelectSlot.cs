/*
 * A character-select slot that switches between selected and unselected frames and portrait
 * animations, and can show the portrait as a black silhouette over its background. Init must run
 * first to resolve the child nodes and hook up the select button, whose handler only logs.
 */
namespace Atomcraft;

using Godot;

public partial class CharacterSelectSlot : Control
{
	private TextureRect BG;
	private TextureRect FrameOff;
	private TextureRect FrameOn;
	private AnimatedSprite2D Portrait;
	private Button ButtonSelect;

	private CharacterSelectSlotState State;

	public void Init()
	{
		BG = GetNode<TextureRect>("BG");
		FrameOff = GetNode<TextureRect>("FrameOff");
		FrameOn = GetNode<TextureRect>("FrameOn");
		Portrait = GetNode<AnimatedSprite2D>("Portrait");
		ButtonSelect = GetNode<Button>("ButtonSelect");

		ButtonSelect.Pressed += OnButtonSelectPressed;
	}

	private void OnButtonSelectPressed()
	{
		GD.Print("CharacterSelectSlot->OnButtonSelectPressed");
	}

	public void SetSelected(bool isSelected)
	{
		FrameOn.Visible = isSelected;
		FrameOff.Visible = !isSelected;
		Portrait.Play(isSelected ? "smile" : "default");
	}

	public void SetSilhouetted(bool isSilhouetted)
	{
		BG.Visible = isSilhouetted;
		Portrait.Modulate = isSilhouetted ? Colors.Black : Colors.White;
	}
}
