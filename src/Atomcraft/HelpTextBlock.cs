/*
 * Shows one translated text block; Init must run before SetTextLocId, which translates the key
 * with Tr on each call.
 */
using Godot;

namespace Atomcraft;

public partial class HelpTextBlock : Control
{
	LocalizedLabel LabelHelpText;
	public HelpTextBlock Init()
	{
		LabelHelpText = GetNode<LocalizedLabel>("LabelHelpText").Init("");
		return this;
	}

	public void SetTextLocId(string textLocId)
	{
		LabelHelpText.Text = Tr(textLocId);
	}
}
