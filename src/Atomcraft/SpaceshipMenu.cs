/*
 * Drives the spaceship menu panel. Init finds the four buttons and the Label inside each,
 * subscribes their Pressed events, and must run before OnLocalizationChanged or Process, which use
 * those fields. OnLocalizationChanged fills every caption from translation keys and puts the
 * restored-element count into the repair caption. The button handlers switch UI pages, go back, or
 * start the ending, and Process shows a launch tooltip while that button is hovered.
 */
using Godot;
using System;

namespace Atomcraft;

public partial class SpaceshipMenu : Control
{
	private Button ButtonShipInventory;
	private Button ButtonRepairShip;
	private Button ButtonLaunchIntoSpace;
	private Button ButtonExitShip;
	private Label LabelTitle;
	private Label LabelShipInventory;
	private Label LabelRepairShip;
	private Label LabelLaunchIntoSpace;
	private Label LabelExitShip;

	/// <summary>
	/// Returns the same instance so that creation and initialization can be chained.
	/// </summary>
	public SpaceshipMenu Init()
	{
		ButtonShipInventory = GetNode<Button>("ButtonShipInventory");
		ButtonRepairShip = GetNode<Button>("ButtonRepairShip");
		ButtonLaunchIntoSpace = GetNode<Button>("ButtonLaunchIntoSpace");
		ButtonExitShip = GetNode<Button>("ButtonExitShip");

		ButtonShipInventory.Pressed += OnShipInventoryPressed;
		ButtonRepairShip.Pressed += OnRepairShipPressed;
		ButtonLaunchIntoSpace.Pressed += OnLaunchIntoSpacePressed;
		ButtonExitShip.Pressed += OnExitShipPressed;

		LabelTitle = GetNode<Label>("LabelTitle");
		// Each button's caption is a child node named "Label", not the button's own text.
		LabelShipInventory = ButtonShipInventory.GetNode<Label>("Label");
		LabelRepairShip = ButtonRepairShip.GetNode<Label>("Label");
		LabelLaunchIntoSpace = ButtonLaunchIntoSpace.GetNode<Label>("Label");
		LabelExitShip = ButtonExitShip.GetNode<Label>("Label");
		
		return this;
	}

	public void OnLocalizationChanged()
	{
		LabelTitle.Text = Tr("SPACESHIP_MENU_TITLE");
		LabelShipInventory.Text = Tr("SPACESHIP_MENU_SHIP_INVENTORY");

		// How many ship elements have been restored
		if(Game.SaveData_World != null)
		{
			// "%1" in the translated string becomes the count, so 3 restored elements gives "3" in
			// that spot. Without world save data, this label keeps its previous text.
			LabelRepairShip.Text = Tr("SPACESHIP_MENU_REPAIR_SHIP").Replace("%1", Game.SaveData_World.GetRestoredElementCount().ToString());
		}

		LabelLaunchIntoSpace.Text = Tr("SPACESHIP_MENU_LAUNCH_INTO_SPACE");
		LabelExitShip.Text = Tr("SPACESHIP_MENU_EXIT_SHIP");
	}

	private void OnShipInventoryPressed()
	{
		GD.Print("Ship Inventory Pressed");

		Game.UI.SetUIPage(PageId.SpaceshipInventory);
	}

	private void OnRepairShipPressed()
	{
		GD.Print("Repair Ship Pressed");
	}

	private void OnLaunchIntoSpacePressed()
	{
		GD.Print("Launch Into Space Pressed");

		if(Game.SaveData_World.CanTriggerEnding())
		{
			// The page goes back to gameplay before the ending starts. When the ending can't
			// trigger yet, the press only logs.
			Game.UI.SetUIPage(PageId.Gameplay);
			EndingManager.TriggerEnding();
		}
	}

	private void OnExitShipPressed()
	{
		GD.Print("Exit Ship Pressed");
		Game.UI.OnPressedBack();
	}

	public void Process(float delta)
	{
		// Show appropriate tooltip on hover
		if(ButtonLaunchIntoSpace.IsHovered())
		{
			if(Game.SaveData_World.CanTriggerEnding())
			{
				// The tooltip follows the mouse plus the shared offset and is shown again on each
				// Process call while the button is hovered.
				SpaceshipInterior.Tooltip.Show(Tr("SPACESHIP_MENU_LAUNCH_TOOLTIP_READY"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
			}
			else
			{
				SpaceshipInterior.Tooltip.Show(Tr("SPACESHIP_MENU_LAUNCH_TOOLTIP_NOT_READY").Replace("%1", Game.SaveData_World.GetRestoredElementCount().ToString()), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
			}
		}
		
	}

}
