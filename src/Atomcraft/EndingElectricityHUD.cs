using Atomcraft;
using Godot;

namespace Atomcraft;

/*
 * EndingElectricityHUD class, handles setting the fraction values on the progress bar of the outside electricity HUD.
 */
public partial class EndingElectricityHUD : Control
{
	public float Fraction { get; private set; }

	private TextureRect Bar_Level_1;
	private TextureRect LightningBolt; // Based off of Texture

	private TextureProgressBar ProgressBar_Level_1;

	private bool IsLightningBoltBlinking;


	// Gets references to all the required components, hides the Lightning Bolt.
	public EndingElectricityHUD Init()
	{
		Bar_Level_1 = GetNode<TextureRect>("Bar_Level_1");
		LightningBolt = GetNode<TextureRect>("LightningBolt");

		ProgressBar_Level_1 = Bar_Level_1.GetNode<TextureProgressBar>("TextureProgressBar");

		LightningBolt.Visible = false;

		return this;
	}

	// Readies HUD for next game instance.
	public void Reset()
	{
		SetFraction(1);
		SetLightningBoltVisible(false);
		Hide();
	}

	// Sets HUD to visible and sets progress bar fraction.
	public void SetFraction(float fraction)
	{
		Fraction = fraction;
		// Scales the 0 to 1 fraction onto the bar's range, for example 0.5 with MaxValue 100 gives
		// 50.
		ProgressBar_Level_1.Value = fraction * ProgressBar_Level_1.MaxValue;
		// Any fraction update also reveals the HUD, so Reset must hide it after calling this.
		Show();
	}

	// Sets whether the Lightning Bolt blinks.
	public void SetLightningBoltVisible(bool visible)
	{
		IsLightningBoltBlinking = visible;
	}

	// Blinks the Lightning Bolt while enabled, otherwise keeps it hidden.
	public void Process(float delta)
	{
		if (IsLightningBoltBlinking)
		{
			// Engine uptime drives a 500 ms cycle: visible for the first 250 ms, hidden for the
			// rest.
			LightningBolt.Visible = (Time.GetTicksMsec() % 500) < 250;
		}
		else
		{
			LightningBolt.Visible = false;
		}
	}
}
