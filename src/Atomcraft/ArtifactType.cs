/*
 * Describes one artifact kind as a plain record of ids, a name, localization keys and a texture.
 * It also defines string constants that name the known artifacts. Nothing here fills or checks the
 * fields.
 */
using Godot;

namespace Atomcraft
{
	public class ArtifactType
	{
		public const string BALLOON_HEAD					= "Balloon Head";
		public const string BUBBLE_HELMET					= "Bubble Helmet";
		public const string COLD_RING						= "Cold Ring";
		public const string CROWN							= "Crown";
		public const string DAY_NIGHT_DISC					= "Day-Night Disc";
		public const string FIRE_BOOTS						= "Fire Boots";
		public const string GROWTH_RING						= "Growth Ring";
		public const string HAPPY_CLOUD						= "Happy Cloud";
		public const string HEAT_RING						= "Heat Ring";
		public const string HOME_STAR						= "Home Star";
		public const string HOVERBOARD						= "Hoverboard";
		public const string ICE_BOOTS						= "Ice Boots";
		public const string MUSICBOX						= "Musicbox";
		public const string PEACE_RING						= "Peace Ring";
		public const string SPIKE_SHOES						= "Spike Shoes";
		public const string UMBRELLA						= "Umbrella";
		public const string WARDING_HELMET					= "Warding Helmet";
		
		/// <summary>
		/// This id and ToolTypeId are plain ints with no range enforced here.
		/// </summary>
		public int					ArtifactTypeId;
		public int					ToolTypeId;
		public string				Name;
		/// <summary>
		/// LocId and ClueLocId are separate keys, so the name text and the clue text are looked up
		/// independently.
		/// </summary>
		public string				LocId;
		public string				ClueLocId;
		public Texture2D			Texture2D;
	}
}
