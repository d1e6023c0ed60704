/*
 * A Godot button that stands for one saved world in the world-select list. Init must run first: it
 * resolves child nodes, maps eight NPC type names to an icon slot and to repaired-ship and pilot
 * textures, and either hooks the press signal or disables the button. SetWorld then stores the
 * world, fills the name, last-played and planet picture, and refreshes the status icons from the
 * world's NPC states. Pressing routes into loading according to UI.FrontEndFlow, the delete button
 * hands the world to a confirmation page, and Process shows tooltips for hovered icons.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft
{
    public partial class WorldButton : Button
    {
        /// <summary>
        /// Keys are NPC type names as stored in save data; all three maps get the same eight keys
        /// in Init, so a key found here is also present in the texture maps read in
        /// UpdateWorldStatusIcons.
        /// </summary>
        private Dictionary<string, TextureRect> NPCTypeNameToTextureRect = new Dictionary<string, TextureRect>();
        private Dictionary<string, Texture2D> NPCTypeNameToPilotTexture = new Dictionary<string, Texture2D>();
        private Dictionary<string, Texture2D> NPCTypeNameToSpaceshipTexture = new Dictionary<string, Texture2D>();

        public SaveData_World World { get; private set; } = null;

        private TextureRect TextureRectMostRecent;
        private LocalizedLabel LabelName;
        private LocalizedLabel LabelTimePlayed;
        private TextureButton TextureButtonDelete;
        private TextureRect TextureRectNoEnemies;
        private TextureRect TextureRectMode;
        private TextureRect TextureRectPlayerShip;

        public void Init(bool allowClicking)
        {
            TextureRectMostRecent = GetNode<TextureRect>("TextureRectMostRecent");
            LabelName = GetNode<LocalizedLabel>("LabelName").Init();
            LabelTimePlayed = GetNode<LocalizedLabel>("LabelTimePlayed").Init();
            // The delete button is optional in the scene, so it is fetched with GetNodeOrNull and
            // null-checked again in Process.
            TextureButtonDelete = GetNodeOrNull<TextureButton>("TextureButtonDelete");
            if (TextureButtonDelete != null) TextureButtonDelete.Pressed += OnDeleteButtonPressed;
            HBoxContainer hbox = GetNode<HBoxContainer>("HBoxContainer");
            TextureRectMode = hbox.GetNode<TextureRect>("TextureRectMode");
            TextureRectNoEnemies = hbox.GetNode<TextureRect>("TextureRectNoEnemies");
            TextureRectPlayerShip = hbox.GetNode<TextureRect>("TextureRectPlayerShip");

            NPCTypeNameToTextureRect["Slug NPC"] = hbox.GetNode<TextureRect>("TextureRectShip2");
            NPCTypeNameToTextureRect["Robot NPC"] = hbox.GetNode<TextureRect>("TextureRectShip3");
            NPCTypeNameToTextureRect["Fire NPC"] = hbox.GetNode<TextureRect>("TextureRectShip4");
            NPCTypeNameToTextureRect["Mushroom NPC"] = hbox.GetNode<TextureRect>("TextureRectShip5");
            NPCTypeNameToTextureRect["Snowman NPC"] = hbox.GetNode<TextureRect>("TextureRectShip6");
            NPCTypeNameToTextureRect["Dog NPC"] = hbox.GetNode<TextureRect>("TextureRectShip7");
            NPCTypeNameToTextureRect["Bee NPC"] = hbox.GetNode<TextureRect>("TextureRectShip8");
            NPCTypeNameToTextureRect["Reaper NPC"] = hbox.GetNode<TextureRect>("TextureRectShip9");


            NPCTypeNameToSpaceshipTexture["Slug NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_2_repair_icon.png");
            NPCTypeNameToSpaceshipTexture["Robot NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_3_repair_icon.png");
            NPCTypeNameToSpaceshipTexture["Fire NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_4_repair_icon.png");
            NPCTypeNameToSpaceshipTexture["Mushroom NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_5_repair_icon.png");
            NPCTypeNameToSpaceshipTexture["Snowman NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_6_repair_icon.png");
            NPCTypeNameToSpaceshipTexture["Dog NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_7_repair_icon.png");
            NPCTypeNameToSpaceshipTexture["Bee NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_8_repair_icon.png");
            NPCTypeNameToSpaceshipTexture["Reaper NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_9_repair_icon.png");


            NPCTypeNameToPilotTexture["Slug NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_2_pilot.png");
            NPCTypeNameToPilotTexture["Robot NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_3_pilot.png");
            NPCTypeNameToPilotTexture["Fire NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_4_pilot.png");
            NPCTypeNameToPilotTexture["Mushroom NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_5_pilot.png");
            NPCTypeNameToPilotTexture["Snowman NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_6_pilot.png");
            NPCTypeNameToPilotTexture["Dog NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_7_pilot.png");
            NPCTypeNameToPilotTexture["Bee NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_8_pilot.png");
            NPCTypeNameToPilotTexture["Reaper NPC"] = GD.Load<Texture2D>("res://Art/Spaceship/spaceship_9_pilot.png");

            // When clicking is not allowed the button is disabled instead of connected, so
            // OnButtonPressed is not reached from the press signal.
            if (allowClicking == true)
            {
                Connect(Button.SignalName.Pressed, new Callable(this, "OnButtonPressed"));
            }
            else
            {
                Disabled = true; // Prevent clicking on the button
            }

            return;
        }

        public void OnLocalizationChanged()
        {
            LabelName.OnLocalizationChanged();
            LabelTimePlayed.OnLocalizationChanged();
            return;
        }

        private void UpdateWorldStatusIcons()
        {
            // The no-enemies and creative icons follow world settings; the player-ship icon and
            // every NPC slot are hidden first, so only NPCs found in this world's state can show.
            TextureRectNoEnemies.Visible = World.EnemySetting == WorldEnemySetting.None;
            TextureRectMode.Visible = World.Mode == WorldMode.Creative;
            TextureRectPlayerShip.Visible = false;
            foreach(TextureRect tr in NPCTypeNameToTextureRect.Values)
            {
                tr.Visible = false;
            }

            if (World != null && World.NPCStates != null)
            {
                foreach (SaveData_NPCState npcState in World.NPCStates)
                {
                    // NPC type names without a slot in the map are skipped.
                    if (NPCTypeNameToTextureRect.ContainsKey(npcState.NPCTypeName) == true)
                    {
                        TextureRect tr = NPCTypeNameToTextureRect[npcState.NPCTypeName];
                        // A repaired ship wins over the pilot: an NPC with a repaired ship and a
                        // star rating shows the ship texture; one with stars but no repair shows
                        // the pilot; one with neither stays hidden.
                        if (npcState.IsShipRepaired == true)
                        {
                            tr.Texture = NPCTypeNameToSpaceshipTexture[npcState.NPCTypeName];
                            tr.Visible = true;
                        }
                        else if (npcState.StarRating > 0)
                        {
                            tr.Texture = NPCTypeNameToPilotTexture[npcState.NPCTypeName];
                            tr.Visible = true;
                        }
                        else
                        {
                            tr.Visible = false;
                        }

                    }
                }
            }

            return;
        }

        public void SetWorld(SaveData_World world)
        {
            World = world;

            // Update UI labels with world data
            LabelName.Text = World.Name;

            // DateTime.MinValue marks a world with no last-played time and leaves the label empty;
            // otherwise the time (HH:mm) goes on the first line and month.day.year on the second.
            if (World.LastPlayedTime != DateTime.MinValue)
            {
                LabelTimePlayed.Text = $"{World.LastPlayedTime:HH:mm}\n{World.LastPlayedTime:MM.dd.yyyy}";
            }
            else
            {
                LabelTimePlayed.Text = "";
            }

            //show player ship
            PlanetType pt;
            // If the planet type is not found, the previous texture stays and an error is logged.
            if (PlanetTypes.GetByBaseName(World.PlanetTypeBaseName, out pt) == true)
            {
                TextureRectMostRecent.Texture = pt.SpaceshipScreenTexture;
            }
            else
            {
                GD.PrintErr("WorldButton: SetWorld - PlanetTypes.GetByBaseName failed for base name: " + World.PlanetTypeBaseName);
            }

            UpdateWorldStatusIcons();
            return;
        }

        public void OnButtonPressed()
        {
            GD.Print("WorldButton: OnButtonPressed - World: " + World.Name);

            // The loading page is shown before branching; in the host-and-play flow it is then
            // replaced by the server settings page.
            Game.UI.SetUIPage(PageId.Loading);

            if (UI.FrontEndFlow == FrontEndFlow.SinglePlayer)
            {
                // World header data is loaded before the session starts so the host session has
                // this world's data.
                Game.LoadWorldHeaderData(World);

                // Start the single player session
                Game.StartHostSession();
            }
            else if (UI.FrontEndFlow == FrontEndFlow.MultiplayerHostAndPlay)
            {
                Game.LoadWorldHeaderData(World);

                // This host will play and create a new multiplayer game, so setup the server settings
                Game.UI.SetUIPage(PageId.ServerSettingsMenu);
            }
            else
            {
                // Any other flow leaves the loading page up and only logs an error.
                GD.PrintErr("WorldButton: OnButtonPressed - FrontEndFlow: " + UI.FrontEndFlow.ToString());
            }

            return;
        }

        /// <summary>
        /// This only passes the world to the confirmation page and switches to it; no deletion
        /// happens here.
        /// </summary>
        public void OnDeleteButtonPressed()
        {
            GD.Print("WorldButton: OnDeleteButtonPressed - World: " + World.Name);

            //go to confirm screen
            DeleteWorldConfirmation.Instance.SetWorldToDelete(World);
            Game.UI.SetUIPage(PageId.DeleteWorldConfirmation);

            return;
        }

        /// <summary>
        /// Called with a frame delta that goes unused; it only calls Tooltip.Show for whichever of
        /// the delete button, no-enemies icon or mode icon is hovered, and nothing here hides the
        /// tooltip.
        /// </summary>
        public void Process(float delta)
        {
            if (TextureButtonDelete != null && TextureButtonDelete.Visible == true)
            {
                if (TextureButtonDelete.IsHovered() == true)
                {
                    SelectWorldMenu.Tooltip.Show(Tr("TOOLTIP_WORLD_BUTTON_DELETE"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                }
            }

            if(TextureRectNoEnemies.Visible == true)
            {
                if(Utils.IsHovered(TextureRectNoEnemies))
                {
                    SelectWorldMenu.Tooltip.Show(Tr("TOOLTIP_WORLD_BUTTON_NO_ENEMIES"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                }
            }

            if (TextureRectMode.Visible == true)
            {
                if (Utils.IsHovered(TextureRectMode))
                {
                    // The tooltip text is chosen by the world's mode, creative or otherwise.
                    if (World.Mode == WorldMode.Creative)
                    {
                        SelectWorldMenu.Tooltip.Show(Tr("TOOLTIP_WORLD_BUTTON_MODE_CREATIVE"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                    }
                    else
                    {
                        SelectWorldMenu.Tooltip.Show(Tr("TOOLTIP_WORLD_BUTTON_MODE_SURVIVAL"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                    }
                }
            }

            return;
        }
    }
}
