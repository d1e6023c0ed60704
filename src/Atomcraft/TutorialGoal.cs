/*
 * Shows the current tutorial goal with up to six subgoal rows. All state is static, so other code
 * calls SetGoal or TryCompleteSubgoal without a reference, but Init must run first to set Instance
 * and fill Subgoals. TryCompleteSubgoal marks matching rows done. When every row is done, or a row
 * flagged CompletesGoal finishes, it advances LocalProfile.TutorialStep and loads the next entry
 * of Data.TutorialGoals, or ends the tutorial once the list runs out. Refresh decides visibility
 * and rebinds rows to the goal's subgoal settings.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class TutorialGoal : Control 
{
	private static TutorialGoal Instance;
	private static TextureRect QuestIcon;
	private static Label LabelGoal;
	private static Button ButtonCancel;
	public static List<TutorialSubgoal> Subgoals { get; private set; }
	public static TutorialGoalSettings CurrentGoal { get; private set; }
	public static bool IsComplete { get; private set; }

	/// <summary>
	/// Set to Game.Time each time a goal completes.
	/// </summary>
	private static float GoalCompletedTime;
	const float GoalCompletedPulseDuration = 2f;

	public TutorialGoal Init()
	{
		Instance = this;
		QuestIcon = GetNode<TextureRect>($"VBoxContainer/QuestIcon/TextureRect");
		LabelGoal = GetNode<Label>($"VBoxContainer/QuestTitle/LabelGoal");
		ButtonCancel = GetNode<Button>($"ButtonCancel/Button");
		Subgoals = new List<TutorialSubgoal>();
		// Builds rows from the nodes Subgoal1 to Subgoal6; Refresh hides any row beyond the goal's
		// subgoal count.
		for (int i = 0; i < 6; i++)
		{
			var subgoal = GetNode<TutorialSubgoal>($"VBoxContainer/Subgoal{i + 1}");
			subgoal.Init();
			Subgoals.Add(subgoal);
		}
		// Cancelling marks the tutorial complete in the local profile, not just hidden.
		ButtonCancel.Pressed += EndTutorial;

		return this;
	}

	static void EndTutorial()
	{
		CurrentGoal = null;
		Instance.Visible = false;
		Game.LocalProfile.TutorialComplete = true;
	}

	public static void SetGoal(TutorialGoalSettings goal)
	{
		// With tutorials off, the goal is dropped, so later TryCompleteSubgoal calls return at
		// once.
		if (Game.DeviceSettings.ShowTutorials == false)
		{
			CurrentGoal = null;
			Instance.Visible = false;
			return;
		}

		CurrentGoal = goal;

		Refresh();
	}

	public static void TryCompleteSubgoal(TutorialSubgoalId subgoalId)
	{
		if (CurrentGoal == null) return;
		bool anySubgoalCompleted = false;
		bool allSubgoalsComplete = true;
		bool endGoal = false;

		// Slot i of the settings pairs with row i, so every incomplete slot sharing the id
		// completes in the same call.
		for (int i = 0; i < CurrentGoal.Subgoals.Length; i++)
		{
			if (CurrentGoal.Subgoals[i].Id == subgoalId && !Subgoals[i].IsComplete)
			{
				Subgoals[i].SetCompleted(true);
				if (Subgoals[i].CompletesGoal)
					endGoal = true;
				anySubgoalCompleted = true;
			}

			if (!Subgoals[i].IsComplete)
				allSubgoalsComplete = false;
		}

		// && binds before ||. With three subgoals, two already done, completing the third sets
		// both flags and advances. Repeating a finished id completes nothing new, so the goal
		// cannot advance twice.
		if (anySubgoalCompleted && allSubgoalsComplete || endGoal)
		{
			IsComplete = true;
			GoalCompletedTime = Game.Time;
			Audio.Play(AudioCueTypes.ACHIEVEMENT_GET);
			Game.LocalProfile.TutorialStep++;
			// With five goals, the step going from 4 to 5 ends the tutorial instead of indexing
			// past the list.
			if (Game.LocalProfile.TutorialStep >= Data.TutorialGoals.Count)
			{
				CurrentGoal = null;
				Instance.Visible = false;
				Game.LocalProfile.TutorialComplete = true;
				return;
			}
			SetGoal(Data.TutorialGoals[Game.LocalProfile.TutorialStep].Item2);
		}
	}

	public static void OnLocalizationChanged()
	{
		Refresh();
	}

	public static void Refresh()
	{
		if (CurrentGoal == null)
		{
			Instance.Visible = false;
			return;
		}

		// The welcome window always hides the panel; the help guide window hides it unless the
		// goal itself is HelpGuideSystem.
		if (Gameplay.CurrentWindowId == WindowId.WelcomeWindow)
		{
			Instance.Visible = false;
			return;
		}

		if (Gameplay.CurrentWindowId == WindowId.HelpGuideSystem && CurrentGoal.Id != TutorialGoalId.HelpGuideSystem)
		{
			Instance.Visible = false;
			return;
		}

		QuestIcon.Texture = CurrentGoal.Icon;
		LabelGoal.Text = Instance.Tr(CurrentGoal.LocId);
		for (int i = 0; i < Subgoals.Count; i++)
		{
			if (i >= CurrentGoal.Subgoals.Length)
			{
				Subgoals[i].Visible = false;
				continue;
			}

			var subgoalSettings = CurrentGoal.Subgoals[i];
			// Rows reset only when their id changes, so a same-id subgoal in the same slot of the
			// next goal keeps its completed state.
			if (Subgoals[i].Id != subgoalSettings.Id)
			{
				Subgoals[i].SetSubgoal(subgoalSettings);
				Subgoals[i].SetCompleted(false);
			}
			Subgoals[i].Visible = true;
		}
		Instance.Visible = true;
	}

	public static void Process(float elapsed)
	{
		// Every row gets the frame time, hidden ones included.
		foreach (var subgoal in Subgoals)
		{
			subgoal.Process(elapsed);
		}
	}
}

/// <summary>
/// Data for one goal; LocId is translated through Tr in Refresh, and Subgoals map slot for slot
/// onto the six rows.
/// </summary>
public class TutorialGoalSettings
{
	public TutorialGoalId Id;
	public Texture2D Icon;
	public string LocId;
	public TutorialSubgoalSettings[] Subgoals;
}
