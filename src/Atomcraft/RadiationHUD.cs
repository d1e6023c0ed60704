using Godot;

namespace Atomcraft;

/// <summary>
/// Geiger counter meter: shows the radiation dose at the local avatar as a bar and in REMs. Gameplay
/// updates it each server tick while the player has the Geiger counter upgrade.
/// </summary>
public partial class RadiationHUD : Control
{
	private TextureProgressBar ProgressBar;
	private LocalizedLabel LabelAmount;

	/// <summary>
	/// The dose that fills the meter. A 64x64 chunk packed with alpha or beta emitters reads about 0.8 REM
	/// (see RadiationState.GetTotalREMS), so a full meter means the avatar stands among such chunks.
	/// </summary>
	private const float MAX_REMS = 1f;

	public RadiationHUD Init()
	{
		ProgressBar = GetNode<TextureProgressBar>("TextureProgressBar");
		LabelAmount = GetNode<LocalizedLabel>("LabelAmount").Init("");
		// Shown by UpdateRadiation, which only runs with the Geiger counter upgrade.
		Hide();
		return this;
	}

	public void OnLocalizationChanged()
	{
		LabelAmount.OnLocalizationChanged();
	}

	/// <summary>
	/// Maps a dose onto the meter, 0 to 1, e.g. 0.25 REM gives 0.25. The same fraction scales the radiation
	/// damage and the screen effect.
	/// </summary>
	public static float GetFractionOfMeterFromREMValue(float rems)
	{
		return Mathf.Clamp(rems / MAX_REMS, 0f, 1f);
	}

	public void UpdateRadiation(float fraction, float rems)
	{
		ProgressBar.Value = fraction * ProgressBar.MaxValue;
		LabelAmount.Text = $"{rems:F2} REM";
		Show();
	}
}
