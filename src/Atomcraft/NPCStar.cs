/*
 * Shows one star as lit or unlit by swapping the visibility of two child images; Init must run
 * first.
 */
using Godot;

namespace Atomcraft;

public partial class NPCStar : Control
{
	private TextureRect Off;
	private TextureRect On;

	public void Init()
	{
		Off = GetNode<TextureRect>("Off");
		On = GetNode<TextureRect>("On");
	}

	public void SetIsOn(bool isOn)
	{
		Off.Visible = !isOn;
		On.Visible = isOn;
	}
}
