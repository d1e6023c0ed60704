using System.Collections.Generic;

namespace Atomcraft
{
	public class DialogueNode
	{
		public string LocId;
		/// <summary>
		/// Choices shown for this node; each points to the next node by key.
		/// </summary>
		public List<DialogueOption> Options;
	}
}
