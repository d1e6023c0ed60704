/*
 * Shows power grid flow with green and red arrows plus the input and attempted-output amounts, and
 * hides itself when both amounts are zero. Init must run before UpdateElectricity, which refreshes
 * only on ticks that are multiples of ten.
 */
using Godot;

namespace Atomcraft;

public partial class PowerGridHUD : Control
{
	private TextureRect DownGreen;
	private TextureRect DownRed;
	private TextureRect UpGreen;
	private TextureRect UpRed;

	private LocalizedLabel LabelAmountIn;
	private LocalizedLabel LabelUnits;
	private LocalizedLabel LabelAmountOut;

	public PowerGridHUD Init()
	{
		DownGreen  = GetNode<TextureRect>("Down/Green");
		DownRed    = GetNode<TextureRect>("Down/Red");
		UpGreen    = GetNode<TextureRect>("Up/Green");
		UpRed      = GetNode<TextureRect>("Up/Red");
		DownGreen.Visible = false;
		DownRed  .Visible = false;
		UpGreen  .Visible = false;
		UpRed    .Visible = false;
		LabelAmountIn  = GetNode<LocalizedLabel>("LabelAmountIn").Init("TODO");
		LabelUnits     = GetNode<LocalizedLabel>("LabelUnits"   ).Init("TODO");
		LabelAmountOut = GetNode<LocalizedLabel>("LabelAmountOut").Init("TODO");
		return this;
	}
	public void OnLocalizationChanged()
	{
		LabelAmountIn.OnLocalizationChanged();
		LabelUnits.OnLocalizationChanged();
		LabelAmountOut.OnLocalizationChanged();
	}
	public void UpdateElectricity(int tick)
	{
		// For example, tick 20 refreshes, while tick 23 returns and leaves the previous display as
		// it was.
		if (tick % 10 != 0) {return;}
		// All four arrows are cleared first, so only the ones set below end up visible.
		DownGreen.Visible = false;
		DownRed.Visible = false;
		UpGreen.Visible = false;
		UpRed.Visible = false;
		if (Simulation.PowerGridInputThisFrame == 0 && Simulation.PowerGridAttemptedOutputThisFrame == 0)
		{
			Hide();
			return;
		}
		DownGreen.Visible = Simulation.PowerGridInputThisFrame > 0;
		if (Simulation.PowerGridAttemptedOutputThisFrame > 0)
		{
			// When output exceeds input, both red arrows light; otherwise the up arrow is green.
			// With no output, both up arrows stay hidden.
			bool exceedsAallocatedPower = Simulation.PowerGridAttemptedOutputThisFrame > Simulation.PowerGridInputThisFrame;
			DownRed  .Visible =  exceedsAallocatedPower;
			UpRed    .Visible =  exceedsAallocatedPower;
			UpGreen  .Visible = !exceedsAallocatedPower;
		}
		LabelAmountIn.Text  = Simulation.PowerGridInputThisFrame.ToString("F2");
		LabelAmountOut.Text = Simulation.PowerGridAttemptedOutputThisFrame.ToString("F2");
		Show();
	}
}
