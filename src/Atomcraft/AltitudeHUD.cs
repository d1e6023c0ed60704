/*
 * Shows the local avatar's altitude in whole metres, recomputed on each Process call from its
 * vertical offset to the cave top.
 */
using Godot;

namespace Atomcraft;

public partial class AltitudeHUD : Control
{
	private LocalizedLabel Label;

	private int GROUND_LEVEL_Y = (int)ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION;
	private const float ALTITUDE_CONVERSION_FACTOR = 144f;

	public AltitudeHUD Init()
	{
		Label = GetNode<LocalizedLabel>("Label").Init("");

		return this;
	}

	public void OnLocalizationChanged()
	{
		Label.OnLocalizationChanged();
	}

	public void Process(float delta)
	{
		if (Avatars.LocalAvatar == null)
			return;
		int alt = GROUND_LEVEL_Y - (int)Avatars.LocalAvatar.GlobalTransform.Origin.Y;
		// The cast truncates toward zero, so an offset of 300 gives 2 and the label reads "2 m".
		alt = (int)(alt / ALTITUDE_CONVERSION_FACTOR);
		Label.Text = $"{alt} m";
	}
}
