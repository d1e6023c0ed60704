/*
 * Draws player avatars and the spaceship on a minimap. Init must run first, because it fills the
 * static node references and creates an RGBA image with one pixel per room, shown through the
 * Rooms texture. Process lazily creates one MinimapAvatar for each roster player and places every
 * marker by its fractional world position. Refresh clears the room image and uploads it.
 */
using Atomcraft;
using Godot;
using System.Collections.Generic;

namespace Atomcraft
{
	public partial class Minimap : Control
	{

		private static readonly Vector2 AVATAR_OFFSET = new Vector2(-30, -30);
		private static readonly Vector2 SHIP_OFFSET = new Vector2(-33, -33);

		private const float BORDER_SCALE_FACTOR = 0.125f;

		/// <summary>
		/// Static, so markers persist across Minimap instances, keyed by player id from
		/// Avatars.Roster.
		/// </summary>
		static Dictionary<int, MinimapAvatar> MinimapAvatars = new Dictionary<int, MinimapAvatar>();

		static TextureRect Border;
		static TextureRect Ship;
		static TextureRect Rooms;

		static Image MapImage;
		static ImageTexture MapTexture;

		public Minimap Init()
		{
			Border = GetNode<TextureRect>("Border");
			Ship = Border.GetNode<TextureRect>("Ship");
			Ship.Visible = false;
			Rooms = Border.GetNode<TextureRect>("Rooms");

			// The zeroed buffer holds 4 bytes per pixel, RoomsWide times RoomsTall times 4, so a
			// 10 by 8 planet starts with 320 transparent bytes.
			MapImage = Image.CreateFromData(ProcGen.CurrentPlanetSettings.RoomsWide, ProcGen.CurrentPlanetSettings.RoomsTall, false, Image.Format.Rgba8, new byte[ProcGen.CurrentPlanetSettings.RoomsWide * ProcGen.CurrentPlanetSettings.RoomsTall * 4]);
			MapTexture = ImageTexture.CreateFromImage(MapImage);
			Rooms.Texture = MapTexture;

			return this;
		}

		public static void Refresh()
		{
			GD.Print($"Minimap->Refresh: Refreshing minimap...");
			MapImage.Fill(Colors.Transparent);
			
			for (int x = 0; x < ProcGen.CurrentPlanetSettings.RoomsWide; x++)
			{
				for (int y = 0; y < ProcGen.CurrentPlanetSettings.RoomsTall; y++)
				{
				}
			}

			// The texture keeps its own copy of the pixels, so changes to MapImage appear only
			// after this Update.
			MapTexture.Update(MapImage);
		}

		public static void Process(float delta)
		{
			foreach (var keyPair in Avatars.Roster)
			{
				var playerID = keyPair.Key;
				var avatar = keyPair.Value;
				MinimapAvatar minimapAvatar = null;

				if (!MinimapAvatars.ContainsKey(playerID))
				{
					minimapAvatar = Prefabs.MinimapAvatar.Instantiate<MinimapAvatar>();
					minimapAvatar.Init();
					minimapAvatar.SetColor(avatar.Settings.SpacesuitColor);
					minimapAvatar.Visible = true;
					MinimapAvatars.Add(playerID, minimapAvatar);
					Border.AddChild(minimapAvatar);
					GD.Print($"Minimap->Process: added minimap avatar for playerId {playerID}");
				}
				else
				{
					minimapAvatar = MinimapAvatars[playerID];
				}

				// Markers are scaled by an eighth of the border size and then shifted by the
				// offset. A fraction of (0.5, 0.25) on an 800 by 400 border gives (50, 12.5), plus
				// (-30, -30), which is (20, -17.5).
				var positionFraction = Boundaries.FractionalPosition(avatar.GlobalPosition);
				minimapAvatar.Position = new Vector2(
					positionFraction.X * Border.Size.X * BORDER_SCALE_FACTOR,
					positionFraction.Y * Border.Size.Y * BORDER_SCALE_FACTOR) + AVATAR_OFFSET;
			}

			// Spaceship
			if (GodotObject.IsInstanceValid(Game.World.Spaceship))
			{
				var positionFraction = Boundaries.FractionalPosition(Game.World.Spaceship.GlobalPosition);
				Ship.Position = new Vector2(
					positionFraction.X * Border.Size.X * BORDER_SCALE_FACTOR,
					positionFraction.Y * Border.Size.Y * BORDER_SCALE_FACTOR) + SHIP_OFFSET;
				Ship.Visible = true;
			}
			else
			{
				// The ship marker hides whenever the spaceship node is missing or freed.
				Ship.Visible = false;
			}
		}
	}
}
