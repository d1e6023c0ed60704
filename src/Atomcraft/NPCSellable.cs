/*
 * Names the tool type offered for sale to an NPC.
 */
namespace Atomcraft;

public class NPCSellable {
	public ToolType ToolType;
}
