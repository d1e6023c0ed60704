/*
 * Shows a short, self-expiring list of picked-up materials or plain messages, one row per
 * identity. DisplayPlayerGrabResult and AddOrUpdateLogMessage push entries into LogMessages,
 * newest first, merging repeats by identity and renewing their lifetime. UpdateLabels then copies
 * that list into the fixed row controls. Process, called each frame, can move the log, ages and
 * drops expired entries and drives each row's pulse. Init must run first, since it builds both
 * lists.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft
{
//==========================================================================================================================================
// PickupLog.
//==========================================================================================================================================

// Pickup log.
public partial class PickupLog : Control
{
	// Constants.
	private static readonly Vector2 CURSOR_OFFSET = new Vector2(0f, -64f);
	/// <summary>
	/// Also the number of LabelMessage_N child rows Init looks up; when an eleventh entry arrives,
	/// the oldest one is dropped.
	/// </summary>
	private const int MAX_LOG_ENTRIES = 10;
	/// <summary>
	/// Seconds an entry lives after it was last added to.
	/// </summary>
	private const float MESSAGE_APPEARANCE_DURATION = 1.6f;
	private const float MINIMUM_BRIGHTNESS = 0.9f;

	// Data.
	private List<PickupLogMessage> Labels;
	private List<PickupLogMessageData> LogMessages;
	private bool CanMove = false;
	private PickupLogTarget Target;

	// Initialize.
	public PickupLog Init (bool canMove)
	{
		CanMove = canMove;
		VBoxContainer container = GetNode<VBoxContainer>("VBoxContainer");
		Labels = new List<PickupLogMessage>();
		for (int i = 0; i < MAX_LOG_ENTRIES; i++)
		{
			PickupLogMessage labelMessage = container.GetNode<PickupLogMessage>($"LabelMessage_{i}").Init();
			Labels.Add(labelMessage);
		}
		LogMessages = new List<PickupLogMessageData>();
		for (int i = 0; i < MAX_LOG_ENTRIES; i++)
			Labels[i].Clear();
		return this;
	}

	// Localization.
	public void OnLocalizationChanged ()
	{
		for (int i = 0; i < MAX_LOG_ENTRIES; i++)
			Labels[i].OnLocalizationChanged();
	}

	// Show player grab.
	public void DisplayPlayerGrabResult (PlayerGrabResult playerGrabResult, PickupLogTarget target)
	{
		// Memorize.
		Target = target;

		// Log.
		foreach (KeyValuePair<short, int> pair in playerGrabResult.MaterialIndexToAmount)
		{
			// Data.
			int amount = pair.Value;
			short matIndex = pair.Key;
			BaseMaterial mat = Utils.ToMaterial(matIndex);

			// Log message.
			if (amount > 0f && mat != null)
			{
				// Add or update.
				AddOrUpdateLogMessage(
					mat.GetLocalizedNameWithBackup(),
					amount,
					mat.Color
				);
			}
		}
	}

	// Add or update log message.
	public void AddOrUpdateLogMessage (string identity, int amount, Color color)
	{
		// Already exists, add to it.
		foreach (PickupLogMessageData logMessage in LogMessages)
		{
			// Try add.
			if (logMessage.Identity == identity)
			{
				// Add.
				logMessage.Amount += amount;
				logMessage.Duration = MESSAGE_APPEARANCE_DURATION;
				logMessage.HasChanged = true;
				logMessage.Color = Utils.EnsureMinimumBrightness(color, MINIMUM_BRIGHTNESS); // Assume same color, or just update to new one.

				// Update.
				UpdateLabels();
				// Returning here keeps a repeated identity to one row, and that row keeps its
				// place instead of moving to the top.
				return;
			}
		}

		// New label.
		LogMessages.Insert(0, new PickupLogMessageData()
		{
			Identity = identity,
			Amount = amount,
			Duration = MESSAGE_APPEARANCE_DURATION,
			HasChanged = true,
			Color = Utils.EnsureMinimumBrightness(color, MINIMUM_BRIGHTNESS),
		});

		// Remove excess logs.
		if (LogMessages.Count > MAX_LOG_ENTRIES)
			LogMessages.RemoveAt(LogMessages.Count - 1);

		// Update.
		UpdateLabels();
	}

	// Add or update log message.
	public void AddOrUpdateLogMessage (string text, Color color)
	{
		// With an amount of zero the row shows only the text, and a repeat just renews its
		// lifetime.
		AddOrUpdateLogMessage(text, 0, color);
	}

	// Update labels.
	private void UpdateLabels ()
	{
		// Update labels.
		int logIndex = LogMessages.Count;
		// Counts down from the last row. Because logIndex - 1 equals i whenever i < Count, row i
		// shows entry i, so the newest entry sits in row 0. Example: with 3 entries, rows 9 to 3
		// are cleared and rows 2, 1 and 0 get entries 2, 1 and 0.
		for (int i = 9; i >= 0; i--)
		{
			// Update label UI and message data.
			if (i < LogMessages.Count && logIndex > 0)
			{
				Labels[i].SetData(LogMessages[logIndex - 1]);
				Labels[i].Modulate = Utils.EnsureMinimumBrightness(LogMessages[logIndex - 1].Color, MINIMUM_BRIGHTNESS);
				logIndex -= 1;
			}

			// Clear label.
			else
			{
				Labels[i].Clear();
			}
		}
	}

	// Process.
	public void Process (float delta)
	{
		// Elements removed.
		bool elementsRemoved = false;

		// Move.
		int oldCount = LogMessages.Count;
		if (CanMove)
		{
			if (Target == PickupLogTarget.Avatar && Game.LocalAvatar != null)
			{
				GlobalPosition = Utils.ToScreenPosition(Game.LocalAvatar.PickupLogPosition.GetGlobalPosition());
			}
			else
			{
				// Without an avatar target or a local avatar, the log sits 64 pixels above the
				// cursor.
				GlobalPosition = GetViewport().GetMousePosition() + CURSOR_OFFSET;
			}
		}
		
		// Update messages.
		for (int i = LogMessages.Count - 1; i >= 0; i--)
			LogMessages[i].Duration -= delta;
		// Rows are reassigned only if the count changed. SetData already cleared the survivors'
		// HasChanged, so shifting them up does not pulse them again.
		LogMessages.RemoveAll(msg => msg.Duration <= 0f);

		// Check if changed.
		if (LogMessages.Count != oldCount)
			elementsRemoved = true;

		// Log.
		if (elementsRemoved)
			UpdateLabels();

		// Update labels.
		for (int i = 0; i < MAX_LOG_ENTRIES; i++)
			Labels[i].Process(delta);
	}
}
}
