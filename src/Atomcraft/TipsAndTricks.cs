/*
 * Shows one help tip at a time from 19 keys, HELP_TIP_0 to HELP_TIP_18, in the order of an index
 * list that Init passes to Utils.Scramble. The arrow buttons move a cursor through that list with
 * wraparound, and UpdateTip turns the cursor into a key for the tip label.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft {
	public partial class TipsAndTricks : Control {
		List<string> Tips = null;
		/// <summary>
		/// Holds positions into Tips; the cursor indexes this list, not Tips, so the browse order
		/// can differ from key order.
		/// </summary>
		List<int> RandomizedTipIndices = null;
		LocalizedLabel LabelDidYouKnow = null;
		LocalizedLabel LabelTip = null;
		Button ButtonLeft = null;
		Button ButtonRight = null;

		int CurrentTipIndex = 0;

		public TipsAndTricks Init() {
			Tips = new List<string>();
			RandomizedTipIndices = new List<int>();
			const int tipCount = 19;
			for(int i = 0; i < tipCount; i++) {
				Tips.Add("HELP_TIP_" + i);
				RandomizedTipIndices.Add(i);
			}

			Utils.Scramble<int>(RandomizedTipIndices);

			LabelDidYouKnow = GetNode<LocalizedLabel>("LabelDidYouKnow").Init("HELP_DID_YOU_KNOW");
			LabelTip = GetNode<LocalizedLabel>("LabelTip");
			ButtonLeft = GetNode<Button>("ButtonLeft");
			ButtonRight = GetNode<Button>("ButtonRight");
			ButtonLeft.Pressed += OnButtonLeftPressed;
			ButtonRight.Pressed += OnButtonRightPressed;
			OnLocalizationChanged();

			UpdateTip();

			return this;
		}

		public void OnLocalizationChanged() {
			GD.Print("TipsAndTricks.OnLocalizationChanged");
			LabelDidYouKnow.OnLocalizationChanged();
			GD.Print("TipsAndTricks: Updating tip text for LabelDidYouKnow: " + LabelDidYouKnow.Text);
			LabelTip.OnLocalizationChanged();
		}

		void OnButtonLeftPressed() {
			CurrentTipIndex--;
			if(CurrentTipIndex < 0) {
				// Wraps from the first tip to the last: with 19 entries, index -1 becomes 18.
				CurrentTipIndex = RandomizedTipIndices.Count - 1;
			}

			UpdateTip();
		}

		void OnButtonRightPressed() {
			CurrentTipIndex++;
			if(CurrentTipIndex >= RandomizedTipIndices.Count) {
				CurrentTipIndex = 0;
			}

			UpdateTip();
		}

		void UpdateTip() {
			int tipIndex = RandomizedTipIndices[CurrentTipIndex];
			LabelTip.SetText(Tips[tipIndex]);
		}
	}
}
