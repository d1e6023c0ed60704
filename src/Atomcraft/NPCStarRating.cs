/*
 * Lights the first N of five child stars, so SetRating(3) turns on stars 0 to 2; Init must run
 * first.
 */
using Godot;

namespace Atomcraft;

public partial class NPCStarRating : Control
{
	private NPCStar[] Stars = new NPCStar[5];

	public void Init()
	{
		for (int i = 0; i < 5; i++)
		{
			Stars[i] = GetNode<NPCStar>($"Star_{i}");
			Stars[i].Init();
		}
	}

	public void SetRating(int rating)
	{
		for (int i = 0; i < 5; i++)
		{
			Stars[i].SetIsOn(i < rating);
		}
	}
}
