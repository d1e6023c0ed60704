using System.Collections.Generic;

namespace Atomcraft
{
	public class DialogueTree
	{
		/// <summary>
		/// Dialogue nodes keyed by id; a DialogueOption's NextNode names one of these keys.
		/// </summary>
		public Dictionary<string, DialogueNode> Nodes;
		public string LocIdTradeTabGreeting;
		public string LocIdTradeTabBought;
		public string LocIdSpaceshipRepairTabGreeting;
		public string LocIdSpaceshipRepairTabCompleteGreeting;
	}
}
