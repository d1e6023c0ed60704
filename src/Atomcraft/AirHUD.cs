/*
 * Shows the air meter as five slots, each showing a full icon, a half icon or nothing, and hides
 * itself whenever air is full. Init must run once to register Instance and collect the icon nodes
 * before the static UpdateAir is called.
 */
using System.Collections.Generic;
using Godot;
namespace Atomcraft;
public partial class AirHUD : Control
{
	private const int ICON_COUNT = 5;
	private static List<TextureRect> Full;

	private const int HALF_ICON_COUNT = 10;
	private static List<TextureRect> Halves;
	private static int PreviousHalves;

	public static AirHUD Instance { get; private set; }

	public AirHUD Init()
	{
		if (Instance != null)
		{
			GD.PrintErr($"AirHUD->Init: instance already exists, returning existing instance");
			return Instance;
		}

		Instance = this;

		Full = [];
		Halves = [];
		// Full and half icons share one numbering from 1 to 5, giving one half icon per slot.
		for (int i = 1; i <= ICON_COUNT; i++)
		{
			Full.Add(GetNode<TextureRect>($"Icon_Full{i}"));
			Halves.Add(GetNode<TextureRect>($"Icon_Half{i}"));
		}

		return this;
	}

	public static void UpdateAir(int air, int maxAir)
	{
		air = Mathf.Clamp(air, 0, maxAir);
		float percent = (float)air / maxAir;

		// Example: air 70 of 100 gives percent 0.7, three full icons and seven halves. Slots 0 to
		// 2 show full, slot 3 shows a half because 7 equals 3*2+1, and slot 4 stays empty.
		int fullIconsToShow = Mathf.FloorToInt(percent * ICON_COUNT);
		int halfIconToShow = Mathf.FloorToInt(percent * HALF_ICON_COUNT);

		if (air >= maxAir)
		{
			Instance.Visible = false;
			return;
		}
		else
		{
			Instance.Visible = true;
			for (int i = 0; i < ICON_COUNT; i++)
			{
				if (fullIconsToShow >= i + 1)
				{
					Full[i].Visible = true;
					Halves[i].Visible = false;
				}
				else
				{
					Full[i].Visible = false;

					if (halfIconToShow == i * 2 + 1)
						Halves[i].Visible = true;
					else
						Halves[i].Visible = false;
				}
			}

			// The sound plays only when the half count rises, i.e. when air recovers; a falling
			// count just updates PreviousHalves.
			if (halfIconToShow != PreviousHalves)
			{
				int delta = halfIconToShow - PreviousHalves;
				if (delta > 0)
				{
					Audio.Play(AudioCueTypes.VENT, true);
				}
				PreviousHalves = halfIconToShow;
			}
		}
	}
}
