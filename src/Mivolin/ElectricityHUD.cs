using Godot;
using System.Collections.Generic;

namespace Atomcraft;

// Displays the stored electricity and its rate of change.
public partial class ElectricityHUD : Control
{
	private TextureRect Bar_Level_1;
	private TextureRect LightningBolt;
	private TextureProgressBar ProgressBar_Level_1;
	private LocalizedLabel LabelAmount;
	private LocalizedLabel LabelRate;

	// Static colors for readability
	private static readonly Color PositiveRateColor = new Color(0.8f, 1f, 0.8f, 1f); // Light green
	private static readonly Color NegativeRateColor = new Color(1f, 0.6f, 0.6f, 1f);  // Light red

	// Queue to store recent rate values
	private Queue<float> RecentRates = new Queue<float>();
	/// <summary>
	/// The average spans the last 15 calls to UpdateElectricity.
	/// </summary>
	private const int MaxRecentRates = 15; // Number of recent rates to average

	// Initialize the HUD
	public ElectricityHUD Init()
	{
		Bar_Level_1 = GetNode<TextureRect>("Bar_Level_1");
		LightningBolt = GetNode<TextureRect>("LightningBolt");
		ProgressBar_Level_1 = Bar_Level_1.GetNode<TextureProgressBar>("TextureProgressBar");
		LabelAmount = GetNode<LocalizedLabel>("LabelAmount").Init("");
		LabelRate = GetNode<LocalizedLabel>("LabelRate").Init("");
		LightningBolt.Visible = false;
		return this;
	}

	public void OnLocalizationChanged()
	{
		LabelAmount.OnLocalizationChanged();
		LabelRate.OnLocalizationChanged();
	}

	// Calculate average of recent rates
	private float AverageOfRecentRates()
	{
		if (RecentRates.Count == 0)
			return 0f;

		float sum = 0f;
		foreach (float rate in RecentRates)
		{
			sum += rate;
		}

		return sum / RecentRates.Count;
	}

	// Helper method to display the rate with appropriate color
	private void DisplayRate(float rate, Color color)
	{
		LabelRate.Text = (rate >= 0 ? "+" : "") + $"{rate:F3} kJ/s";
		LabelRate.Modulate = color;
		// A rate of exactly zero hides the label.
		LabelRate.Visible = rate != 0;
	}

	// Update the HUD to display current electricity data
	public void UpdateElectricity(int tick)
	{
		// Update progress bar
		ProgressBar_Level_1.Value = Simulation.ElectricityCurrentCharge;
		ProgressBar_Level_1.MaxValue = Simulation.ElectricityCapacity;
		LabelAmount.Text = Strings.GetKiloJouleString(Simulation.ElectricityCurrentCharge);

		// Calculate current frame's rate (input - output in kJ/s)
		float currentRate = Simulation.ElectricityInputThisFrame - Simulation.ElectricityOutputThisFrame;

		// Add current rate to the queue
		RecentRates.Enqueue(currentRate);
		// Keeps the queue at MaxRecentRates entries, so the average is a sliding window.
		if (RecentRates.Count > MaxRecentRates)
		{
			RecentRates.Dequeue();
		}

		// The rate label and warning are refreshed only every 10th tick. The charge bar and the
		// rate queue still update every call.
		if (tick % 10 == 0)
		{
			// Check if electricity is being depleted (attempted output exceeds the remaining charge)
			bool isDepleted = Simulation.ElectricityAttemptedOutputThisFrame > 0 &&
							  Simulation.ElectricityCurrentCharge < Simulation.ElectricityAttemptedOutputThisFrame;

			if (isDepleted)
			{
				// The bolt blinks with a 60-tick period, on for the first 30 ticks. Since this is
				// only checked every 10 ticks, it switches on at ticks 0, 10 and 20 of each
				// period.
				LightningBolt.Visible = (tick % 60) < 30;
				// The rate shown uses the demanded output rather than what was delivered, so the
				// shortfall is visible.
				float attemptedRate = Simulation.ElectricityInputThisFrame - Simulation.ElectricityAttemptedOutputThisFrame;
				DisplayRate(attemptedRate, Colors.Red);
			}
			else
			{
				LightningBolt.Visible = false;
				float avgRate = AverageOfRecentRates();
				DisplayRate(avgRate, avgRate >= 0f ? PositiveRateColor : NegativeRateColor);
			}
		}

		Show();
	}
}
