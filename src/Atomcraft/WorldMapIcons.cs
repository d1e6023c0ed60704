/*
 * Builds and updates the icons drawn over a world map: one for the local avatar, one for the
 * player's spaceship and nine NPC spaceship icons, each made from the same prefab and added as a
 * child control. Init must run before any other instance method, because they all dereference the
 * icon fields it fills. Refresh moves icons to the avatar's tile, the spaceship's tile and the
 * tiles stored in saved NPC states. Process rescales the avatar icon for the map zoom and passes
 * each frame on to the spaceship icons. The two toggles flip visibility flags and apply them at
 * once.
 */
using Godot;
using Steamworks;
using System.Collections.Generic;

namespace Atomcraft;

public partial class WorldMapIcons : Control
{
    private WorldMapSpaceshipIcon PlayerIcon;
    private WorldMapSpaceshipIcon PlayerSpaceshipIcon;
    private WorldMapSpaceshipIcon NPC_Spaceship_1_Icon;
    private WorldMapSpaceshipIcon NPC_Spaceship_2_Icon;
    private WorldMapSpaceshipIcon NPC_Spaceship_3_Icon;
    private WorldMapSpaceshipIcon NPC_Spaceship_4_Icon;
    private WorldMapSpaceshipIcon NPC_Spaceship_5_Icon;
    private WorldMapSpaceshipIcon NPC_Spaceship_6_Icon;
    private WorldMapSpaceshipIcon NPC_Spaceship_7_Icon;
    private WorldMapSpaceshipIcon NPC_Spaceship_8_Icon;
    private WorldMapSpaceshipIcon NPC_Spaceship_9_Icon;

    /// <summary>
    /// Holds the player spaceship icon and all nine NPC icons but not the avatar icon, so the ship
    /// toggle and the per-frame loop in Process reach only ships.
    /// </summary>
    private List<WorldMapSpaceshipIcon> SpaceshipIcons = new ();

    /// <summary>
    /// Both flags start true, matching icons that are visible when created.
    /// </summary>
    private bool ShowPlayers = true;
    private bool ShowShips = true;



    /// <summary>
    /// Flips the flag, applies it to the avatar icon only, and returns the new state so a caller
    /// can update a button.
    /// </summary>
    public bool ToggleShowPlayers()
    {
        ShowPlayers = ! ShowPlayers;
        PlayerIcon.Visible = ShowPlayers;
        return ShowPlayers;
    }

    public bool ToggleShowShips()
    {
        ShowShips = ! ShowShips;

        foreach (WorldMapSpaceshipIcon worldMapSpaceshipIcon in SpaceshipIcons)
        {
            // The argument is the inverse of the flag: turning ships off passes true, so every
            // listed icon is hidden.
            worldMapSpaceshipIcon.OverrideAndHide( ! ShowShips );
        }

        return ShowShips;
    }

    /// <summary>
    /// Creates the icons in a fixed order and returns this so creation can be chained. The avatar
    /// icon is the only one given false as the second argument and is kept out of SpaceshipIcons.
    /// Calling Init a second time would add another full set of children and append duplicates to
    /// the list.
    /// </summary>
    public WorldMapIcons Init()
    {
        PlayerIcon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        PlayerIcon.Init( CharacterTypeIndex.Human, false, "res://Art/WorldMapIcons/worldmap_icon_player.png", 0.0f );
        AddChild( PlayerIcon );

        PlayerSpaceshipIcon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        PlayerSpaceshipIcon.Init( CharacterTypeIndex.Human, true, "res://Art/WorldMapIcons/worldmap_icon_spaceship_1.png", 0.5f );
        AddChild( PlayerSpaceshipIcon );
        SpaceshipIcons.Add( PlayerSpaceshipIcon );

        NPC_Spaceship_1_Icon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        NPC_Spaceship_1_Icon.Init( CharacterTypeIndex.Human, true, "res://Art/WorldMapIcons/worldmap_icon_spaceship_1.png", 0.25f );
        AddChild( NPC_Spaceship_1_Icon );
        SpaceshipIcons.Add( NPC_Spaceship_1_Icon );

        NPC_Spaceship_2_Icon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        NPC_Spaceship_2_Icon.Init( CharacterTypeIndex.Slug, true, "res://Art/WorldMapIcons/worldmap_icon_spaceship_2.png", 0.25f );
        AddChild( NPC_Spaceship_2_Icon );
        SpaceshipIcons.Add( NPC_Spaceship_2_Icon );

        NPC_Spaceship_3_Icon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        NPC_Spaceship_3_Icon.Init( CharacterTypeIndex.Robot, true, "res://Art/WorldMapIcons/worldmap_icon_spaceship_3.png", 0.75f );
        AddChild( NPC_Spaceship_3_Icon );
        SpaceshipIcons.Add( NPC_Spaceship_3_Icon );

        NPC_Spaceship_4_Icon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        NPC_Spaceship_4_Icon.Init( CharacterTypeIndex.Fire, true, "res://Art/WorldMapIcons/worldmap_icon_spaceship_4.png", 0.125f );
        AddChild( NPC_Spaceship_4_Icon );
        SpaceshipIcons.Add( NPC_Spaceship_4_Icon );

        NPC_Spaceship_5_Icon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        NPC_Spaceship_5_Icon.Init( CharacterTypeIndex.Mushroom, true, "res://Art/WorldMapIcons/worldmap_icon_spaceship_5.png", 0.25f );
        AddChild( NPC_Spaceship_5_Icon );
        SpaceshipIcons.Add( NPC_Spaceship_5_Icon );

        NPC_Spaceship_6_Icon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        NPC_Spaceship_6_Icon.Init( CharacterTypeIndex.Snowman, true, "res://Art/WorldMapIcons/worldmap_icon_spaceship_6.png", 0.625f );
        AddChild( NPC_Spaceship_6_Icon );
        SpaceshipIcons.Add( NPC_Spaceship_6_Icon );

        NPC_Spaceship_7_Icon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        NPC_Spaceship_7_Icon.Init( CharacterTypeIndex.Dog, true, "res://Art/WorldMapIcons/worldmap_icon_spaceship_7.png", 0.25f );
        AddChild( NPC_Spaceship_7_Icon );
        SpaceshipIcons.Add( NPC_Spaceship_7_Icon );

        NPC_Spaceship_8_Icon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        NPC_Spaceship_8_Icon.Init( CharacterTypeIndex.Bee, true, "res://Art/WorldMapIcons/worldmap_icon_spaceship_8.png", 0.25f );
        AddChild( NPC_Spaceship_8_Icon );
        SpaceshipIcons.Add( NPC_Spaceship_8_Icon );

        NPC_Spaceship_9_Icon = Prefabs.WorldMapSpaceshipIcon.Instantiate<WorldMapSpaceshipIcon>();
        NPC_Spaceship_9_Icon.Init( CharacterTypeIndex.Reaper, true, "res://Art/WorldMapIcons/worldmap_icon_spaceship_9.png", 0.25f );
        AddChild( NPC_Spaceship_9_Icon );
        SpaceshipIcons.Add( NPC_Spaceship_9_Icon );

        return this;
    }

    public void Refresh()
    {
        PlayerIcon.SetTilePosition( Game.LocalAvatar.TilePos );
        PlayerSpaceshipIcon.SetTilePosition( Spaceship.TilePos );
        // Logs the spaceship icon position on every refresh.
        GD.Print( $"Player spaceship icon position on world map: {PlayerSpaceshipIcon.Position} (avatar tile pos: {Spaceship.TilePos})" );

        // Each saved NPC state is matched by its exact type name; names matching no branch are
        // skipped. If two states share a name, the later one in the list sets the final position.
        foreach ( SaveData_NPCState saveData_NPCState in Game.SaveData_World.NPCStates )
        {
            if ( saveData_NPCState.NPCTypeName == "Slug NPC" )
            {
                NPC_Spaceship_2_Icon.SetTilePosition( saveData_NPCState.TilePosition );
            }
            else if ( saveData_NPCState.NPCTypeName == "Robot NPC" )
            {
                NPC_Spaceship_3_Icon.SetTilePosition( saveData_NPCState.TilePosition );
            }
            else if ( saveData_NPCState.NPCTypeName == "Fire NPC" )
            {
                NPC_Spaceship_4_Icon.SetTilePosition( saveData_NPCState.TilePosition );
            }
            else if ( saveData_NPCState.NPCTypeName == "Mushroom NPC" )
            {
                NPC_Spaceship_5_Icon.SetTilePosition( saveData_NPCState.TilePosition );
            }
            else if ( saveData_NPCState.NPCTypeName == "Snowman NPC" )
            {
                NPC_Spaceship_6_Icon.SetTilePosition( saveData_NPCState.TilePosition );
            }
            else if ( saveData_NPCState.NPCTypeName == "Dog NPC" )
            {
                NPC_Spaceship_7_Icon.SetTilePosition( saveData_NPCState.TilePosition );
            }
            else if ( saveData_NPCState.NPCTypeName == "Bee NPC" )
            {
                NPC_Spaceship_8_Icon.SetTilePosition( saveData_NPCState.TilePosition );
            }
            else if ( saveData_NPCState.NPCTypeName == "Reaper NPC" )
            {
                NPC_Spaceship_9_Icon.SetTilePosition( saveData_NPCState.TilePosition );
            }
        }
    }

    /// <summary>
    /// Converts a tile position to map coordinates by removing the visible map offset and then
    /// dividing by 8. For example, tile (100, 40) with an offset of (20, 8) gives (80, 32) and then
    /// (10, 4).
    /// </summary>
    public static Vector2 GetWorldMapPositionFromTilePos( Vector2 tilePos )
    {
        // The offset is cast to Vector2 so that it can be subtracted from the float tile position.
        Vector2 offsettedTilePos = tilePos - (Vector2)WorldMap.VisibleMapPixelOffset;

        return offsettedTilePos / 8.0f;
    }

    public void Process( float delta )
    {
        // Scales the avatar icon inversely to the zoom so that it keeps a steady on-screen size.
        // At zoom 2 the scale is 0.333 on each axis. The avatar icon is scaled here because it is
        // not in SpaceshipIcons and so gets no Process call of its own.
        PlayerIcon.Scale = 0.666f / MapWindow.Zoom * Vector2.One;
        foreach ( WorldMapSpaceshipIcon worldMapSpaceshipIcon in SpaceshipIcons )
        {
            worldMapSpaceshipIcon.Process( delta );
        }
    }
}
