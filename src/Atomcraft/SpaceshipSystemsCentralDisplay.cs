/*
 * Groups the five part displays of the ship's central view. Init looks up and initializes each
 * part and must run before Refresh. Refresh passes each functional flag from a
 * SpaceshipSystemsState to its matching part.
 */
using MessagePack;
using Godot;

namespace Atomcraft;

public partial class SpaceshipSystemsCentralDisplay : Control
{
	private SpaceshipPartCentralDisplay Cockpit;
	private SpaceshipPartCentralDisplay Crafting;
	private SpaceshipPartCentralDisplay Engines;
	private SpaceshipPartCentralDisplay Navigation;
	private SpaceshipPartCentralDisplay Storage;
	
	public SpaceshipSystemsCentralDisplay Init()
	{
		Cockpit = GetNode<SpaceshipPartCentralDisplay>("Cockpit").Init();
		Crafting = GetNode<SpaceshipPartCentralDisplay>("Crafting").Init();
		Engines = GetNode<SpaceshipPartCentralDisplay>("Engines").Init();
		Navigation = GetNode<SpaceshipPartCentralDisplay>("Navigation").Init();
		Storage = GetNode<SpaceshipPartCentralDisplay>("Storage").Init();
		
		return this;
	}

	public void Refresh(SpaceshipSystemsState systemsState)
	{
		Cockpit.Refresh(systemsState.IsCockpitFunctional);
		Crafting.Refresh(systemsState.IsCraftingFunctional);
		Engines.Refresh(systemsState.IsEngineFunctional);
		Navigation.Refresh(systemsState.IsNavigationFunctional);
		// Storage is always shown as functional, and IsStorageFunctional is ignored.
		Storage.Refresh(true);
	}

	public void Process(float delta)
	{
		
	}
}
