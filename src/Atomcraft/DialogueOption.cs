namespace Atomcraft
{
	public class DialogueOption
	{
		public string LocId;
		/// <summary>
		/// Key into DialogueTree.Nodes for the node shown after this option is picked.
		/// </summary>
		public string NextNode;
	}
}
