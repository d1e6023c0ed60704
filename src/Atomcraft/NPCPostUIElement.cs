/*
 * Looks up the portrait, name, text and likes nodes and gives each label an empty initial string;
 * SetData leaves them unchanged.
 */
using Godot;

namespace Atomcraft;

public partial class NPCPostUIElement : Control
{
	private TextureRect PortraitBG;
	private AnimatedSprite2D Portrait;
	private LocalizedLabel LabelName;
	private LocalizedLabel LabelText;
	private LocalizedLabel LabelLikes;

	public void Init()
	{
		// The portrait background and sprite are children of the Portrait node, not of this
		// control.
		Control portraitRoot = GetNode<Control>("Portrait");
		PortraitBG = portraitRoot.GetNode<TextureRect>("PortraitBG");
		Portrait = portraitRoot.GetNode<AnimatedSprite2D>("Portrait");
		LabelName = GetNode<LocalizedLabel>("LabelName").Init("");
		LabelText = GetNode<LocalizedLabel>("LabelText").Init("");

		// LabelLikes sits under the Likes container.
		Control likes = GetNode<Control>("Likes");
		LabelLikes = likes.GetNode<LocalizedLabel>("LabelLikes").Init("");
	}

	public void SetData(NPCPost npcPost)
	{
	}
}
