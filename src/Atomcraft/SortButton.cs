/*
 * Godot button that shows its translated tooltip beside the cursor while hovered; Init must set
 * the key before Process runs.
 */
using Godot;

namespace Atomcraft;

public partial class SortButton : Button{
	private string LocId;

	public SortButton Init(string locId){
		LocId = locId;
		return this;
	}

	public void Process(float delta){
		if (GetGlobalRect().HasPoint(GetGlobalMousePosition())){
			string tooltip = Tr(LocId);
			Gameplay.Tooltip.Show(tooltip, GetGlobalMousePosition() + new Vector2(16, 16));
		}
	}
}
