/*
 * Holds the sand world's shared state and advances it once per physics tick. Process moves the
 * clock forward. It then calls Simulate, which applies the queued SimInputs through ApplySimInput
 * and calls Step. Step flags the active chunks and runs every active chunk in four quadrant
 * passes, each pass parallel across chunks. After Simulate, Process drains the laser, particle
 * accelerator, freeze ray and electrolysis queues before CurrentState.Tick is incremented. Tool
 * workers (grab, put, mine, build, editor brushes) edit a SimField together with the acting
 * player's inventory snapshot, and on the local host the changed chunk and inventory are sent out.
 * Battery and power grid counters, time of day, event queues and per-chunk material and radiation
 * caches are static state shared by all of these methods.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Atomcraft {	
	public static partial class Simulation {
		#region CONSTANTS

		/// <summary>
		/// Besides marking empty cells, this value doubles as the "no slot found" result compared
		/// against GetSlotIndexContainingMaterial in PlayerBuildSinglePixel. It is also the "no
		/// material" sentinel in MinePixels. IsBlockedAboveCoords skips every negative id, so EMPTY
		/// and OOB both count as open sky.
		/// </summary>
		public const short EMPTY = -1; // Marks an empty cell
		/// <summary>
		/// CanPlacePixel treats an OOB cell like an empty one and always lets it be replaced.
		/// FindExplosivePixelWithinBlastRadius skips it like EMPTY.
		/// </summary>
		public const short OOB = -2; // Marks cells outside of the simulation

		/// <summary>
		/// Besides the chunk side, this width sets the size of the region sent by
		/// SendRemoteClientUpdate, the Manhattan depth limit of the editor fill tool, the lightning
		/// flash radius and the 1-in-64 acid rain odds. Four times this width is how far
		/// IsBlockedAboveCoords looks upward.
		/// </summary>
		public const int CHUNK_WIDTH = 64; // Width and height of a square simulation chunk

		public const int MAX_WORLD_WIDTH_IN_PIXELS = 6144;
		public const int MAX_WORLD_HEIGHT_IN_PIXELS = 6144;

		/// <summary>
		/// The day runs on a 600 second clock. IsDayTime is true from 150 up to but not including
		/// 549.6, so night covers 549.6 to 600 and 0 to 150, which is 200.4 seconds in all.
		/// </summary>
		public const float SUNRISE = 150.0f;
		public const float SUNSET = SUNRISE + 399.6f;
		public const float DAY_LENGTH_IN_SECONDS = 600.0f; // 10 minutes
		
		private const float DEALS_RESET_INTERVAL = 4200.0f; // 70 minutes

		/// <summary>
		/// Set by RefreshWindowStartOffset to half of AvatarSimulationArea's width and height,
		/// using integer division.
		/// </summary>
		public static Vector2I WindowStartOffset;

		/// <summary>
		/// Set by RefreshWindowDimensions to AvatarSimulationArea's full width and height.
		/// ResizeAvatarSimulationArea refreshes both window fields whenever the area changes.
		/// </summary>
		public static Vector2I WindowDimensions;
		
		/// <summary>
		/// While either the loading or the saving flag is set, Process returns before advancing
		/// time or simulating anything.
		/// </summary>
		public static bool IsWorldLoading { get; private set; } = false;
		public static bool IsWorldSaving { get; private set; } = false;
		
		/// <summary>
		/// Replaced by ResizeAvatarSimulationArea. FlagActiveChunksForAvatar uses it for every
		/// avatar it flags, so all players share one area size.
		/// </summary>
		public static SimulationArea AvatarSimulationArea = new SimulationArea(5, 3);
		
		public static readonly Vector2I DEFAULT_AVATAR_SIMULATION_AREA_CHUNK_SIZE = new Vector2I(5, 3);
		
		public static readonly SimulationArea DEFAULT_AVATAR_SIMULATION_AREA = new SimulationArea(5, 3);
		
		/// <summary>
		/// Used by FlagActiveChunksForSpaceship, and only while IsSpaceshipSimulationAreaActive is
		/// set.
		/// </summary>
		private static SimulationArea SpaceshipSimulationArea = DEFAULT_AVATAR_SIMULATION_AREA;
		
		/// <summary>
		/// Read by FlagActiveChunks on every Step to decide whether chunks around the spaceship are
		/// simulated too.
		/// </summary>
		public static bool IsSpaceshipSimulationAreaActive { get; private set; } = false;
		
		/// <summary>
		/// When set, FlagActiveChunks also activates every chunk whose cached material list
		/// contains the sim loader material.
		/// </summary>
		public static bool IsSimLoaderSimulationAreaActive { get; private set; } = false;
		
		/// <summary>
		/// Capacity of both WorldBuffer and SimInputBuffer. Reset recreates both buffers at this
		/// size.
		/// </summary>
		private const int WORLD_BUFFER_SIZE = 100;

		/// <summary>
		/// Filled by ReceiveSimInput. Simulate applies and then empties it on the next tick, so any
		/// input is applied at most once.
		/// </summary>
		private static List<SimInput> LastSimInputs = new List<SimInput>();

		private const bool IS_RESIMULATING = false;

		// So 60 ticks roughly corresponds to 1 second of game time.
		private const int TICKS_PER_CHECKSUM = 60;
		
		/// <summary>
		/// Inclusive bounds for the random interval re-rolled in Step. That interval is the modulus
		/// SimulateCoords uses to pick which cells average toward ambient temperature on a given
		/// tick.
		/// </summary>
		private const int MIN_TICKS_BETWEEN_AVERAGE_TO_AMBIENT = 10;
		private const int MAX_TICKS_BETWEEN_AVERAGE_TO_AMBIENT = 20;

		#endregion
		
		#region FIELDS

		/**
		 * This is the simulation state that the game is updating every physics tick.
		 */
		public static SimSnapshot CurrentState {
			// Reset swaps in a fresh snapshot. Process always simulates this object, and the event
			// queues and tool workers write into its Field.
			get;
			private set;
		} = new SimSnapshot();
		
		/// <summary>
		/// Reset replaces this snapshot together with CurrentState.
		/// </summary>
		public static SimSnapshot ResimulationState {
			get;
			private set;
		} = new SimSnapshot();

        /**
		 * This is a list of game state snapshots.
		 */
		public static RingBuffer<SimSnapshot> WorldBuffer {
			// A ring of WORLD_BUFFER_SIZE snapshots. Reset recreates it empty.
			get;
			private set;
		} = new RingBuffer<SimSnapshot>(WORLD_BUFFER_SIZE);
		
		/**
		 * This is a collection of player inputs that we then use to resimulate,
		 * This way, if we receive a message from a networked peer minutes afterwards, indicating
		 * that they made modifications, we can resimulate the game state from that point.
		 */
		private static RingBuffer<SimInput> SimInputBuffer = new RingBuffer<SimInput>(WORLD_BUFFER_SIZE);
		
		/// <summary>
		/// Step rebuilds its active chunk list every tick through FlagActiveChunks.
		/// ProcessQuadrantWithParallelFor then indexes that list from several threads at once.
		/// </summary>
		public static SimChunkManager SimChunkManager { get; private set; } = new SimChunkManager();
		
		/// <summary>
		/// Grows as FlagActiveChunksForSimulationArea and FlagActiveChunksForSimLoaderPixels add
		/// planet segment origins. It is only emptied by ResetDirtyPlanetSegmentOrigins; Reset
		/// leaves it alone.
		/// </summary>
		public static HashSet<Vector2I> DirtyPlanetSegmentOrigins { get; private set; } = new HashSet<Vector2I>();
		
		/// <summary>
		/// Only Reset clears this map.
		/// </summary>
		public static Dictionary<Vector2I, bool> HasValidChunkData = new Dictionary<Vector2I, bool>();
		
		/// <summary>
		/// The capped stopwatch is restarted at the very end of Process, so it measures the whole
		/// interval between two simulated ticks. The uncapped one is restarted just before weather
		/// and simulation, so it measures only this tick's work. Both are passed to SimFPSCounter
		/// in seconds.
		/// </summary>
		private static System.Diagnostics.Stopwatch SimulationFPSStopwatchCapped = new System.Diagnostics.Stopwatch();
		private static System.Diagnostics.Stopwatch SimulationFPSStopwatchUncapped = new System.Diagnostics.Stopwatch();

		/// <summary>
		/// Counts down on logged-in clients only; see TICKS_PER_CHECKSUM.
		/// </summary>
		private static int TicksUntilNextChecksum = TICKS_PER_CHECKSUM;
		
		/// <summary>
		/// Modulus for both the re-roll test in Step and the per-cell ambient averaging hash in
		/// SimulateCoords. It starts at 10 and is later rolled between 10 and 20.
		/// </summary>
		private static int TicksToNextAverageToAmbientTemperature = MIN_TICKS_BETWEEN_AVERAGE_TO_AMBIENT;
		
		/// <summary>
		/// Accumulates every processed delta in seconds. LoadSessionTime sets it from a saved whole
		/// number of seconds.
		/// </summary>
		public static float SessionTime { get; private set; }
		
		/// <summary>
		/// Kept within [0, 600): Process subtracts a full day once it reaches
		/// DAY_LENGTH_IN_SECONDS.
		/// </summary>
		public static float TimeOfDay = SUNRISE; // In seconds
		
		/// <summary>
		/// For example, a TimeOfDay of 300 gives 0.5, and sunrise at 150 gives 0.25.
		/// </summary>
		public static float FracOfDay => TimeOfDay / DAY_LENGTH_IN_SECONDS;

		public static bool IsDayTime => TimeOfDay >= SUNRISE && TimeOfDay < SUNSET;
		
		private static List<IStatusEffect> ActiveStatusEffects = new List<IStatusEffect>();
		
		public static void SetIsWorldLoading(bool isLoading) {
			IsWorldLoading = isLoading;
		}
		
		public static void SetIsWorldSaving(bool isSaving) {
			IsWorldSaving = isSaving;
		}
		
		/// <summary>
		/// Replaces the area and then recomputes WindowStartOffset and WindowDimensions from it.
		/// Setting AvatarSimulationArea directly instead leaves both window fields describing the
		/// old size.
		/// </summary>
		public static void ResizeAvatarSimulationArea(int width, int height) {
			AvatarSimulationArea = new SimulationArea(width, height);
		
			RefreshWindowStartOffset();
			RefreshWindowDimensions();
		}
		
		public static void SetSpaceshipSimulationAreaActive(bool isActive) {
			IsSpaceshipSimulationAreaActive = isActive;
		}
		
		public static void SetSimLoaderSimulationAreaActive(bool isActive) {
			IsSimLoaderSimulationAreaActive = isActive;
		}
		
		/// <summary>
		/// With no current state the world size is 0 by 0, which makes OutOfBounds true for every
		/// coordinate.
		/// </summary>
		public static int WorldWidth => CurrentState == null ? 0 : CurrentState.Field.Width;
		public static int WorldHeight => CurrentState == null ? 0 : CurrentState.Field.Height;
		public static Vector2I WorldSize => new Vector2I(WorldWidth, WorldHeight);
		
		/// <summary>
		/// One more than the LaserRecharge upgrade level, doubled. Level 0 gives 2, so
		/// ElectricityRechargeRate is 40 per second; level 3 gives 8, or 160 per second.
		/// </summary>
		public static int ElectricityRechargeLevel => (Utils.GetUpgradeLevelOrDefault("LaserRecharge", 0) + 1) * 2;
		
		/// <summary>
		/// ElectricityCapacity is 600 times this level. At level 0 the capacity is 0, so every
		/// clamp pins the charge to 0 and TrySpendElectricity fails for any positive amount unless
		/// Cheats.Energy is on.
		/// </summary>
		public static int ElectricityCapacityLevel => Utils.GetUpgradeLevelOrDefault("ElectricCapacity", 0);
		
		/// <summary>
		/// Sets the charge as given, without clamping. A value above capacity stands until the next
		/// recharge, add or spend clamps it.
		/// </summary>
		public static void SetElectricityCurrentCharge(float charge) {
			ElectricityCurrentCharge = charge;
		}
		
		public static float ElectricityCurrentCharge { get; private set; } = 0.0f;

		private static float ElectricityRechargeRate => 20.0f * ElectricityRechargeLevel;

		public static float ElectricityCapacity => DAY_LENGTH_IN_SECONDS * ElectricityCapacityLevel;
		
		public static float ElectricityChargeFrac => ElectricityCurrentCharge / ElectricityCapacity;
		
		/// <summary>
		/// This input counter and the battery output counters below are zeroed by
		/// ResetElectricityForFrame.
		/// </summary>
		public static float ElectricityInputThisFrame { get; private set; }
		
		public static float ElectricityOutputThisFrame { get; private set; }
		
		public static float ElectricityAttemptedOutputThisFrame { get; private set; }
		
		/// <summary>
		/// Energy added to the grid since the last ResetPowerGridForFrame. Reset turns it into
		/// PowerGridChargeThisFrame, the amount consumers may spend.
		/// </summary>
		public static float PowerGridInputThisFrame { get; private set; }
		
		/// <summary>
		/// The only grid amount that can be spent. It is overwritten at every reset, so grid energy
		/// left unspent does not carry over to the following frame.
		/// </summary>
		public static float PowerGridChargeThisFrame { get; private set; }
		
		public static float PowerGridOutputThisFrame { get; private set; }
		
		public static float PowerGridAttemptedOutputThisFrame { get; private set; }
		
		/// <summary>
		/// A negative amount can lower the input, but never below zero.
		/// </summary>
		public static void AddElectricityToPowerGrid(float amount) {
			PowerGridInputThisFrame += amount;
			if (PowerGridInputThisFrame < 0.0f) {
				PowerGridInputThisFrame = 0.0f;
			}
		}
		
		/// <summary>
		/// Producers add input during one frame; the reset moves that total into the spendable
		/// charge and clears the counters. Energy added in one frame is therefore spendable only
		/// after the next reset, until the reset after that.
		/// </summary>
		public static void ResetPowerGridForFrame(float elapsed) {
			PowerGridChargeThisFrame = PowerGridInputThisFrame;
			PowerGridInputThisFrame = 0.0f;
			PowerGridOutputThisFrame = 0.0f;
			PowerGridAttemptedOutputThisFrame = 0.0f;
		}
		
		public static bool HasEnoughElectricityOnPowerGrid(float amount) {
			return PowerGridChargeThisFrame >= amount;
		}
		
		/// <summary>
		/// The attempted amount is counted even when the spend is refused. With Cheats.Energy a
		/// spend always succeeds and the charge is clamped at zero: with a charge of 5, spending 8
		/// records output 8 and leaves 0.
		/// </summary>
		public static bool TrySpendElectricityFromPowerGrid(float amount) {
			PowerGridAttemptedOutputThisFrame += amount;
			
			if (!HasEnoughElectricityOnPowerGrid(amount) && !Cheats.Energy) {
				return false;
			}
			
			PowerGridOutputThisFrame += amount;
			PowerGridChargeThisFrame -= amount;
			PowerGridChargeThisFrame = Mathf.Clamp(PowerGridChargeThisFrame, 0.0f, float.MaxValue);
			return true;
		}
		
		/// <summary>
		/// Set by any successful TrySpendElectricity and cleared by ResetElectricityForFrame.
		/// </summary>
		private static bool IsDischargingElectricity = false;
		
		/// <summary>
		/// Adds rate times elapsed seconds, then clamps. At level 0 (rate 40) a 0.016 second frame
		/// adds 0.64, never going past ElectricityCapacity. With Cheats.Energy the battery is
		/// simply filled.
		/// </summary>
		private static void RechargeElectricity(float elapsed) {
			if (Cheats.Energy) {
				ElectricityCurrentCharge = ElectricityCapacity;
				return;
			}
			
			ElectricityCurrentCharge += ElectricityRechargeRate * elapsed;
			ElectricityCurrentCharge = Mathf.Clamp(ElectricityCurrentCharge, 0.0f, ElectricityCapacity);
		}
		
		/// <summary>
		/// The input is recorded in full even when the clamp to capacity discards part of it.
		/// </summary>
		public static void AddElectricity(float amount) {
			ElectricityInputThisFrame += amount;
			ElectricityCurrentCharge += amount;
			ElectricityCurrentCharge = Mathf.Clamp(ElectricityCurrentCharge, 0.0f, ElectricityCapacity);
		}
		
		public static bool HasEnoughElectricity(float amount) {
			return ElectricityCurrentCharge >= amount;
		}
		
		/// <summary>
		/// Draws from the player's battery, not the grid. As with the grid, the attempted amount is
		/// recorded before the check, and Cheats.Energy lets the spend succeed and clamps the
		/// charge at zero.
		/// </summary>
		public static bool TrySpendElectricity(float amount) {
			ElectricityAttemptedOutputThisFrame += amount;
			
			if (!HasEnoughElectricity(amount) && !Cheats.Energy) {
				return false;
			}
			
			IsDischargingElectricity = true;
			
			ElectricityOutputThisFrame += amount;
			ElectricityCurrentCharge -= amount;
			ElectricityCurrentCharge = Mathf.Clamp(ElectricityCurrentCharge, 0.0f, ElectricityCapacity);
			return true;
		}
		
		/// <summary>
		/// The per-frame counters are zeroed before recharging, so the recharge is never counted as
		/// input for the frame.
		/// </summary>
		public static void ResetElectricityForFrame(float elapsed) {
			ElectricityInputThisFrame = 0.0f;
			ElectricityOutputThisFrame = 0.0f;
			ElectricityAttemptedOutputThisFrame = 0.0f;
			IsDischargingElectricity = false;
			RechargeElectricity(elapsed);
		}
		
		public static void SetTimeToSunrise() {
			TimeOfDay = SUNRISE;
		}
		
		public static void SetTimeToSunset() {
			TimeOfDay = SUNSET;
		}
		
		/// <summary>
		/// Flips between the two sunrise and sunset anchors. Daytime jumps to SUNSET, which is not
		/// daytime, and night jumps to SUNRISE, which is.
		/// </summary>
		public static void ToggleDayNight() {
			if (IsDayTime) {
				SetTimeToSunset();
			} else {
				SetTimeToSunrise();
			}
		}
		
		/// <summary>
		/// The time of day is the saved seconds modulo the day length. For example, 1350 seconds
		/// gives 150, which is exactly sunrise.
		/// </summary>
		public static void LoadSessionTime(int sessionTime) {
			SessionTime = sessionTime;
			TimeOfDay = sessionTime % DAY_LENGTH_IN_SECONDS;
		}
		
		public static float TimeUntilDealsReset {
			get;
			private set;
		}
		
		/// <summary>
		/// Created in Init. Reset, Process and the Start methods below all call into it, so Init
		/// has to run first.
		/// </summary>
		public static Weather Weather {
			get;
			private set;
		}
		
		public static void StartSunny() {
			Weather.StartSunny();
		}
		
		public static void StartRainstorm() {
			Weather.StartRainstorm();
		}
		
		public static void StartSnowstorm() {
			Weather.StartSnowstorm();
		}
		
		public static void StartFoggy() {
			Weather.StartFoggy();
		}
		
		public static void StartFirestorm() {
			Weather.StartFirestorm();
		}
		
		public static void StartAcidRain() {
			Weather.StartAcidRain();
		}

		/// <summary>
		/// Draws a jagged bolt from 250 cells above strikePos down to it, made of 6 to 16 points.
		/// Yellow particles are sprayed along each segment. A radius 2 explosion with heat 1500 is
		/// then applied at the strike, followed by a flash mask one chunk wide, an explosion sound,
		/// half a second of screenshake and one second of screen flash.
		/// </summary>
		public static void StartLightningStrike(Vector2I strikePos) {
			int x = strikePos.X;
			Vector2I topLightningPos = new Vector2I(x, strikePos.Y - 250); // 250 pixels above the strike position
			Vector2I bottomLightningPos = new Vector2I(x, strikePos.Y); // At the strike position
			// GD.RandRange with integer arguments includes both ends, so the bolt has between 5
			// and 15 segments.
			int linePoints = GD.RandRange(5, 15); // Randomize the number of points between top and bottom

			// Create intermediate points between top and bottom
			List<Vector2I> lightningPoints = new List<Vector2I>();
			for (int i = 0; i <= linePoints; i++) {
				// With 5 segments, t takes the values 0, 0.2, ... 1, so the points sit at 250,
				// 200, 150, 100, 50 and 0 cells above the strike.
				float t = (float)i / linePoints; // Interpolation factor (0 = top, 1 = bottom)
				int y = (int)Mathf.Lerp(topLightningPos.Y, bottomLightningPos.Y, t);
				// Casting to int truncates toward zero, so the sideways offset lands between -9
				// and 9 except when the roll is exactly ±10.
				int xOffset = (int)GD.RandRange(-10.0, 10.0); // Randomize x slightly for zigzag effect
				lightningPoints.Add(new Vector2I(x + xOffset, y));
			}

			// Draw lines between the points
			for (int i = 0; i < lightningPoints.Count - 1; i++) {
				Vector2I start = lightningPoints[i];
				Vector2I end = lightningPoints[i + 1];
				// Utils.GetLinePos returns the cells between two zigzag points; cells outside the
				// world are skipped one by one rather than ending the segment.
				List<Vector2I> pixelsToFill = Utils.GetLinePos(start, end);

				// Fill the line with some yellow particles
				foreach (Vector2I pixel in pixelsToFill) {
					if (OutOfBounds(pixel)) {
						continue;
					}
					// A random unit direction scaled to a random speed between 0 and 10, so the
					// sparks fly off in all directions at varied speeds.
					Vector2 dir = new Vector2((float)GD.RandRange(-1.0, 1.0), (float)GD.RandRange(-1.0, 1.0)).Normalized();
					const float speed = 10f;
					dir *= (float)GD.RandRange(0.0, (double)speed);
					const float lifetime = 2;
					GridFX.AddParticle(pixel, dir, Vector2.One * 0.1f, Colors.Yellow, lifetime);
				}
			}

			// Explode
			int explosionRadius = 2;
			short heat = 1500;

			// ApplyExplosion may move the centre and grow the radius if explosive material lies
			// within the blast, so a strike can set off a larger chain.
			ApplyExplosion(CurrentState.Field, strikePos, explosionRadius, false, heat);
			
			// Show a flash
			GridFX.TEST(strikePos);
			
			// Create a flash effect
			GridMaskSettings settings = new GridMaskSettings
			{
				TilePos = strikePos,
				Radius = CHUNK_WIDTH,
				Lifetime = 0.025f,
			};
			GridMasks.AddMask(settings);
			
			// Play a sound effect
			Audio.Play(AudioCueTypes.EXPLOSION);
			
			// Add screenshake
			ScreenshakeManager.Apply(new ScreenshakeSettings
			{
				Duration = 0.5f,
				Intensity = 25.0f,
			});
			
			Gameplay.AddFlashDuration(1.0f);
		}

		/// <summary>
		/// Applies the largest explosion ApplyExplosion allows (radius 96) with the maximum short
		/// heat. It then shows a flash and plays a sound. Two screenshakes follow: a strong four
		/// second one, and a weaker twelve second one that also dislodges static pixels. Finally it
		/// scatters two einsteinium isotopes over the blast area.
		/// </summary>
		public static void TriggerNuke(Vector2I strikePos) {
			int explosionRadius = 96;
			ApplyExplosion(CurrentState.Field, strikePos, explosionRadius, false, short.MaxValue);
			
			// Show a flash
			GridFX.TEST(strikePos);
			
			// Create a flash effect
			GridMaskSettings settings = new GridMaskSettings
			{
				TilePos = strikePos,
				Radius = explosionRadius,
				Lifetime = 0.05f,
			};
			GridMasks.AddMask(settings);
			
			// Play a sound effect
			Audio.Play(AudioCueTypes.EXPLOSION);
			
			// Add screenshake
			ScreenshakeManager.Apply(new ScreenshakeSettings
			{
				Duration = 4.0f,
				Intensity = 200.0f,
			});
			
			Gameplay.AddFlashDuration(3.0f);

			// This second, longer shake runs alongside the first and knocks static pixels loose at
			// 100 per frame.
			ScreenshakeManager.Apply(new ScreenshakeSettings
			{
				Duration = 12.0f,
				Intensity = 20.0f,
				DislodgeStaticPixels = true,
				DislodgePixelsPerFrame = 100.0f,
			});

			short e240 = Materials.ToMaterialTypeId("Einsteinium-240");
			short e256 = Materials.ToMaterialTypeId("Einsteinium-256");
			// RandomSpawnWithinRadius treats its probability as a percentage, so each isotope
			// lands on about 2 percent of the cells within the radius, overwriting whatever is
			// there.
			RandomSpawnWithinRadius(CurrentState.Field, strikePos, explosionRadius, e240, 2, false);
			RandomSpawnWithinRadius(CurrentState.Field, strikePos, explosionRadius, e256, 2, false);
		}
		
		/// <summary>
		/// Queued by ApplySimInput for the Laser command during Simulate, and drained by
		/// DoLaserEvents in Process right after Step. A beam therefore acts on the world as it
		/// stands after that tick's step.
		/// </summary>
		private static List<LaserEvent> LaserEvents = new List<LaserEvent>();
		
		public static void AddLaserEvent(LaserEvent laserEvent) {
			LaserEvents.Add(laserEvent);
		}

		/// <summary>
		/// Each queued beam first pays for itself. A PlayerId of -1 draws from the power grid at
		/// Power units; any other player draws from their battery at Power times Width. For
		/// example, Power 3 and Width 2 cost 6 from a battery but 3 from the grid. Unpaid beams are
		/// dropped. The list is cleared afterwards, so every event fires at most once.
		/// </summary>
		public static void DoLaserEvents() {
			foreach (var laserEvent in LaserEvents) {
				Avatar playerAvatar = Avatars.GetAvatar(laserEvent.PlayerId);
				bool canPerformLaserEvent;

				if (laserEvent.PlayerId == -1) {
					// Check Power Grid Energy
					// Amount = 1 * Power
					canPerformLaserEvent = TrySpendElectricityFromPowerGrid(laserEvent.Power * 1.0f);
				} else {
					// Check Electricity
					// Amount = 1 * Power * Width
					canPerformLaserEvent = TrySpendElectricity(laserEvent.Power * laserEvent.Width  * 1.0f);
				}
				
				if (canPerformLaserEvent) {
					// A width of zero or less still fires a one-line beam.
					int beam_width = laserEvent.Width > 0 ? laserEvent.Width : 1;
					LaserResult laserResult = ShootLaser(playerAvatar, CurrentState.Field, laserEvent.StartX, laserEvent.StartY, laserEvent.EndX, laserEvent.EndY, laserEvent.Power, CurrentState.Tick, false, beam_width);

					// If this is the local host, we need to send a message to all clients, including ourselves
					if (Game.IsLocalHost) {
						// Only a successful beam is broadcast, with the tick just simulated. Beams
						// that start or end outside the world, or have zero length, send nothing.
						if (laserResult.Type == LaserResultType.Success) {
							ServerMsg_Laser.SendMessageToAll(laserResult.StartTilePos, laserResult.EndTilePos, laserResult.Explosion, laserResult.Radius, beam_width, CurrentState.Tick);
						}
					}
				}
			}
			LaserEvents.Clear();
		}
		
		/// <summary>
		/// Filled by ApplySimInput for the ParticleAccelerator command and drained in Process after
		/// DoLaserEvents.
		/// </summary>
		private static List<ParticleAcceleratorEvent> AcceleratorEvents = new List<ParticleAcceleratorEvent>();
		
		public static void AddAcceleratorEvent(ParticleAcceleratorEvent acceleratorEvent) {
			AcceleratorEvents.Add(acceleratorEvent);
		}
		
		/// <summary>
		/// Every accelerator shot costs a flat 16 from the battery, whoever fires it and whatever
		/// its width. When the local host fires, the shot is broadcast without checking the result
		/// of ShootParticleAccelerator.
		/// </summary>
		public static void DoAcceleratorEvents() {
			foreach (var acceleratorEvent in AcceleratorEvents) {
				if (TrySpendElectricity(16.0f)) {
					ShootParticleAccelerator(
						Avatars.GetAvatar(acceleratorEvent.PlayerId), 
						CurrentState.Field, 
						acceleratorEvent.StartX, 
						acceleratorEvent.StartY, 
						acceleratorEvent.EndX, 
						acceleratorEvent.EndY, 
						acceleratorEvent.BeamType, 
						false, 
						CurrentState.Tick
						);

					// If this is the local host, we need to send a message to all clients, including ourselves
					if (Game.IsLocalHost) {
						Vector2I startPos = new Vector2I(acceleratorEvent.StartX, acceleratorEvent.StartY);
						Vector2I endPos = new Vector2I(acceleratorEvent.EndX, acceleratorEvent.EndY);
						ServerMsg_ParticleAccelerator.SendMessageToAll(startPos, endPos, acceleratorEvent.Width, acceleratorEvent.BeamType, CurrentState.Tick);
					}
				}
			}
			AcceleratorEvents.Clear();
		}
		
		private static List<FreezeRayEvent> FreezeRayEvents = new List<FreezeRayEvent>();
		
		public static void AddFreezeRayEvent(FreezeRayEvent freezeRayEvent) {
			FreezeRayEvents.Add(freezeRayEvent);
		}
		
		/// <summary>
		/// Freeze rays cost Power times Width from the battery. The broadcast sends a width of 1
		/// and no explosion, matching the one-line ray ShootFreezeRay traces.
		/// </summary>
		public static void DoFreezeRayEvents() {
			foreach (var freezeRayEvent in FreezeRayEvents) {
				Avatar playerAvatar = Avatars.GetAvatar(freezeRayEvent.PlayerId);
				if (TrySpendElectricity(freezeRayEvent.Power * freezeRayEvent.Width  * 1.0f)) {
					int beamWidth = freezeRayEvent.Width;
					FreezeRayResult laserResult = ShootFreezeRay(playerAvatar, CurrentState.Field, freezeRayEvent.StartX, freezeRayEvent.StartY, freezeRayEvent.EndX, freezeRayEvent.EndY, freezeRayEvent.Power, CurrentState.Tick, false);

					// If this is the local host, we need to send a message to all clients, including ourselves
					if (Game.IsLocalHost) {
						if (laserResult.Type == FreezeRayResultType.Success) {
							ServerMsg_FreezeRay.SendMessageToAll(laserResult.StartTilePos, laserResult.EndTilePos, false, 1, CurrentState.Tick);
						}
					}
				}
			}
			FreezeRayEvents.Clear();
		}

		/// <summary>
		/// Cleared at the start of every Process. It gets the target cell both when an event is
		/// queued and when it is processed, so it can hold duplicates; IsElectrolysisAtPosition
		/// only tests membership, so they do no harm.
		/// </summary>
		private static List<Vector2I> ElectrolysisPositions = new List<Vector2I>();
		
		public static bool IsElectrolysisAtPosition(int x, int y) => ElectrolysisPositions.Contains(new Vector2I(x, y));
		
		private static List<ElectrolysisEvent> ElectrolysisEvents = new List<ElectrolysisEvent>();
		
		public static void AddElectrolysisEvent(ElectrolysisEvent electrolysisEvent) {
			ElectrolysisPositions.Add(new Vector2I(electrolysisEvent.EndX, electrolysisEvent.EndY));
			ElectrolysisEvents.Add(electrolysisEvent);
		}

		/// <summary>
		/// Every electrolysis event costs 0.5, taken from the grid when PlayerId is -1 and from the
		/// battery otherwise. Unpaid events are skipped, and the queue is cleared afterwards.
		/// </summary>
		public static void DoElectrolysisEvents() {
			foreach (var electrolysisEvent in ElectrolysisEvents) {
				bool canPerformElectrolysisEvent;
				
				if (electrolysisEvent.PlayerId == -1) {
					// Check Power Grid Electricity
					canPerformElectrolysisEvent = TrySpendElectricityFromPowerGrid(0.5f);
				} else {
					// Check Electricity
					canPerformElectrolysisEvent = TrySpendElectricity(0.5f);
				}

				if (canPerformElectrolysisEvent) {
					ProcessElectrolysisAtPosition(
						Avatars.GetAvatar(electrolysisEvent.PlayerId), 
						CurrentState.Field,
						electrolysisEvent.StartX, 
						electrolysisEvent.StartY, 
						electrolysisEvent.EndX, 
						electrolysisEvent.EndY, 
						false, 
						CurrentState.Tick
						);
				}
			}
			ElectrolysisEvents.Clear();
		}
		#endregion
		
		#region PUBLIC API
		public static void Shutdown() {
		}
			
		/// <summary>
		/// Must run before Process, Reset or any weather call. It sets the default 5 by 3 avatar
		/// area, which also refreshes the window fields, and creates the weather.
		/// </summary>
		public static void Init() {
			ResizeAvatarSimulationArea(5, 3);
			
			Weather = new Weather();
			Weather.Init();
		}
		
		/// <summary>
		/// Advances the given snapshot in place by calling Step and incrementing its tick until it
		/// reaches targetTick, then returns the same object. Only Step runs here: no queued inputs
		/// or events are applied. A state already at or past the target is returned unchanged after
		/// logging an error.
		/// </summary>
		private static SimSnapshot Resimulate(SimSnapshot state, int targetTick) {
			if (state.Tick >= targetTick) {
				GD.PrintErr("Resimulation error: No need to resimulate, already at or past target tick.");
				return state;
			}
			
			while (state.Tick < targetTick) {
				Step(state);
				state.Tick++;
			}
			
			return state;
		}
		
		/// <summary>
		/// Three grab modes. With grabAllConnected, FloodFillGrab takes the whole connected blob.
		/// With isPrecision, only the target cell is taken and reported as an amount of 1.
		/// Otherwise the centre cell is taken, then every in-bounds cell of a square or circular
		/// mask of radius bulksize. The carry weight is recalculated on every path that can have
		/// grabbed something. In bulk mode the result is Success if any cell was taken, and
		/// otherwise the centre cell's failure type.
		/// </summary>
		public static PlayerGrabResult PlayerGrab(SimField field, SimPlayerSnapshot playerSnapshot, int inventorySlotId, int x, int y, bool isPrecision, bool isSpecific, int bulksize, short specificMaterialTypeId, bool pickUpOnlySolids, bool rectangle, bool grabAllConnected, bool invertSpecificMaterialTypeId) {
			if (grabAllConnected) {
				var floodResult = FloodFillGrab(field, playerSnapshot, inventorySlotId, x, y, isSpecific, pickUpOnlySolids);
				RecalculateWeight(playerSnapshot);
				return floodResult;
			}
			
			var centerResult = PlayerGrabSingleCell(field, playerSnapshot, inventorySlotId, x, y, isSpecific, specificMaterialTypeId, pickUpOnlySolids, invertSpecificMaterialTypeId);
			if (isPrecision) {
				if (centerResult.Type == PlayerGrabResultType.Success) {
					RecalculateWeight(playerSnapshot);
					return new PlayerGrabResult {
						Type = PlayerGrabResultType.Success,
						MaterialIndexToAmount = new Dictionary<short, int> { { centerResult.MaterialTypeId, 1 } }
					};
				}
				return new PlayerGrabResult {
					Type = centerResult.Type,
					MaterialIndexToAmount = new Dictionary<short, int>()
				};
			}
			
			var materialIndexToAmount = new Dictionary<short, int>();
			// The map is seeded with the centre's entry. With isSpecific, the key is the requested
			// id even when the centre grab failed, and the amount is then 0. So a failed bulk grab
			// can still return an entry with a zero count.
			short centerMaterialTypeId = isSpecific ? specificMaterialTypeId : centerResult.MaterialTypeId;
			materialIndexToAmount[centerMaterialTypeId] = centerResult.Type == PlayerGrabResultType.Success ? 1 : 0;
			bool anyPixelPickedUp = centerResult.Type == PlayerGrabResultType.Success;
			
			// Row i of the mask covers world row y + i - bulksize, and its span offsets are
			// relative to x. For example, bulksize 2 covers rows y-2 to y+2. The mask includes the
			// centre cell, but that cell is usually empty by now, so grabbing it again fails
			// harmlessly.
			RowSpan[] rowsArray = rectangle ? SquareMasks.GetMask(bulksize) : CircularMasks.GetMask(bulksize);
			for (int i = 0; i < rowsArray.Length; i++) {
				int worldY = y + i - bulksize;
				RowSpan span = rowsArray[i];
				for (int dx = span.StartX; dx <= span.EndX; dx++) {
					int worldX = x + dx;
					if (OutOfBounds(worldX, worldY)) {
						continue;
					}
					
					var grabResult = PlayerGrabSingleCell(field, playerSnapshot, inventorySlotId, worldX, worldY, isSpecific, specificMaterialTypeId, pickUpOnlySolids, invertSpecificMaterialTypeId);
					if (grabResult.Type == PlayerGrabResultType.Success) {
						if (materialIndexToAmount.ContainsKey(grabResult.MaterialTypeId))
							materialIndexToAmount[grabResult.MaterialTypeId]++;
						else
							materialIndexToAmount[grabResult.MaterialTypeId] = 1;
						
						anyPixelPickedUp = true;
					}
				}
			}
			
			RecalculateWeight(playerSnapshot);
			
			if (anyPixelPickedUp) {
				return new PlayerGrabResult {
					Type = PlayerGrabResultType.Success,
					MaterialIndexToAmount = materialIndexToAmount
				};
			} else {
				return new PlayerGrabResult {
					Type = centerResult.Type,
					MaterialIndexToAmount = materialIndexToAmount
				};
			}
		}
		
		/// <summary>
		/// A breadth-first, 8-way flood from the start cell. It follows neighbours holding the same
		/// raw material id the start cell had, and grabs each one with PlayerGrabSingleCell with no
		/// specific-material filter. Expansion stops at any cell whose grab fails, such as a full
		/// inventory or static material, so a blocked grab also stops the spread through that cell.
		/// The visited set lets cells queued more than once be skipped.
		/// </summary>
		private static PlayerGrabResult FloodFillGrab(SimField field, SimPlayerSnapshot playerSnapshot, int inventorySlotId, int startX, int startY, bool isSpecific, bool pickUpOnlySolids) {
			// An empty start cell fails at once. Any other id becomes the flood's target. Cells
			// grabbed along the way may be reported under a different id, for example through
			// PickUpInto.
			short targetMaterialId = field.Get(startX, startY);
			if (targetMaterialId == EMPTY) {
				return new PlayerGrabResult {
					Type = PlayerGrabResultType.Failed_NoMaterialAtTarget,
					MaterialIndexToAmount = new Dictionary<short, int>()
				};
			}

			var visited = new HashSet<Vector2I>();
			var queue = new Queue<Vector2I>();
			queue.Enqueue(new Vector2I(startX, startY));

			var materialIndexToAmount = new Dictionary<short, int>();
			bool anyPixelPickedUp = false;

			while (queue.Count > 0) {
				var current = queue.Dequeue();
				if (visited.Contains(current))
					continue;
				visited.Add(current);

				var grabResult = PlayerGrabSingleCell(field, playerSnapshot, inventorySlotId, current.X, current.Y, false, targetMaterialId, pickUpOnlySolids, false);
				if (grabResult.Type == PlayerGrabResultType.Success) {
					if (materialIndexToAmount.ContainsKey(grabResult.MaterialTypeId))
						materialIndexToAmount[grabResult.MaterialTypeId]++;
					else
						materialIndexToAmount[grabResult.MaterialTypeId] = 1;

					anyPixelPickedUp = true;

					// Add neighbors (8-way)
					for (int dx = -1; dx <= 1; dx++) {
						for (int dy = -1; dy <= 1; dy++) {
							if (dx == 0 && dy == 0) continue;
							int nx = current.X + dx;
							int ny = current.Y + dy;
							// The neighbour is queued only while it still holds the target id.
							// Cells already grabbed are now EMPTY and are not queued again.
							if (!OutOfBounds(nx, ny) && field.Get(nx, ny) == targetMaterialId) {
								queue.Enqueue(new Vector2I(nx, ny));
							}
						}
					}
				}
			}

			if (anyPixelPickedUp) {
				return new PlayerGrabResult {
					Type = PlayerGrabResultType.Success,
					MaterialIndexToAmount = materialIndexToAmount
				};
			} else {
				return new PlayerGrabResult {
					Type = PlayerGrabResultType.Failed_NoMaterialAtTarget,
					MaterialIndexToAmount = materialIndexToAmount
				};
			}
		}
		
		/// <summary>
		/// Uses the same 8-way breadth-first flood as FloodFillGrab, but each matching cell goes
		/// through PlayerReplaceSingleCell instead. The returned map is never filled, so a success
		/// reports no amounts. A cell whose replacement fails stops the flood there.
		/// </summary>
		private static PlayerGrabResult FloodFillReplace(SimField field, SimPlayerSnapshot playerSnapshot, int inventorySlotId, int startX, int startY, bool isSpecific, bool pickUpOnlySolids, short lastMaterialTypeId, short buildMaterialTypeId) {
			short targetMaterialId = field.Get(startX, startY);
			if (targetMaterialId == EMPTY) {
				return new PlayerGrabResult {
					Type = PlayerGrabResultType.Failed_NoMaterialAtTarget,
					MaterialIndexToAmount = new Dictionary<short, int>()
				};
			}

			var visited = new HashSet<Vector2I>();
			var queue = new Queue<Vector2I>();
			queue.Enqueue(new Vector2I(startX, startY));

			var materialIndexToAmount = new Dictionary<short, int>();
			bool anyPixelReplaced = false;

			while (queue.Count > 0) {
				var current = queue.Dequeue();
				if (visited.Contains(current))
					continue;
				visited.Add(current);

				var replaceResult = PlayerReplaceSingleCell(field, playerSnapshot, inventorySlotId, current.X, current.Y, lastMaterialTypeId, buildMaterialTypeId);
				if (replaceResult == PlayerReplaceResultType.Success) {
					anyPixelReplaced = true;

					// Add neighbors (8-way)
					for (int dx = -1; dx <= 1; dx++) {
						for (int dy = -1; dy <= 1; dy++) {
							if (dx == 0 && dy == 0) continue;
							int nx = current.X + dx;
							int ny = current.Y + dy;
							if (!OutOfBounds(nx, ny) && field.Get(nx, ny) == targetMaterialId) {
								queue.Enqueue(new Vector2I(nx, ny));
							}
						}
					}
				}
			}

			if (anyPixelReplaced) {
				return new PlayerGrabResult {
					Type = PlayerGrabResultType.Success,
					MaterialIndexToAmount = materialIndexToAmount
				};
			} else {
				return new PlayerGrabResult {
					Type = PlayerGrabResultType.Failed_NoMaterialAtTarget,
					MaterialIndexToAmount = materialIndexToAmount
				};
			}
		}
		
		/// <summary>
		/// Floods 8-way into connected EMPTY cells from the start, placing one pixel of the given
		/// material in each. The start cell does not have to be empty: PlayerPutSinglePixel decides
		/// whether it can take the material. Outside creative mode, a put that fails (for example
		/// once the slot runs out) adds no neighbours, so the flood winds down with the inventory.
		/// </summary>
		private static PlayerPutResult FloodFillDrop(SimField field, SimPlayerSnapshot playerSnapshot, int inventorySlotId, int startX, int startY, short lastMaterialTypeIdPut) {
			var visited = new HashSet<Vector2I>();
			var queue = new Queue<Vector2I>();
			queue.Enqueue(new Vector2I(startX, startY));
			int pixelsPlaced = 0;

			// Creative mode uses nothing up, so there the fill stops at a full slot as the HUD draws
			// one instead of filling all the open air it reaches.
			while (queue.Count > 0 && (!Game.IsInCreativeMode || pixelsPlaced < HUDInventorySlot.MAX_DISPLAY_PIXELS)) {
				var current = queue.Dequeue();
				if (visited.Contains(current))
					continue;
				visited.Add(current);

				var putResult = PlayerPutSinglePixel(field, playerSnapshot, inventorySlotId, current.X, current.Y, lastMaterialTypeIdPut);
				if (putResult == PlayerPutResultType.Success) {
					pixelsPlaced++;

					// Add neighbors (8-way)
					for (int dx = -1; dx <= 1; dx++) {
						for (int dy = -1; dy <= 1; dy++) {
							if (dx == 0 && dy == 0) continue;
							int nx = current.X + dx;
							int ny = current.Y + dy;
							if (!OutOfBounds(nx, ny) && field.Get(nx, ny) == EMPTY) {
								queue.Enqueue(new Vector2I(nx, ny));
							}
						}
					}
				}
			}

			// Success means at least one pixel was placed. It does not mean the whole connected
			// space was filled.
			if (pixelsPlaced > 0) {
				return new PlayerPutResult {
					Type = PlayerPutResultType.Success,
					MaterialIndexes = new List<short> { lastMaterialTypeIdPut }
				};
			} else {
				return new PlayerPutResult {
					Type = PlayerPutResultType.Failed_TargetIsOccupied,
					MaterialIndexes = new List<short>()
				};
			}
		}
		
		/// <summary>
		/// Swaps one cell for the build material in three steps. The cell is first mined with
		/// unlimited hardness, so it turns into its mined form. That result is then grabbed into
		/// any inventory slot, which empties the cell. Finally the new pixel is built there. The
		/// order matters: mining first means the inventory receives the mined form, and the grab
		/// leaves an empty cell for PlayerBuildSinglePixel to accept. If the build fails, the cell
		/// stays empty and the grabbed material stays in the inventory.
		/// </summary>
		public static PlayerReplaceResultType PlayerReplaceSingleCell(
			SimField field,
			SimPlayerSnapshot playerSnapshot,
			int inventorySlotId,
			int x,
			int y,
			short lastMaterialTypeId,
			short buildMaterialTypeId) {

			if (x < 0 || x >= WorldWidth || y < 0 || y >= WorldHeight) {
				if (Game.VERBOSE) {
					GD.Print("Coordinates are out of bounds, cannot replace material.");
				}
				return PlayerReplaceResultType.Failed_OutOfBounds;
			}

			short targetMaterialTypeId = field.Get(x, y);

			if (targetMaterialTypeId == EMPTY) {
				if (Game.VERBOSE) {
					GD.Print("No material to replace at the specified cell.");
				}
				return PlayerReplaceResultType.Failed_TargetIsEmpty;
			}

			var targetMaterial = Utils.ToMaterial(targetMaterialTypeId);
			if (targetMaterial == null) {
				if (Game.VERBOSE) {
					GD.Print("Invalid material type ID to replace: " + targetMaterialTypeId);
				}
				return PlayerReplaceResultType.Failed_NoMaterialAtTarget;
			}
			
			// A material with no mining result makes this Mine call fail without changing
			// anything, so the grab below takes the original material instead.
			Mine(field, x, y, int.MaxValue, false, EMPTY);
			
			PlayerGrabSingleCell(field, playerSnapshot, inventorySlotId, x, y, false, EMPTY, false, false);
			if (PlayerBuildSinglePixel(field, playerSnapshot, inventorySlotId, x, y, lastMaterialTypeId, buildMaterialTypeId) != BuildResultType.Success) {
				return PlayerReplaceResultType.Failed_NoMaterialToPutDown;
			}

			return PlayerReplaceResultType.Success;
		}
		
		/// <summary>
		/// Moves one cell's material into the player's inventory. The cell is cleared, and its heat
		/// reset to ambient, only after the inventory accepted the pixel; any failure leaves the
		/// field unchanged. The id added, and returned, can differ from the id in the cell:
		/// PickUpInto, the extinguish setting and OverrideMaterialTypeIdToGrab are applied in that
		/// order.
		/// </summary>
		public static PlayerGrabResultSingle PlayerGrabSingleCell(
			SimField field,
			SimPlayerSnapshot playerSnapshot,
			int inventorySlotId,
			int x,
			int y,
			bool isSpecific,
			short specificMaterialTypeId,
			bool pickUpOnlySolids,
			bool invertSpecificMaterialTypeId
		) {
			if (x < 0 || x >= WorldWidth || y < 0 || y >= WorldHeight) {
				if (Game.VERBOSE) {
					GD.Print("Coordinates are out of bounds, cannot grab material.");
				}
				return new PlayerGrabResultSingle{
					Type = PlayerGrabResultType.Failed_OutOfBounds,
					MaterialTypeId = EMPTY
				};
			}

			short materialIdAtTarget = field.Get(x, y);

			if (materialIdAtTarget == EMPTY) {
				if (Game.VERBOSE) {
					GD.Print("No material to grab at the specified cell.");
				}
				return new PlayerGrabResultSingle{
					Type = PlayerGrabResultType.Failed_NoMaterialAtTarget,
					MaterialTypeId = EMPTY
				};
			}
			
			// Check that the material type ID is valid
			BaseMaterial targetMaterial = Utils.ToMaterial(materialIdAtTarget);
			if (targetMaterial == null) {
				if (Game.VERBOSE) {
					GD.Print("Invalid material type ID to grab: " + materialIdAtTarget);
				}
				return new PlayerGrabResultSingle {
					Type = PlayerGrabResultType.Failed_NoMaterialAtTarget,
					MaterialTypeId = EMPTY
				};
			}
			
			// If the material has a PickUpInto property, we grab the target material type it maps to
			if (targetMaterial.PickUpInto != null) {
				// A material can be picked up as another material. The specific-material test
				// below compares against this mapped id, not the raw cell id.
				materialIdAtTarget = targetMaterial.PickUpInto.Value;
			}
			
			// Burning materials can be grabbed as their extinguished material
			if (Game.DeviceSettings.ExtinguishBurningMaterialsOnPickup) {
				if (targetMaterial.MaterialType.Fire != null) {
					if (targetMaterial.MaterialType.Fire.ExtinguishTargetMaterialName != null) {
						if (Materials.TryGetBaseMaterialId(targetMaterial.MaterialType.Fire.ExtinguishTargetMaterialName, out var materialTypeId)) {
							materialIdAtTarget = materialTypeId;
						}
					}
				}
			}
			
			// If isSpecific is true, we need to check if the material at the target is the required material
			// * When invertSpecificMaterialTypeId is FALSE, we ALLOW GRABS WHEN AREA IS THE SPECIFIC MATERIAL
			// * When invertSpecificMaterialTypeId is TRUE, we ALLOW GRABS WHEN AREA IS NOT THE SPECIFIC MATERIAL
			if (isSpecific && specificMaterialTypeId != EMPTY) {
				// For example, with specific id S and no inversion, only cells mapping to S are
				// grabbed. With inversion, every cell except S is grabbed. An EMPTY specific id
				// turns the filter off in both cases.
				if ((!invertSpecificMaterialTypeId && materialIdAtTarget != specificMaterialTypeId) || (invertSpecificMaterialTypeId && materialIdAtTarget == specificMaterialTypeId)) {
					return new PlayerGrabResultSingle {
						Type = PlayerGrabResultType.Failed_NotSpecificRequiredMaterial,
						MaterialTypeId = EMPTY
					};
				}
			}
			
			// Do not grab static material unless the material allows it
			if (targetMaterial.State == MaterialState.Static && !targetMaterial.CanPickUpStatic) {
				if (Game.VERBOSE) {
					GD.Print("Cannot grab static material.");
				}
				return new PlayerGrabResultSingle {
					Type = PlayerGrabResultType.Failed_CannotPickUpStatic,
					MaterialTypeId = EMPTY
				};
			}
			
			// If only solids may be picked up, skip everything else
			if (pickUpOnlySolids && targetMaterial.State != MaterialState.Solid) {
				if (Game.VERBOSE) {
					GD.Print("Cannot grab non-solid material when only solids can be picked up.");
				}
				return new PlayerGrabResultSingle {
					Type = PlayerGrabResultType.Failed_CannotPickUpNonSolid,
					MaterialTypeId = EMPTY
				};
			}
			
			// The override is applied after the specific, static and solids tests, so those tests
			// see the earlier id while the inventory receives this one.
			if (targetMaterial.OverrideMaterialTypeIdToGrab != null) {
				materialIdAtTarget = targetMaterial.OverrideMaterialTypeIdToGrab.Value;
			}
			
			// Add the material to the player's inventory. If we fail that, cancel the grab
			var result = playerSnapshot.AddMaterialPrioritizingExistingStacks(materialIdAtTarget, 1, inventorySlotId);
			if (result.Type != InventorySlotAddResultType.Success) {
				switch (result.Type) {
				case InventorySlotAddResultType.Failed_InventorySlotFull:
					if (Game.VERBOSE) {
						GD.Print("Inventory is full, cannot grab material.");
					}
					return new PlayerGrabResultSingle {
						Type = PlayerGrabResultType.Failed_InventorySlotFull,
						MaterialTypeId = EMPTY
					};
				case InventorySlotAddResultType.Failed_InventorySlotContainsDifferentMaterial:
					if (Game.VERBOSE) {
						GD.Print("Cannot grab different material from the inventory slot.");
					}
					return new PlayerGrabResultSingle {
						Type = PlayerGrabResultType.Failed_InventorySlotContainsDifferentMaterial,
						MaterialTypeId = EMPTY
					};
				}
			}
			
			// Remove the material from the simulation field
			field.Set(x, y, EMPTY);
			field.SetHeatmapToAmbientValue(x, y);
			
			return new PlayerGrabResultSingle{
				Type = PlayerGrabResultType.Success,
				MaterialTypeId = materialIdAtTarget
			};
		}

		/// <summary>
		/// Places material from a slot in three ways. With dropAll, FloodFillDrop fills the
		/// connected empty space. With isPrecision, one pixel is placed. Otherwise pixels are
		/// placed across a circle of radius bulksize, spreading outward from the centre. An EMPTY
		/// material fails before any of these, with EMPTY as the reported material.
		/// </summary>
		public static PlayerPutResult PlayerPut(SimField field, SimPlayerSnapshot playerSnapshot, int inventorySlotId, int x, int y, short lastMaterialTypeIdPut, bool isPrecision, int bulksize, bool dropAll) {
			if (lastMaterialTypeIdPut == EMPTY) {
				if (Game.VERBOSE) {
					GD.Print("No material to put down.");
				}
				return new PlayerPutResult {
					Type = PlayerPutResultType.Failed_NoMaterialToPutDown,
					MaterialIndexes = new List<short> { EMPTY }
				};
			}

			if (dropAll) {
				var floodResult = FloodFillDrop(field, playerSnapshot, inventorySlotId, x, y, lastMaterialTypeIdPut);
				RecalculateWeight(playerSnapshot);
				return floodResult;
			}
			else if (isPrecision) {
				RecalculateWeight(playerSnapshot);
				PlayerPutResultType result = PlayerPutSinglePixel(field, playerSnapshot, inventorySlotId, x, y, lastMaterialTypeIdPut);
				return new PlayerPutResult {
					Type = result,
					MaterialIndexes = new List<short> { lastMaterialTypeIdPut }
				};
			} else {
				// The bulk result is always Success, whatever the individual puts returned.
				var rowsArray = CircularMasks.GetMask(bulksize);

				// Place pixels outward from the center so that all placed pixels stay connected.
				
				// Gather only the valid points.
				int gridSize = 2 * bulksize + 1;
				bool[] validCells = new bool[gridSize * gridSize];
				for (int i = 0; i < rowsArray.Length; i++) {
					int worldY = y + i - bulksize;
					RowSpan span = rowsArray[i];
					for (int dx = span.StartX; dx <= span.EndX; dx++) {
						int worldX = x + dx;
						if (OutOfBounds(worldX, worldY))
							continue;
						// Local coordinates equal the mask offset plus bulksize. For example, with
						// x=100 and bulksize 2, world x 99 maps to local x 1.
						int localX = worldX - (x - bulksize);
						int localY = worldY - (y - bulksize);
						// A cell is usable when it is inside the circle, inside the world and
						// traversable (empty or not static). Cells outside the circle keep the
						// default false.
						validCells[localY * gridSize + localX] = IsTraversable(field.Get(worldX, worldY));
					}
				}

				// BFS from center, always expanding the shallowest depth first
				bool[] visited = new bool[gridSize * gridSize];
				var queue = new System.Collections.Generic.Queue<(int x, int y)>();
				int cx = bulksize, cy = bulksize;
				int centerIdx = cy * gridSize + cx;
				// If the centre is blocked or outside the world nothing is queued, so nothing is
				// placed even when other cells in the circle are free.
				if (!OutOfBounds(x, y) && validCells[centerIdx]) {
					visited[centerIdx] = true;
					queue.Enqueue((cx, cy));
				}
				// Only 4-way steps, so every placed pixel joins the centre through a chain of
				// edge-adjacent usable cells. Usable cells cut off by static material are never
				// reached.
				ReadOnlySpan<(int, int)> directions = stackalloc (int, int)[] {
					(1, 0), (-1, 0), (0, 1), (0, -1)
				};

				while (queue.Count > 0) {
					var (dx, dy) = queue.Dequeue();
					// Converts local grid coordinates back to world coordinates, the reverse of
					// the mapping above.
					int worldX = x + dx - bulksize;
					int worldY = y + dy - bulksize;
					// The put's result is ignored: a cell that turns out occupied or unaffordable
					// is passed over while the search still expands through it.
					PlayerPutSinglePixel(field, playerSnapshot, inventorySlotId, worldX, worldY, lastMaterialTypeIdPut);

					foreach (var (nx, ny) in directions) {
						int ndx = dx + nx;
						int ndy = dy + ny;
						if (ndx < 0 || ndx >= gridSize || ndy < 0 || ndy >= gridSize)
							continue;
						int nidx = ndy * gridSize + ndx;
						if (visited[nidx] || !validCells[nidx])
							continue;
						visited[nidx] = true;
						queue.Enqueue((ndx, ndy));
					}
				}

				RecalculateWeight(playerSnapshot);
				return new PlayerPutResult {
					Type = PlayerPutResultType.Success,
					MaterialIndexes = new List<short> { lastMaterialTypeIdPut }
				};
			}
		}

		// Helper method to check if a position is valid/traversable
		private static bool IsTraversable(short materialTypeId) {
			if (materialTypeId == EMPTY) {
				return true; // Empty space is traversable
			}

			BaseMaterial material = Materials.TryGetBaseMaterial(materialTypeId);
			return material != null && material.State != MaterialState.Static;
		}
		
		/// <summary>
		/// Decides whether a pixel may overwrite the cell, checking in order. An unknown material
		/// to place always fails, and so does placing the id already in the cell. Empty and OOB
		/// cells always accept, and an unknown existing material is replaced. A material cannot
		/// overwrite the target it evaporates or condenses into. After that the states decide.
		/// allowDisplacementOfSolids is true when building and false when putting by hand. For
		/// example, sand (solid) over water (liquid) passes the solid-over-liquid rule, while water
		/// over sand fails.
		/// </summary>
		private static bool CanPlacePixel(SimPlayerSnapshot simPlayerSnapshot, SimField field, int x, int y, short materialTypeID, bool allowDisplacementOfSolids) {
			// Check if the material can be placed at the position (x, y)
			BaseMaterial materialToBePlaced = Materials.TryGetBaseMaterial(materialTypeID);
			if (materialToBePlaced == null) {
				GD.PrintErr("Invalid material type ID to place: " + materialTypeID);
				return false;
			}
			
			// If the material type ID is the same as the existing one, we cannot place it again
			short existingMaterialTypeId = field.Get(x, y);
			if (materialTypeID == existingMaterialTypeId) {
				return false;
			}
			
			BaseMaterial materialToBePlacedAux = Utils.ToMaterial(materialTypeID);
			BaseMaterial existingMaterial = Utils.ToMaterial(existingMaterialTypeId);
			if (materialToBePlacedAux == null) {
				GD.PrintErr("Invalid material type ID to place (this should never happen): " + materialTypeID);
				return false;
			}
			
			// Empty space or OOB can always be replaced
			if (existingMaterialTypeId == EMPTY || existingMaterialTypeId == OOB) {
				return true;
			}
			
			if (existingMaterial == null) {
				GD.PrintErr("Invalid material type ID to replace (this should never happen): " + existingMaterialTypeId);
				return true;
			}
			
			// Gases cannot replace the materials they can evaporate into
			if (materialToBePlacedAux.Evaporation != null && materialToBePlacedAux.Evaporation.TargetMaterialTypeId == existingMaterialTypeId) {
				return false;
			}
			
			// Solids cannot replace the materials they are a byproduct of
			if (materialToBePlacedAux.Condensation != null && materialToBePlacedAux.Condensation.TargetMaterialTypeId == existingMaterialTypeId) {
				return false;
			}
			
			// Static materials can displace solids when allowed
			if (allowDisplacementOfSolids && materialToBePlaced.State == MaterialState.Static && existingMaterial.State == MaterialState.Solid) {
				return true;
			}
			
			// Static materials can be placed over liquids
			if (materialToBePlaced.State == MaterialState.Static && existingMaterial.State == MaterialState.Liquid) {
				return true;
			}
			
			// Other materials can always overlay a gas
			if (existingMaterial.State == MaterialState.Gas) {
				return true;
			}
			
			// Solids can displace solids when allowed
			if (allowDisplacementOfSolids && materialToBePlaced.State == MaterialState.Solid && existingMaterial.State == MaterialState.Solid) {
				return true;
			}
			
			// Solids can be placed over liquids
			if (materialToBePlaced.State == MaterialState.Solid && existingMaterial.State == MaterialState.Liquid) {
				return true;
			}
			
			// Other materials can always overlay a gas
			if (existingMaterial.State == MaterialState.Gas) {
				return true;
			}
			
			// Liquids can be placed over liquids
			if (materialToBePlaced.State == MaterialState.Liquid && existingMaterial.State == MaterialState.Liquid) {
				return true;
			}
			
			if (existingMaterial.State == MaterialState.Gas) {
				return true;
			}
			
			// Gases can be placed over gases
			if (materialToBePlaced.State == MaterialState.Gas && existingMaterial.State == MaterialState.Gas) {
				return true;
			}
			
			// Everything not listed is refused, for example anything onto static material, a
			// liquid onto a solid, or a solid onto a solid when displacement is off.
			return false;
		}

		/// <summary>
		/// Stamps the brush shape at (x, y) with Put, which does not touch any inventory. A centre
		/// outside the world is rejected outright. Brush cells that fall outside are skipped one at
		/// a time. With overwrite false only empty cells change, except that painting EMPTY always
		/// erases (see Put).
		/// </summary>
		public static void PlayerEditorPaintbrush(SimField field, SimPlayerSnapshot playerSnapshot, int x, int y, EditorBrushSettings editorBrushSettings, short materialTypeId, bool overwrite) {
			// Check if the coordinates are within the field
			if (x < 0 || x >= WorldWidth || y < 0 || y >= WorldHeight) {
				GD.PrintErr("Coordinates are out of bounds, cannot paint material.");
				return;
			}
			
			// Set the material at the specified position
			Span<Vector2I> pixelOffsets = new Span<Vector2I>(new Vector2I[9216]);
			EditorUtils.GetBrushPixelOffsets(pixelOffsets, editorBrushSettings);
			for (int i = 0; i < pixelOffsets.Length; i++) {
				var pixelOffset = pixelOffsets[i];
				int worldX = x + pixelOffset.X;
				int worldY = y + pixelOffset.Y;
				if (OutOfBounds(worldX, worldY)) {
					continue;
				}
				
				Put(field, worldX, worldY, materialTypeId, overwrite);
			}
		}

		/// <summary>
		/// Both endpoints must lie inside the world. EditorUtils.Line writes the stroke's absolute
		/// cells, stamped with the brush, into lineOffsets and returns the new count, so only that
		/// many entries are read.
		/// </summary>
		public static void PlayerEditorLineTool(SimField field, SimPlayerSnapshot playerSnapshot, int startX, int startY, int endX, int endY, EditorBrushSettings editorBrushSettings, short materialTypeId, bool overwrite) {
			// Check if the start and end coordinates are within bounds
			if (startX < 0 || startX >= WorldWidth || startY < 0 || startY >= WorldHeight ||
			    endX < 0 || endX >= WorldWidth || endY < 0 || endY >= WorldHeight) {
				GD.PrintErr("Coordinates are out of bounds, cannot draw line.");
				return;
			}
			
			Span<Vector2I> pixelOffsetsSpan = stackalloc Vector2I[9216];
			EditorUtils.GetBrushPixelOffsets(pixelOffsetsSpan, editorBrushSettings);
			var lineOffsets = new Span<Vector2I>(new Vector2I[9216]);
			int lineLength = 0;
			
			Vector2I start = new Vector2I(startX, startY);
			Vector2I end = new Vector2I(endX, endY);
			lineLength = EditorUtils.Line(start, end, pixelOffsetsSpan, lineOffsets, lineLength, false, 1, null);
			
			// Set the material at the specified positions
			for (int i = 0; i < lineLength; i++) {
				Vector2I point = lineOffsets[i];
				if (OutOfBounds(point.X, point.Y)) {
					continue;
				}
				
				Put(field, point.X, point.Y, materialTypeId, overwrite);
			}
		}
		
		/// <summary>
		/// Normalises the corners to min and max. topLeft actually holds (maxX, minY) and
		/// bottomRight holds (minX, maxY); the four Line calls trace min, (maxX, minY), max, (minX,
		/// maxY) and back to min, appending to one buffer. Filling writes the interior first, and
		/// the outline is stamped over it with the brush afterwards.
		/// </summary>
		public static void PlayerEditorRectangleTool(SimField field, SimPlayerSnapshot playerSnapshot, int startX, int startY, int endX, int endY, EditorBrushSettings editorBrushSettings, short materialTypeId, bool overwrite, bool fill) {
			// Check if the start and end coordinates are within bounds
			if (startX < 0 || startX >= WorldWidth || startY < 0 || startY >= WorldHeight ||
			    endX < 0 || endX >= WorldWidth || endY < 0 || endY >= WorldHeight) {
				GD.PrintErr("Coordinates are out of bounds, cannot draw rectangle.");
				return;
			}
			
			Span<Vector2I> pixelOffsetsSpan = stackalloc Vector2I[9216];
			EditorUtils.GetBrushPixelOffsets(pixelOffsetsSpan, editorBrushSettings);
			var lineOffsets = new Span<Vector2I>(new Vector2I[9216]);
			int lineLength = 0;
			
			Vector2I start = new Vector2I(Math.Min(startX, endX), Math.Min(startY, endY));
			Vector2I end = new Vector2I(Math.Max(startX, endX), Math.Max(startY, endY));
			Vector2I topLeft = new Vector2I(end.X, start.Y);
			Vector2I bottomRight = new Vector2I(start.X, end.Y);

			// A filled rectangle also covers every cell inside the outline.
			if (fill) {
				// The corners were validated above, so every fill cell is inside the world.
				for (int fillY = start.Y; fillY <= end.Y; fillY++) {
					for (int fillX = start.X; fillX <= end.X; fillX++) {
						Put(field, fillX, fillY, materialTypeId, overwrite);
					}
				}
			}

			lineLength = EditorUtils.Line(start, topLeft, pixelOffsetsSpan, lineOffsets, lineLength, false, 1, null);
			lineLength = EditorUtils.Line(topLeft, end, pixelOffsetsSpan, lineOffsets, lineLength, false, 1, null);
			lineLength = EditorUtils.Line(end, bottomRight, pixelOffsetsSpan, lineOffsets, lineLength, false, 1, null);
			lineLength = EditorUtils.Line(bottomRight, start, pixelOffsetsSpan, lineOffsets, lineLength, false, 1, null);
			
			// Set the material at the specified positions
			for (int i = 0; i < lineLength; i++) {
				Vector2I point = lineOffsets[i];
				if (OutOfBounds(point.X, point.Y)) {
					continue;
				}
				
				Put(field, point.X, point.Y, materialTypeId, overwrite);
			}
		}
		
		/// <summary>
		/// The radius is the truncated distance from centre to target. For example, centre (10,10)
		/// and target (13,14) give 5. A fill writes every cell with dx²+dy² at most r². The outline
		/// comes from a midpoint circle walk that stamps the brush at eight symmetric points per
		/// step, then Puts the collected cells.
		/// </summary>
		public static void PlayerEditorCircleTool(SimField field, SimPlayerSnapshot playerSnapshot, int centerX, int centerY, int targetX, int targetY, EditorBrushSettings editorBrushSettings, short materialTypeId, bool overwrite, bool fill) {
			// Check if the start and end coordinates are within bounds
			if (centerX < 0 || centerX >= WorldWidth || centerY < 0 || centerY >= WorldHeight ||
				targetX < 0 || targetX >= WorldWidth || targetY < 0 || targetY >= WorldHeight) {
				GD.PrintErr("Coordinates are out of bounds, cannot draw circle.");
				return;
			}
			
			// Calculate the radius of the circle
			var centerPos = new Vector2(centerX, centerY);
			var targetPos = new Vector2(targetX, targetY);
			int radius = (int)centerPos.DistanceTo(targetPos);

			// A filled circle also covers every cell within the radius.
			if (fill) {
				for (int dy = -radius; dy <= radius; dy++) {
					for (int dx = -radius; dx <= radius; dx++) {
						// Put rejects cells outside the world itself, so fill cells past the edge
						// are skipped even without a bound test here.
						if (dx * dx + dy * dy <= radius * radius) {
							Put(field, centerX + dx, centerY + dy, materialTypeId, overwrite);
						}
					}
				}
			}
			
			// Get the brush pixel offsets for the editor brush settings
			Span<Vector2I> pixelOffsetsSpan = stackalloc Vector2I[9216];
			EditorUtils.GetBrushPixelOffsets(pixelOffsetsSpan, editorBrushSettings);
			var result = new Span<Vector2I>(new Vector2I[9216]);
			int resultLength = 0;
			
			HashSet<Vector2I> segments = new HashSet<Vector2I>();
			Vector2I center = new Vector2I(centerX, centerY);
			int x = radius;
			int y = 0;
			int err = 0;
			
			// Walks one octant from (r,0) until x < y. For r=3 it visits (3,0), (3,1) and (2,2);
			// each point is mirrored into all eight octants.
			while (x >= y) {
				// Calculate the points on the circle perimeter
				resultLength = EditorUtils.Brush(center + new Vector2I(x, y), pixelOffsetsSpan, result, resultLength, segments);
				resultLength = EditorUtils.Brush(center + new Vector2I(y, x), pixelOffsetsSpan, result, resultLength, segments);
				resultLength = EditorUtils.Brush(center + new Vector2I(-y, x), pixelOffsetsSpan, result, resultLength, segments);
				resultLength = EditorUtils.Brush(center + new Vector2I(-x, y), pixelOffsetsSpan, result, resultLength, segments);
				resultLength = EditorUtils.Brush(center + new Vector2I(-x, -y), pixelOffsetsSpan, result, resultLength, segments);
				resultLength = EditorUtils.Brush(center + new Vector2I(-y, -x), pixelOffsetsSpan, result, resultLength, segments);
				resultLength = EditorUtils.Brush(center + new Vector2I(y, -x), pixelOffsetsSpan, result, resultLength, segments);
				resultLength = EditorUtils.Brush(center + new Vector2I(x, -y), pixelOffsetsSpan, result, resultLength, segments);
				
				// Update the circle's bounds
				y++;
				// err accumulates y. Once it reaches x, the walk steps inward by one and removes
				// the new x from err, which keeps the points near the true circle.
				err += y;
				
				// Adjust the bounds to maintain the circle shape
				if (err >= x) {
					x--;
					err -= x;
				}
			}
			for (int i = 0; i < resultLength; i++) {
				Vector2I point = result[i];
				if (OutOfBounds(point.X, point.Y)) {
					continue;
				}
				Put(field, point.X, point.Y, materialTypeId, overwrite);
			}
		}
		
		/// <summary>
		/// Replaces the 4-connected region holding the same id as the clicked cell, including empty
		/// space, with the new material. It uses field.Set directly, so no heat is set and no
		/// inventory is touched. The region is limited to a Manhattan distance of CHUNK_WIDTH from
		/// the click, a diamond of at most 2·64·65+1 = 8321 cells.
		/// </summary>
		public static void PlayerEditorFillTool(SimField field, SimPlayerSnapshot playerSnapshot, int x, int y, short materialTypeId) {
			if (x < 0 || x >= field.Width || y < 0 || y >= field.Height) {
				GD.PrintErr("Coordinates are out of bounds, cannot fill material.");
				return;
			}
			
			short replaceMaterialTypeId = field.Get(x, y);
			
			HashSet<(int, int)> pointsToFill = new HashSet<(int, int)>();
			
			// Do a recursive search to find all points to fill
			FindPointsToFill(field, x, y, x, y, replaceMaterialTypeId, Simulation.CHUNK_WIDTH, pointsToFill);
			
			// Set the material at the specified positions
			foreach (var point in pointsToFill) {
				int worldX = point.Item1;
				int worldY = point.Item2;
				field.Set(worldX, worldY, materialTypeId);
			}
		}

		/// <summary>
		/// A recursive 4-way search. A cell is added when it is inside the field, not yet
		/// collected, holds the replaced id and lies within maxDepth Manhattan steps of the origin.
		/// The set test comes before recursing, so each cell is added once, and recursion depth
		/// grows with region size.
		/// </summary>
		private static void FindPointsToFill(SimField field, int currentX, int currentY, int originX, int originY, short replaceMaterialTypeId, int maxDepth, HashSet<(int, int)> pointsToFill) {
			// Check if the current point is within bounds
			if (currentX < 0 || currentX >= field.Width || currentY < 0 || currentY >= field.Height) {
				return;
			}
			
			// Check if the current point is already in the set
			if (pointsToFill.Contains((currentX, currentY))) {
				return;
			}
			
			// Check if the material at the current point is the same as the replace material
			if (field.Get(currentX, currentY) != replaceMaterialTypeId) {
				return;
			}
			
			// Check if the current point is within the max depth
			if (Math.Abs(currentX - originX) + Math.Abs(currentY - originY) > maxDepth) {
				return;
			}
			
			// Add the current point to the set
			pointsToFill.Add((currentX, currentY));
			
			// Recursively search neighboring points
			FindPointsToFill(field, currentX + 1, currentY, originX, originY, replaceMaterialTypeId, maxDepth, pointsToFill);
			FindPointsToFill(field, currentX - 1, currentY, originX, originY, replaceMaterialTypeId, maxDepth, pointsToFill);
			FindPointsToFill(field, currentX, currentY + 1, originX, originY, replaceMaterialTypeId, maxDepth, pointsToFill);
			FindPointsToFill(field, currentX, currentY - 1, originX, originY, replaceMaterialTypeId, maxDepth, pointsToFill);
		}
		
		/// <summary>
		/// Places one pixel. In creative mode the requested material is placed for free and any
		/// displaced material is dropped. Otherwise the slot must hold exactly that material: one
		/// unit is removed, and a displaced non-empty pixel goes back into the inventory in any
		/// slot. The new pixel is given Utils.GetMaterialPlacementTemperature for its row.
		/// </summary>
		public static PlayerPutResultType PlayerPutSinglePixel(SimField field, SimPlayerSnapshot playerSnapshot, int inventorySlotId, int x, int y, short lastMaterialTypeIdPut) {
			bool isInCreativeMode = Game.IsInCreativeMode;
			
			if (OutOfBounds(x, y)) {
				return PlayerPutResultType.Failed_OutOfBounds;
			}
			
			if (lastMaterialTypeIdPut == EMPTY) {
				if (Game.VERBOSE) {
					GD.Print("No material to put down.");
				}
				return PlayerPutResultType.Failed_NoMaterialToPutDown;
			}
			
			// false forbids pushing out solids; only the hammer's build path allows that.
			if (!CanPlacePixel(playerSnapshot, field, x, y, lastMaterialTypeIdPut, false)) {
				if (Game.VERBOSE) {
					GD.Print("Cell is already occupied, cannot place material.");
				}
				return PlayerPutResultType.Failed_TargetIsOccupied;
			}

			short materialTypeIdInInventory = isInCreativeMode ? lastMaterialTypeIdPut : playerSnapshot.InventorySlots[inventorySlotId].MaterialTypeId;
			if (materialTypeIdInInventory == lastMaterialTypeIdPut) {
				if (!isInCreativeMode) {
					playerSnapshot.RemoveMaterial(inventorySlotId, 1);
					if (Game.VERBOSE) {
						GD.Print("Material removed from inventory: " + materialTypeIdInInventory);
					}
				}
			
				// Check the pixel to be replaced, and add it to the inventory
				if (field.Get(x, y) != EMPTY && !isInCreativeMode) {
					playerSnapshot.AddMaterialPrioritizingExistingStacks(field.Get(x, y), 1, -1);
				}
				
				field.Set(x, y, materialTypeIdInInventory);
				field.SetHeatmap(x, y, Utils.GetMaterialPlacementTemperature(materialTypeIdInInventory, y));

				return PlayerPutResultType.Success;
			}
			
			// Reached when the slot holds a different material, or is empty.
			return PlayerPutResultType.Failed_NoMaterialInInventory;
		}
		
		/// <summary>
		/// Writes a material directly, with no inventory involved, and sets its placement
		/// temperature. When overwrite is false, only empty cells are written.
		/// </summary>
		public static PutResultType Put(SimField field, int x, int y, short materialTypeId, bool overwrite) {
			if (materialTypeId == EMPTY) {
				// Writing EMPTY always overwrites, so erasing never fails inside the world.
				overwrite = true; // If we are putting empty material, we want to overwrite whatever is there.
			}
			
			// Set the material at the specified position
			if (OutOfBounds(x, y)) {
				return PutResultType.Failed_OutOfBounds;
			}
			
			if (!overwrite && field.Get(x, y) != EMPTY) {
				return PutResultType.Failed_TargetIsOccupied;
			}
			
			// Set the material at the specified position
			field.Set(x, y, materialTypeId);
			
			// Set appropriate heatmap value
			field.SetHeatmap(x, y, Utils.GetMaterialPlacementTemperature(materialTypeId, y));
			
			return PutResultType.Success;
		}
		
		/// <summary>
		/// Removes BulkSize units from one slot after four checks. The player must exist, the slot
		/// index must be valid, the slot must hold the stated material, and the amount must be
		/// enough. The first failing check decides the result, and nothing is removed on failure.
		/// </summary>
		public static SpendResultType Spend(SimSnapshot state, SimInput simInput) {
			if (!state.GetPlayerSnapshot(simInput.PlayerID, out var playerSnapshot)) {
				GD.PrintErr("Player snapshot not found for player ID: " + simInput.PlayerID);
				return SpendResultType.Failed_PlayerNotFound;
			}
			
			if (simInput.InventorySlotId < 0 || simInput.InventorySlotId >= playerSnapshot.InventorySlots.Count) {
				GD.PrintErr("Invalid inventory slot ID: " + simInput.InventorySlotId);
				return SpendResultType.Failed_InvalidInventorySlot;
			}
			
			var inventorySlot = playerSnapshot.InventorySlots[simInput.InventorySlotId];
			if (inventorySlot.MaterialTypeId != simInput.MaterialTypeId) {
				GD.PrintErr("Material index does not match the one in the inventory slot.");
				return SpendResultType.Failed_WrongMaterialInInventorySlot;
			}
			
			// Check if the inventory slot has enough material
			if (inventorySlot.Amount < simInput.BulkSize) {
				GD.PrintErr("Not enough material in the inventory slot.");
				return SpendResultType.Failed_InventorySlotInsufficient;
			}
			
			// Remove the specified amount from the inventory slot
			inventorySlot.RemoveMaterial(simInput.BulkSize);
			
			return SpendResultType.Success;
		}

		/// <summary>
		/// Walks a square spiral outward from tilePos, taking at most max_spiral_size steps. It
		/// stops as soon as count pixels have been placed on empty cells. The tile itself is never
		/// tried. The first steps land at offsets (+1,0), (+1,+1), (0,+1), (-1,+1), (-1,0),
		/// (-1,-1), (0,-1), (+1,-1), (+2,-1), and so on.
		/// </summary>
		public static void PutPixels(SimField field, short materialTypeId, int count, int max_spiral_size, Vector2 tilePos) {
			int dy = 1;
			int dx = 0;
			int segment_length = 1;
			int wx = (int)tilePos.X;
			int wy = (int)tilePos.Y;
			int segment_passed = 0;
			for (int nn = 0; nn < max_spiral_size; nn++) {
				wx += dy;
				wy += dx;
				segment_passed += 1;
				if (segment_passed == segment_length) {
					segment_passed = 0;
					// Turns the heading by a quarter turn. The leg length grows by one after every
					// second turn, which yields the 1, 1, 2, 2, 3, 3 leg pattern of a square
					// spiral.
					int temp = dy;
					dy = -dx;
					dx = temp;
					if (dx == 0) {
						segment_length += 1;
					}
				}
				
				// Put without overwrite fails on occupied cells. Those steps use up spiral length
				// but not count.
				if (Put(field, wx, wy, materialTypeId, false) == PutResultType.Success) {
					count--;
					if (count <= 0) {
						// We are done placing the specified amount of pixels
						return;
					}
				}
			}
		}
		
		/// <summary>
		/// Mining first tries to hit an actor near the target: (hardness + 1) × 50 damage, with 8
		/// tiles of padding. If one is hit, no pixel is mined and Success is returned with no
		/// colour. Otherwise it mines the target and then every in-bounds cell of a square or
		/// circular mask. It reports the combined result type, how many mask cells became empty,
		/// and the colour of the material mined most often.
		/// </summary>
		public static MineResult MinePixels(Avatar playerAvatar, SimField field, int hardness, int radius, bool rectangle, Vector2 tilePos, bool isSpecific = false, short specificMaterialTypeId = EMPTY) {
			Dictionary<short, int> materialIndexToAmount = new Dictionary<short, int>();
			
			var mineResultType = MineResultType.Failed_NoMaterialAtTarget;
			int clearedTileCount = 0;

			int x = (int)tilePos.X;
			int y = (int)tilePos.Y;
			
			if (TryDamagingActorAtPosition(playerAvatar, new Vector2(x, y), (hardness + 1) * 50, 8)) {
				return new MineResult {
					Type = MineResultType.Success,
					ClearedTileCount = 0,
					MostPrevalentColor = Colors.Transparent
				};
			}
			
			SinglePixelMineResult singlePixelMineResult = Mine(field, x, y, hardness, isSpecific, specificMaterialTypeId);
			if (singlePixelMineResult.Type == MineResultType.Success) {
				mineResultType = MineResultType.Success;
				// The centre counts toward the material tally but not toward ClearedTileCount.
				materialIndexToAmount[singlePixelMineResult.InputMaterialTypeId] = 1;
			}

			RowSpan[] rowsArray = rectangle ? SquareMasks.GetMask(radius) : CircularMasks.GetMask(radius);
			for (int i = 0; i < rowsArray.Length; i++) {
				var worldY = y + i - radius;
				var rowSpan = rowsArray[i];
				for (int dx = rowSpan.StartX; dx <= rowSpan.EndX; dx++) {
					var worldX = x + dx;
					if (OutOfBounds(worldX, worldY)) {
						continue;
					}
							
					SinglePixelMineResult singlePixelResult = Mine(field, worldX, worldY, hardness, isSpecific, specificMaterialTypeId);
					// Keeps the highest MineResultType value seen across the mask, so the overall
					// type depends on the order in which the enum is declared.
					if (singlePixelResult.Type > mineResultType) {
						mineResultType = singlePixelResult.Type;
					}
					
					if (singlePixelResult.Type == MineResultType.Success) {
						if (materialIndexToAmount.ContainsKey(singlePixelResult.InputMaterialTypeId)) {
							materialIndexToAmount[singlePixelResult.InputMaterialTypeId]++;
						} else {
							materialIndexToAmount[singlePixelResult.InputMaterialTypeId] = 1;
						}
						
						if (singlePixelResult.ClearedTile) {
							clearedTileCount++;
						}
					}
				}
			}
			
			// Get the most prevalent material index
			short mostPrevalentMaterialTypeId = -1;
			if (materialIndexToAmount.Count > 0) {
				int maxAmount = 0;
				foreach (var kvp in materialIndexToAmount) {
					if (kvp.Value > maxAmount) {
						maxAmount = kvp.Value;
						mostPrevalentMaterialTypeId = kvp.Key;
					}
				}
			}
			
			// Get color of most prevalent material
			Color mostPrevalentColor = mostPrevalentMaterialTypeId != -1 ? Utils.ToMaterial(mostPrevalentMaterialTypeId).Color : Colors.Transparent;
			
			return new MineResult() {
				Type = mineResultType,
				ClearedTileCount = clearedTileCount,
				MostPrevalentColor = mostPrevalentColor
			};
		}
		
		/// <summary>
		/// Each tutorial hook acts only when the local profile is at the listed tutorial step and
		/// the subgoal at the listed index is still incomplete. ApplySimInput calls them only with
		/// local feedback enabled, so replays and remote players never advance the tutorial.
		/// </summary>
		private static void TutorialHook_MiningCuprite(PlayerGrabResult playerGrabResult) {
			if (Game.LocalProfile.TutorialStep == 4) {
				if (!TutorialGoal.Subgoals[0].IsComplete) {
					// If we are mining cuprite, we can trigger the tutorial hook
					foreach (var kvp in playerGrabResult.MaterialIndexToAmount) {
						if (kvp.Key == Materials.CUPRITE_POWDER) {
							TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.DrillCuprite);
						}
					}
				}
			}
		}
		
		private static void TutorialHook_MiningHematite(PlayerGrabResult playerGrabResult) {
			if (Game.LocalProfile.TutorialStep == 5) {
				if (!TutorialGoal.Subgoals[0].IsComplete) {
					// If we are mining hematite, we can trigger the tutorial hook
					foreach (var kvp in playerGrabResult.MaterialIndexToAmount) {
						if (kvp.Key == Materials.HEMATITE) {
							TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.DrillHematite);
						}
					}
				}
			}
		}
		
		private static void TutorialHook_FreeDrawWithHammer() {
			if (Game.LocalProfile.TutorialStep == 5) {
				if (!TutorialGoal.Subgoals[3].IsComplete) {
					TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.FreeBuildWithHammer);
				}
			}
		}
		
		private static void TutorialHook_LineDrawWithHammer() {
			if (Game.LocalProfile.TutorialStep == 5) {
				if (!TutorialGoal.Subgoals[4].IsComplete) {
					TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.LineDrawWithHammer);
				}
			}
		}
		
		private static void TutorialHook_DropWood(short materialTypeId) {
			if (Game.LocalProfile.TutorialStep == 4) {
				if (!TutorialGoal.Subgoals[1].IsComplete) {
					// If we are dropping wood, we can trigger the tutorial hook
					if (materialTypeId == Materials.WOOD) {
						TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.DropWood);
					}
				}
			}
		}
		
		private static void TutorialHook_BurnWood(short materialTypeId) {
			if (Game.LocalProfile.TutorialStep == 4) {
				if (!TutorialGoal.Subgoals[2].IsComplete) {
					// If we are burning wood, we can trigger the tutorial hook
					if (materialTypeId == Materials.WOOD) {
						TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.SetWoodOnFire);
					}
				}
			}
		}
		
		/// <summary>
		/// Scans a circle of the given radius and returns the largest Hardness found. Empty,
		/// unknown and out-of-bounds cells are ignored, so an empty area returns 0.
		/// </summary>
		public static int GetHardnessOfHardestPixelInArea(SimField field, int radius, Vector2 tilePos) {
			int x = (int)tilePos.X;
			int y = (int)tilePos.Y;
			
			int maxHardness = 0;
			
			RowSpan[] rowsArray = CircularMasks.GetMask(radius);
			for (int i = 0; i < rowsArray.Length; i++) {
				var worldY = y + i - radius;
				var rowSpan = rowsArray[i];
				for (int dx = rowSpan.StartX; dx <= rowSpan.EndX; dx++) {
					var worldX = x + dx;
					if (OutOfBounds(worldX, worldY)) {
						continue;
					}
					
					short materialIndex = field.Get(worldX, worldY);
					if (materialIndex == EMPTY) {
						continue;
					}
					
					BaseMaterial material = Materials.TryGetBaseMaterial(materialIndex);
					if (material == null) {
						continue;
					}
					
					if (material.Hardness > maxHardness) {
						maxHardness = material.Hardness;
					}
				}
			}
			
			return maxHardness;
		}

		/**
		 * Tries to mine the material at the specified position (x, y).
		 */
		public static SinglePixelMineResult Mine(SimField field, int x, int y, int hardness, bool isSpecific, short specificMaterialTypeId) {
			// Check that the position is within the field
			if (OutOfBounds(x, y)) {
				return new SinglePixelMineResult {
					Type = MineResultType.Failed_OutOfBounds,
					InputMaterialTypeId = EMPTY,
					ClearedTile = false
				};
			}
			
			short materialTypeID = field.Get(x, y);
			if (materialTypeID == EMPTY) {
				return new SinglePixelMineResult {
					Type = MineResultType.Failed_NoMaterialAtTarget,
					InputMaterialTypeId = EMPTY,
					ClearedTile = false
				};
			}
			
			// Filter and sensor pixels carry offset ids; each is mapped back to its block's base
			// id. The specific-material test, the material lookup and the returned
			// InputMaterialTypeId all use that base id.
			if (!BaseMaterial.IsNormal(materialTypeID)) {
				if (BaseMaterial.IsMatchFilterOffset(materialTypeID)) {
					materialTypeID = Materials.MATCH_FILTER;
				}

				if (BaseMaterial.IsNonMatchFilterOffset(materialTypeID)) {
					materialTypeID = Materials.NON_MATCH_FILTER;
				}
				
				if (BaseMaterial.IsSensorOffset(materialTypeID)) {
					materialTypeID = Materials.SENSOR;
				}
			}
			
			if (isSpecific && materialTypeID != specificMaterialTypeId) {
				return new SinglePixelMineResult {
					Type = MineResultType.Failed_NoMaterialAtTarget,
					InputMaterialTypeId = EMPTY,
					ClearedTile = false
				};			
			}
			
			BaseMaterial material = Materials.TryGetBaseMaterial(materialTypeID);
			if (material == null) {
				return new SinglePixelMineResult{
					Type = MineResultType.Failed_NoMaterialAtTarget,
					InputMaterialTypeId = EMPTY,
					ClearedTile = false
				};
			}
			
			// Check that the material has a mining target
			if (!material.MinesInto.HasValue && material.DropTable == null) {
				return new SinglePixelMineResult {
					Type = MineResultType.Failed_MaterialUnmineable,
					InputMaterialTypeId = EMPTY,
					ClearedTile = false
				};
			}
			
			// See if we have enough hardness to mine the material
			if (material.Hardness > hardness) {
				return new SinglePixelMineResult {
					Type = MineResultType.Failed_MaterialTooHard,
					InputMaterialTypeId = EMPTY,
					ClearedTile = false
				};
			}
			
			// Set the material at the specified position to the mined result type ID
			if (material.DropTable != null) {
				// The drop table outranks MinesInto. It is rolled from the cell position. When the
				// roll gives EMPTY, the tile counts as cleared.
				short materialTypeIdToSet = material.DropTable.Roll(x, y);
				field.Set(x, y, materialTypeIdToSet);
				return new SinglePixelMineResult{
					Type = MineResultType.Success,
					InputMaterialTypeId = materialTypeID,
					ClearedTile = materialTypeIdToSet == EMPTY
				};
			} else {
				// Mining changes only the material id; the cell's heat is kept.
				field.Set(x, y, material.MinesInto.Value);
				
				return new SinglePixelMineResult{
					Type = MineResultType.Success,
					InputMaterialTypeId = materialTypeID,
					ClearedTile = material.MinesInto.Value == EMPTY
				};
			}
		}
		
		/// <summary>
		/// Builds one pixel for the hammer. Checks come in order: bounds, a real build material,
		/// CanPlacePixel with solid displacement allowed, and (outside creative) whether the player
		/// still holds lastMaterialTypeId anywhere. Any material already in the cell is grabbed
		/// into the inventory. Creative mode then places for free. Otherwise one unit is taken from
		/// the given slot if it holds lastMaterialTypeId, or from the first slot that does.
		/// </summary>
		public static BuildResultType PlayerBuildSinglePixel(SimField field, SimPlayerSnapshot playerSnapshot, int inventorySlotId, int x, int y, short lastMaterialTypeId, short buildMaterialTypeId) {
			if (OutOfBounds(x, y)) {
				return BuildResultType.Failed_OutOfBounds;
			}

			if (buildMaterialTypeId == EMPTY) {
				if (Game.VERBOSE) {
					GD.Print("No material to put down.");
				}
				return BuildResultType.Failed_NoMaterialToPutDown;
			}
			
			if (!CanPlacePixel(playerSnapshot, field, x, y, buildMaterialTypeId, true)) {
				if (Game.VERBOSE) {
					GD.Print("Cell is already occupied, cannot place material.");
				}
				return BuildResultType.Failed_TargetIsOccupied;
			}
			
			// With none of the material left, the cell is left as it is instead of being picked up.
			if (!Game.IsInCreativeMode && playerSnapshot.GetSlotIndexContainingMaterial(lastMaterialTypeId) == EMPTY) {
				return BuildResultType.Failed_NoMaterialToPutDown;
			}
			
			// Check the pixel to be replaced, and add it to the inventory
			short previousMaterialTypeId = field.Get(x, y);
			if (previousMaterialTypeId != EMPTY) {
				PlayerGrabSingleCell(field, playerSnapshot, inventorySlotId, x, y, false, previousMaterialTypeId, false, false);
			}

			bool isInCreativeMode = Game.IsInCreativeMode;
			if (isInCreativeMode) {
				field.Set(x, y, buildMaterialTypeId);
				field.SetHeatmap(x, y, Utils.GetMaterialPlacementTemperature(buildMaterialTypeId, y));
				return BuildResultType.Success;
			}
			
			// Check if the material type ID in the inventory matches lastMaterialTypeId
			short materialTypeIdInInventory = playerSnapshot.InventorySlots[inventorySlotId].MaterialTypeId;
			if (materialTypeIdInInventory == lastMaterialTypeId) {
				playerSnapshot.RemoveMaterial(inventorySlotId, 1);
				if (Game.VERBOSE) {
					GD.Print("Material removed from inventory: " + materialTypeIdInInventory);
				}
				
				field.Set(x, y, buildMaterialTypeId);
				field.SetHeatmap(x, y, Utils.GetMaterialPlacementTemperature(buildMaterialTypeId, y));
				
				return BuildResultType.Success;
			}
			
			// The slot is looked up again because the given slot may hold something else. EMPTY is
			// the not-found result.
			inventorySlotId = playerSnapshot.GetSlotIndexContainingMaterial(lastMaterialTypeId);
			if (inventorySlotId == EMPTY) {
				if (Game.VERBOSE) {
					GD.Print("No inventory slot contains the last material put down.");
				}
				return BuildResultType.Failed_NoMaterialToPutDown;
			}
			
			// Remove the material from the inventory slot
			playerSnapshot.RemoveMaterial(inventorySlotId, 1);
			
			// Get the material that we are going to replace, and send it to the inventory
			short materialTypeIdToReplace = field.Get(x, y);
			if (materialTypeIdToReplace != EMPTY) {
				playerSnapshot.AddMaterialPrioritizingExistingStacks(materialTypeIdToReplace, 1, -1);
			}
			
			field.Set(x, y, buildMaterialTypeId);
			field.SetHeatmap(x, y, Utils.GetMaterialPlacementTemperature(buildMaterialTypeId, y));
			
			return BuildResultType.Success;
		}
		
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		private struct DisjointSetData
		{
			/// <summary>
			/// Parent links for a union-find over cell indices; an index whose entry equals itself
			/// is a root.
			/// </summary>
			public int[] parent;
		}

		/// <summary>
		/// Path halving: each visited node is pointed at its grandparent while walking up. For
		/// example, with parents [0,0,1,2], finding 3 sets parent[3]=1 and then parent[1]=0, and
		/// returns 0.
		/// </summary>
		private static int FindParent(int x, ref DisjointSetData data)
		{
			while (data.parent[x] != x)
			{
				// Path compression
				data.parent[x] = data.parent[data.parent[x]];
				x = data.parent[x];
			}
			return x;
		}

		/// <summary>
		/// Links a's root under b's root, with no rank or size balancing; calling it twice on the
		/// same pair is a no-op.
		/// </summary>
		private static void UnionSets(int a, int b, ref DisjointSetData data)
		{
			int rootA = FindParent(a, ref data);
			int rootB = FindParent(b, ref data);
			if (rootA != rootB)
			{
				data.parent[rootA] = rootB;
			}
		}

		/// <summary>
		/// Per-pixel scratch arrays shared by every caller. They start at 64 entries and are grown
		/// only by EnsureCapacity, which replaces them with fresh arrays, so their contents do not
		/// survive a resize.
		/// </summary>
		private static Vector2I[] s_validCells = new Vector2I[64];
		private static int[] s_parent = new int[64];
		private static int[] s_localGrid = new int[64];
		private static int[] s_islandRootOf = new int[64];
		private static int[] s_islandCount = new int[64];
		private static int[] s_sortedIndices = new int[64];
		private static short[] s_scratch = new short[64];

		/// <summary>
		/// Grows all the per-pixel arrays together once pixelCount exceeds their length, to at
		/// least double. For example, 100 pixels on arrays of 64 gives 128. The island counter gets
		/// one extra slot. The local grid is sized separately to gridSide², at least doubling as
		/// well.
		/// </summary>
		private static void EnsureCapacity(int pixelCount, int gridSide)
		{
			if (s_validCells.Length < pixelCount)
			{
				int newSize = Math.Max(pixelCount, s_validCells.Length * 2);
				s_validCells = new Vector2I[newSize];
				s_parent = new int[newSize];
				s_islandRootOf = new int[newSize];
				s_islandCount = new int[newSize + 1];
				s_sortedIndices = new int[newSize];
				s_scratch = new short[newSize];
			}
			int gridArea = gridSide * gridSide;
			if (s_localGrid.Length < gridArea)
			{
				s_localGrid = new int[Math.Max(gridArea, s_localGrid.Length * 2)];
			}
		}

		/// <summary>
		/// Acts only on the target cell. A slime there that manages to spawn ends the call right
		/// away, before the broadcast. Otherwise any known material, whatever its state, gains 12
		/// heat and is tried for ignition. The beam is then broadcast from start to target.
		/// </summary>
		public static void ProcessElectrolysisAtPosition(
			Avatar playerAvatar,
			SimField field,
			int startX,
			int startY,
			int endX,
			int endY,
			bool isResimulating,
			int tick
		) {
			// Set electrolysis positions for line visualization
			var startPos = new Vector2I(startX, startY);
			// Added to the positions list here as well as when the event was queued, so replayed
			// events still show their beam.
			var targetPos = new Vector2I(endX, endY);
			ElectrolysisPositions.Add(targetPos);

			// Only the material directly at the target is affected
			int currentX = targetPos.X;
			int currentY = targetPos.Y;
			int currentPos = field.Index(currentX, currentY);
			short materialIndex = field.Get(currentPos);
			BaseMaterial material = Utils.ToMaterial(materialIndex);
			const int HEATMAP_INCREASE_AMOUNT = 2;
			const int HEAT_INCREASE = 6 * HEATMAP_INCREASE_AMOUNT;
			
			if (Materials.IsSlime(materialIndex) && ((SlimeMaterial)(object)material).TrySpawn(currentX, currentY, field)) {
				return;
			}
			
			if (material != null) {
				if (material.State == MaterialState.Solid || material.State == MaterialState.Static) {
					short heatmapValue = field.GetHeatmap(currentPos);
					field.SetHeatmap(currentPos, ShortMath.Add(heatmapValue, (short)HEAT_INCREASE));
					material.TryIgnite(field.Index(currentX, currentY), currentX, currentY, field, tick);
				} else if (material.State == MaterialState.Liquid) {
					short heatmapValue = field.GetHeatmap(currentPos);
					field.SetHeatmap(currentPos, ShortMath.Add(heatmapValue, (short)HEAT_INCREASE));
					material.TryIgnite(field.Index(currentX, currentY), currentX, currentY, field, tick);
				} else if (material.State == MaterialState.Gas) {
					short heatmapValue = field.GetHeatmap(currentPos);
					field.SetHeatmap(currentPos, ShortMath.Add(heatmapValue, (short)HEAT_INCREASE));
					material.TryIgnite(field.Index(currentX, currentY), currentX, currentY, field, tick);
				}
			}
			
			ServerMsg_Electrolyzer.SendMessageToAll(startPos, targetPos, 1, tick);
		}
		
		/// <summary>
		/// Casts a beam of beam_width parallel lines, each stepped like a DDA from source toward
		/// target and beyond. A line stops at an actor (which takes strength × 50 damage), at the
		/// first solid or static pixel, on leaving the world, or after 128 steps. Heat grows with
		/// strength + 1. At strength 2, liquids gain 450, solids and static 900, and gases 18.
		/// Liquids and gases are heated but let the beam pass. Explosion is true when any line hit
		/// something.
		/// </summary>
		public static LaserResult ShootLaser(Avatar playerAvatar, SimField field, int source_x, int source_y, int target_x, int target_y, int strength, int tick, bool isResimulating, int beam_width) {
			int HEAT_INCREASE_WATER = 150 * (strength + 1);  // For liquids
			int HEAT_INCREASE_LAVA = 300 * (strength + 1); // For solids and static materials
			int HEAT_INCREASE_OTHER = 6 * (strength + 1); // For gases

			if (OutOfBounds(source_x, source_y)) {
				return new LaserResult {
					Type = LaserResultType.Failed_OutOfBounds
				};
			}

			if (OutOfBounds(target_x, target_y)) {
				return new LaserResult {
					Type = LaserResultType.Failed_OutOfBounds
				};
			}

			int dx = target_x - source_x;
			int dy = target_y - source_y;
			int steps = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy));
			// A zero-length shot fails as out of bounds and reports the source as both ends.
			if (steps == 0) {
				return new LaserResult {
					Type = LaserResultType.Failed_OutOfBounds,
					StartTilePos = new Vector2I(source_x, source_y),
					EndTilePos = new Vector2I(source_x, source_y),
					Explosion = false,
					Radius = strength
				};
			}

			// Lines are offset across the beam's major axis: sideways for a steep beam, vertically
			// for a flat one.
			bool steepSlope = Mathf.Abs(dy) > Mathf.Abs(dx);
			// Offsets run from -halfWidth to extraPixel. Width 1 gives 0..0, width 2 gives 0..1,
			// width 3 gives -1..1, and width 4 gives -1..2, which is always exactly beam_width
			// lines.
			int halfWidth = (beam_width - 1) / 2;
			int extraPixel = beam_width - 1 - halfWidth;

			bool explosionHappened = false;
		
			// We need to keep track of the end position of the laser beam:
			Vector2I endTilePos = new Vector2I(source_x, source_y);

			for (int offset = -halfWidth; offset <= extraPixel; ++offset) {
				int offsetX = steepSlope ? offset : 0;
				int offsetY = steepSlope ? 0 : offset;

				int startX = source_x + offsetX;
				int startY = source_y + offsetY;
				int endX = target_x + offsetX;
				int endY = target_y + offsetY;

				// Every line uses the shared step count, so all lines advance one cell along the
				// major axis per iteration and stay parallel.
				float xStep = (float)(endX - startX) / steps;
				float yStep = (float)(endY - startY) / steps;

				float x = startX;
				float y = startY;

				bool collided = false;
				bool outOfBounds = false;

				int iterationCount = 0;
				do {
					x += xStep;
					y += yStep;
					++iterationCount;
				
					// Lines do not end at the target: they continue in the same direction until
					// something stops them, and never past 128 steps.
					if (iterationCount > 128) {
						outOfBounds = true;
						endTilePos = new Vector2I((int)x, (int)y);
						break;
					}

					if (OutOfBounds((int)x, (int)y)) {
						outOfBounds = true;
						endTilePos = new Vector2I((int)x, (int)y);
						break;
					}

					if (TryDamagingActorAtPosition(playerAvatar, new Vector2(x, y), strength * 50, 3)) {
						collided = true;
						endTilePos = new Vector2I((int)x, (int)y);
						break;
					}
					
					var materialIndex = field.Get((int)x, (int)y);
					var material = Utils.ToMaterial(materialIndex);
					if (material != null && !material.DoNotBlockLaser) {
						if (material.State == MaterialState.Solid || material.State == MaterialState.Static) {
							short heatmapValue = field.GetHeatmap((int)x, (int)y);
							field.SetHeatmap((int)x, (int)y, ShortMath.Add(heatmapValue, (short)HEAT_INCREASE_LAVA));
							int materialPos = field.Index((int)x, (int)y);
							material.TryIgnite(materialPos, (int)x, (int)y, field, tick);
							collided = true;
							// EndTilePos is overwritten by each line that stops, so the reported
							// end belongs to the last line processed.
							endTilePos = new Vector2I((int)x, (int)y);
						}
						else if (material.State == MaterialState.Liquid) {
							short heatmapValue = field.GetHeatmap((int)x, (int)y);
							field.SetHeatmap((int)x, (int)y, ShortMath.Add(heatmapValue, (short)HEAT_INCREASE_WATER));
						}
						else if (material.State == MaterialState.Gas) {
							short heatmapValue = field.GetHeatmap((int)x, (int)y);
							field.SetHeatmap((int)x, (int)y, ShortMath.Add(heatmapValue, (short)HEAT_INCREASE_OTHER));
						}
					}

				} while (!collided && !outOfBounds);

				if (collided) {
					explosionHappened = true;
				}
			}

			return new LaserResult {
				Type = LaserResultType.Success,
				StartTilePos = new Vector2I(source_x, source_y),
				EndTilePos = endTilePos,
				Explosion = explosionHappened,
				Radius = strength
			};
		}
		
		/// <summary>
		/// Traces four parallel lines at offsets -1..2 across the beam's major axis. Lines never
		/// stop on material: each known material along the way gets TryParticleCollision with the
		/// beam type. Only leaving the world or 128 steps ends a line, and no actors are damaged.
		/// </summary>
		public static ParticleAcceleratorResult ShootParticleAccelerator(Avatar playerAvatar, SimField field, int source_x, int source_y, int target_x, int target_y, ParticleAcceleratorBeamType beamType, bool isResimulating, int tick) {
			if (OutOfBounds(source_x, source_y)) {
				return new ParticleAcceleratorResult {
					Type = ParticleAcceleratorResultType.Failed_OutOfBounds
				};
			}

			if (OutOfBounds(target_x, target_y)) {
				return new ParticleAcceleratorResult {
					Type = ParticleAcceleratorResultType.Failed_OutOfBounds
				};
			}

			int dx = target_x - source_x;
			int dy = target_y - source_y;
			int steps = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy));
			if (steps == 0) {
				return new ParticleAcceleratorResult {
					Type = ParticleAcceleratorResultType.Failed_OutOfBounds,
					StartTilePos = new Vector2I(source_x, source_y),
					EndTilePos = new Vector2I(source_x, source_y)
				};
			}

			bool steepSlope = Mathf.Abs(dy) > Mathf.Abs(dx);
			int halfWidth = 1;
			int extraPixel = 3 - halfWidth;

			// We need to keep track of the end position of the beam:
			Vector2I endTilePos = new Vector2I(source_x, source_y);

			for (int offset = -halfWidth; offset <= extraPixel; ++offset) {
				int offsetX = steepSlope ? offset : 0;
				int offsetY = steepSlope ? 0 : offset;

				int startX = source_x + offsetX;
				int startY = source_y + offsetY;
				int endX = target_x + offsetX;
				int endY = target_y + offsetY;

				float xStep = (float)(endX - startX) / steps;
				float yStep = (float)(endY - startY) / steps;

				float x = startX;
				float y = startY;

				bool outOfBounds = false;

				int iterationCount = 0;
				do {
					x += xStep;
					y += yStep;
					++iterationCount;
				
					if (iterationCount > 128) {
						outOfBounds = true;
						endTilePos = new Vector2I((int)x, (int)y);
						break;
					}

					if (OutOfBounds((int)x, (int)y)) {
						outOfBounds = true;
						endTilePos = new Vector2I((int)x, (int)y);
						break;
					}

					var materialIndex = field.Get((int)x, (int)y);
					var material = Utils.ToMaterial(materialIndex);
					if (material != null) {
						material.TryParticleCollision((int)x, (int)y, field, beamType, tick);
					}
				} while (!outOfBounds);
			}

			return new ParticleAcceleratorResult {
				Type = ParticleAcceleratorResultType.Success,
				StartTilePos = new Vector2I(source_x, source_y),
				EndTilePos = endTilePos
			};
		}
		
		/// <summary>
		/// Traces a single line from source past the target, lowering the heat of each known,
		/// blocking pixel it crosses. The amount is -75·strength for gases, -150·strength for
		/// liquids and -300·strength for solids and static, so strength 2 gives -150, -300 and
		/// -600. No material stops the ray. It ends at an actor (strength × 50 damage), on leaving
		/// the world, or after 128 steps.
		/// </summary>
		public static FreezeRayResult ShootFreezeRay(Avatar playerAvatar, SimField field, int source_x, int source_y, int target_x, int target_y, int strength, int tick, bool isResimulating) {
			int COOL_AMOUNT_STRONG = -75 * strength;  // For Gas
			int COOL_AMOUNT_MEDIUM = -150 * strength;  // For Fluids
			int COOL_AMOUNT_LIGHT = -300 * strength; // For Solids
			
			int iterationCount = 0;

			if (OutOfBounds(source_x, source_y)) {
				return new FreezeRayResult {
					Type = FreezeRayResultType.Failed_OutOfBounds
				};
			}

			if (OutOfBounds(target_x, target_y)) {
				return new FreezeRayResult {
					Type = FreezeRayResultType.Failed_OutOfBounds
				};
			}

			// We need to keep track of the end position of the beam:
			Vector2I endTilePos = new Vector2I(source_x, source_y);

			float x = source_x;
			float y = source_y;

			int dx = target_x - (int)x;
			int dy = target_y - (int)y;
			int steps = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy));
			if (steps == 0) {
				return new FreezeRayResult {
					Type = FreezeRayResultType.Failed_OutOfBounds,
					StartTilePos = new Vector2I(source_x, source_y),
					EndTilePos = endTilePos
				};
			}

			float xStep = (float)dx / steps;
			float yStep = (float)dy / steps;

			bool outOfBounds = false;
			bool collided = false;
			do {
				x += xStep;
				y += yStep;
				++iterationCount;
				
				if (iterationCount > 128) {
					outOfBounds = true;
					endTilePos = new Vector2I((int)x, (int)y);
					break;
				}

				if (OutOfBounds((int)x, (int)y)) {
					outOfBounds = true;
					endTilePos = new Vector2I((int)x, (int)y);
					break;
				}
				
				if (TryDamagingActorAtPosition(playerAvatar, new Vector2(x, y), strength * 50, 3)) {
					collided = true;
					endTilePos = new Vector2I((int)x, (int)y);
					break;
				}

				var materialIndex = field.Get((int)x, (int)y);
				var material = Utils.ToMaterial(materialIndex);
				if (material != null && !material.DoNotBlockLaser) {
					if (material.State == MaterialState.Solid || material.State == MaterialState.Static) {
						short heatmapValue = field.GetHeatmap((int)x, (int)y);
						field.SetHeatmap((int)x, (int)y, (short)(heatmapValue + COOL_AMOUNT_LIGHT));
					}
					else if (material.State == MaterialState.Liquid) {
						short heatmapValue = field.GetHeatmap((int)x, (int)y);
						field.SetHeatmap((int)x, (int)y, (short)(heatmapValue + COOL_AMOUNT_MEDIUM));
					}
					else if (material.State == MaterialState.Gas) {
						short heatmapValue = field.GetHeatmap((int)x, (int)y);
						field.SetHeatmap((int)x, (int)y, (short)(heatmapValue + COOL_AMOUNT_STRONG));
					}
				}
			} while (!collided && !outOfBounds);

			return new FreezeRayResult {
				Type = FreezeRayResultType.Success,
				StartTilePos = new Vector2I(source_x, source_y),
				EndTilePos = endTilePos
			};
		}
		
		/// <summary>
		/// Tile coordinates and the padding are both scaled by 8 to world units before querying the
		/// entity quadtree. Only the first actor found other than the source is damaged, always
		/// with the Laser cause, even when mining calls this.
		/// </summary>
		public static bool TryDamagingActorAtPosition(Avatar source, Vector2 worldPosition, int damageAmount, int paddingTiles) {
			// Check for actors in the way
			float paddingWorld = paddingTiles * 8f;
			var actors = Game.World.Entities.EntityQuadTree.QueryPointHits(worldPosition * 8f, paddingWorld);
			if (actors != null && actors.Count > 0) {
				foreach (var actor in actors) {
					if (actor is Actor && actor != source) {
						(actor as Actor)?.OnDamaged(new DamageEvent(CauseOfHealthChange.Laser, damageAmount));
						return true;
					}
				}
			}
			
			return false;
		}
		
		public static bool OutOfBounds(Vector2I pos) {
			return OutOfBounds(pos.X, pos.Y);
		}
		
		/// <summary>
		/// Depends on the current world size, so every coordinate is out of bounds while the field
		/// is 0 by 0.
		/// </summary>
		public static bool OutOfBounds(int x, int y) {
			return x < 0 || x >= WorldWidth || y < 0 || y >= WorldHeight;
		}

        #endregion
        
        #region External Game State Management APIs

        /// <summary>
        /// Starts a new session's simulation with fresh snapshots, buffers, an empty input queue
        /// and cleared chunk-data flags. Weather is reset in place, so Init must already have run.
        /// The clock, electricity, event queues and chunk caches are not touched here.
        /// </summary>
        public static void Reset() {
			CurrentState = new SimSnapshot();
			ResimulationState = new SimSnapshot();
			WorldBuffer = new RingBuffer<SimSnapshot>(WORLD_BUFFER_SIZE);
			SimInputBuffer = new RingBuffer<SimInput>(WORLD_BUFFER_SIZE);
			Weather.Reset();
			LastSimInputs.Clear();
			HasValidChunkData.Clear();
		}
		
		/**
		 * Networked player brush inputs are propagated, so each player should receive every
		 * other player's inputs. This method is used to receive SimInputs from other players,
		 * as well as our own predicted inputs.
		 */
		public static void ReceiveSimInput(SimInput simInput) {
			// Every input that arrives before the next step is applied on it, in arrival order.
			LastSimInputs.Add(simInput);
		}
		
		/// <summary>
		/// Applies an input to CurrentState right away, outside the tick's input queue and not as a
		/// replay. Laser and other event commands are still only queued until the next Process.
		/// </summary>
		public static void ApplySimInputImmediate(SimInput simInput) {
			ApplySimInput(CurrentState, simInput, false);
		}

		/**
		 * Applies one player input to the state by handing it to the worker for its command.
		 * isResimulating is true when a past step is replayed: the field changes again, but no
		 * feedback is shown and no tutorial step is taken a second time. Results go back the way
		 * the workers above send them: feedback only when the input's player is the local one,
		 * and the changed chunk (plus the inventory, for a remote player) from the local host.
		 */
		private static void ApplySimInput(SimSnapshot state, SimInput simInput, bool isResimulating) {
			SimField field = state.Field;
			bool hasPlayer = state.GetPlayerSnapshot(simInput.PlayerID, out var playerSnapshot);
			bool isLocalPlayer = simInput.PlayerID == Players.LocalPlayerId;
			// Feedback, meaning HUD updates, tutorial hooks and local result messages, needs a
			// local, non-headless host that is not replaying, and the input must come from the
			// local player.
			bool showLocalFeedback = ShouldShowClientFeedback(isResimulating) && isLocalPlayer;

			// Commands made by a player need the player's snapshot; the others act on the field alone.
			bool IsPlayerMissing() {
				if (hasPlayer) {
					return false;
				}
				GD.PrintErr("Simulation: ApplySimInput - player snapshot not found for player ID " + simInput.PlayerID + ", command " + simInput.Command);
				return true;
			}

			// After an inventory-only change: the local player's HUD is refreshed, a remote player
			// gets their inventory from the host.
			void OnInventoryChangedByInput() {
				if (showLocalFeedback) {
					OnInventoryChanged(playerSnapshot, state.Tick);
					Game.Inventory.Update();
					ToolbarHUD.Refresh();
				} else if (Game.IsLocalHost && !isLocalPlayer) {
					// A remote player's inventory lives on the host, so only the host sends it
					// back.
					ServerMsg_Inventory.SendMessage(playerSnapshot, state.Tick, Players.GetConnectionIdFromPlayerId(simInput.PlayerID));
				}
			}

			switch (simInput.Command) {
			case SimCommand.GetMultiple: {
				if (IsPlayerMissing()) {
					break;
				}
				// Custom1 grabs everything connected to the target, Custom2 inverts the specific material.
				PlayerGrabResult result = PlayerGrab(field, playerSnapshot, simInput.InventorySlotId, simInput.X, simInput.Y, simInput.Precision, simInput.Specific, simInput.BulkSize, simInput.MaterialTypeId, false, false, simInput.Custom1, simInput.Custom2);
				if (Game.IsLocalHost) {
					SendRemoteClientUpdate(playerSnapshot, simInput);
				}
				if (showLocalFeedback) {
					Client.Feedback(result, simInput.PlayerID);
				}
				break;
			}
			case SimCommand.PutMultiple: {
				if (IsPlayerMissing()) {
					break;
				}
				// Only creative mode sends the material; otherwise it is whatever the slot holds.
				short materialTypeId = Game.IsInCreativeMode ? simInput.MaterialTypeId : playerSnapshot.GetMaterialIdInSlot(simInput.InventorySlotId);
				// Custom1 (the glove's force) drops everything into the connected empty space.
				PlayerPutResult result = PlayerPut(field, playerSnapshot, simInput.InventorySlotId, simInput.X, simInput.Y, materialTypeId, simInput.Precision, simInput.BulkSize, simInput.Custom1);
				if (Game.IsLocalHost) {
					SendRemoteClientUpdate(playerSnapshot, simInput);
				}
				if (showLocalFeedback) {
					Client.Feedback(result, simInput.PlayerID);
					if (result.Type == PlayerPutResultType.Success) {
						TutorialHook_DropWood(materialTypeId);
					}
				}
				break;
			}
			// The chisel carves the one cell it targets (BulkSize 0), as the drill mines its area.
			case SimCommand.Chisel:
			case SimCommand.Mine: {
				if (IsPlayerMissing()) {
					break;
				}
				// The player's mining hardness comes from the world save, so a player with no save
				// entry cannot mine.
				if (!Game.SaveData_World.GetPlayer(playerSnapshot.PlayerName, out SaveData_Player saveData)) {
					GD.PrintErr("Simulation: ApplySimInput - no save data for player " + playerSnapshot.PlayerName);
					break;
				}
				// BulkSize is the mining radius; precision mines a square.
				var tilePos = new Vector2(simInput.X, simInput.Y);
				MineResult mineResult = MinePixels(Avatars.GetAvatar(simInput.PlayerID), field, saveData.MiningHardness, simInput.BulkSize, simInput.Precision, tilePos, simInput.Specific, simInput.MaterialTypeId);
				// Unlike the other tools, mining feedback is shown for any player's input, not
				// only the local player's.
				if (ShouldShowClientFeedback(isResimulating)) {
					Client.Feedback(mineResult, new Vector2I(simInput.X, simInput.Y), simInput.PlayerID);
				}
				// Unless Custom1 (do not pick up) is set, the drill picks up the solids it leaves.
				if (!simInput.Custom1) {
					// The pickup uses any slot (-1), takes solids only, and uses the same radius
					// and square-or-circle shape as the mining pass, so it collects the powders
					// and drops the drill has just produced.
					PlayerGrabResult grabResult = PlayerGrab(field, playerSnapshot, -1, simInput.X, simInput.Y, false, false, simInput.BulkSize, EMPTY, true, simInput.Precision, false, false);
					if (showLocalFeedback) {
						Client.Feedback(grabResult, simInput.PlayerID);
						TutorialHook_MiningCuprite(grabResult);
						TutorialHook_MiningHematite(grabResult);
					}
				}
				if (Game.IsLocalHost) {
					SendRemoteClientUpdate(playerSnapshot, simInput);
				}
				break;
			}
			case SimCommand.Build: {
				if (IsPlayerMissing()) {
					break;
				}
				// The hammer builds what the slot's material builds into, turned right once per
				// rotation, as the hammer's label shows it.
				short? buildsInto = Utils.ToMaterial(simInput.MaterialTypeId)?.BuildsInto;
				BaseMaterial buildMaterial = buildsInto != null ? Utils.ToMaterial(buildsInto.Value) : null;
				if (buildMaterial == null) {
					if (Game.VERBOSE) {
						GD.Print("Material cannot be built: " + simInput.MaterialTypeId);
					}
					break;
				}
				short buildMaterialTypeId = buildsInto.Value;
				for (int i = simInput.Rotations; i > 0 && buildMaterial.RotatesRightInto != null; i--) {
					BaseMaterial rotatedMaterial = Utils.ToMaterial(buildMaterial.RotatesRightInto.Value);
					if (rotatedMaterial == null) {
						break;
					}
					buildMaterialTypeId = buildMaterial.RotatesRightInto.Value;
					buildMaterial = rotatedMaterial;
				}
				
				var start = new Vector2I(simInput.X, simInput.Y);
				var end = new Vector2I(simInput.Target_X, simInput.Target_Y);
				bool anyPixelBuilt = false;
				foreach (var pos in GetStrokePositions(start, end, simInput.Custom1, simInput.Custom2, simInput.Custom3)) {
					// The morph hammer (Custom4) turns existing pixels into the built material.
					if (simInput.Custom4) {
						anyPixelBuilt |= PlayerReplaceSingleCell(field, playerSnapshot, simInput.InventorySlotId, pos.X, pos.Y, simInput.MaterialTypeId, buildMaterialTypeId) == PlayerReplaceResultType.Success;
					} else {
						anyPixelBuilt |= PlayerBuildSinglePixel(field, playerSnapshot, simInput.InventorySlotId, pos.X, pos.Y, simInput.MaterialTypeId, buildMaterialTypeId) == BuildResultType.Success;
					}
				}
				RecalculateWeight(playerSnapshot);
				if (Game.IsLocalHost) {
					SendRemoteClientUpdate(playerSnapshot, simInput);
				}
				if (showLocalFeedback && anyPixelBuilt) {
					// A stroke that starts and ends on the same cell counts as free drawing;
					// anything longer counts as line drawing.
					if (start == end) {
						TutorialHook_FreeDrawWithHammer();
					} else {
						TutorialHook_LineDrawWithHammer();
					}
				}
				break;
			}
			case SimCommand.Crowbar: {
				if (IsPlayerMissing()) {
					break;
				}
				// The crowbar breaks built pixels back into what they mine into and picks that up.
				var start = new Vector2I(simInput.X, simInput.Y);
				var end = new Vector2I(simInput.Target_X, simInput.Target_Y);
				foreach (var pos in GetStrokePositions(start, end, simInput.Custom1, simInput.Custom2, simInput.Custom3)) {
					// Only materials that say they can be crowbarred are touched. Each one is
					// mined with unlimited hardness, and its result is grabbed into any slot.
					BaseMaterial material = Utils.ToMaterial(field.Get(pos));
					if (material == null || !material.CanBeCrowbarred()) {
						continue;
					}
					Mine(field, pos.X, pos.Y, int.MaxValue, false, EMPTY);
					PlayerGrabSingleCell(field, playerSnapshot, -1, pos.X, pos.Y, false, EMPTY, false, false);
				}
				RecalculateWeight(playerSnapshot);
				if (Game.IsLocalHost) {
					SendRemoteClientUpdate(playerSnapshot, simInput);
				}
				break;
			}
			case SimCommand.Interact: {
				if (IsPlayerMissing()) {
					break;
				}
				var pos = new Vector2I(simInput.X, simInput.Y);
				// Whatever material sits at the cell handles the interaction itself; an unknown id
				// does nothing.
				Utils.ToMaterial(field.Get(pos))?.OnInteract(pos, field, state.Tick);
				if (Game.IsLocalHost) {
					SendRemoteClientUpdate(playerSnapshot, simInput);
				}
				break;
			}
			case SimCommand.Firestarter: {
				if (IsPlayerMissing()) {
					break;
				}
				// Everything that can burn within BulkSize of the target is lit.
				RowSpan[] rowsArray = CircularMasks.GetMask(simInput.BulkSize);
				for (int i = 0; i < rowsArray.Length; i++) {
					int worldY = simInput.Y + i - simInput.BulkSize;
					RowSpan span = rowsArray[i];
					for (int dx = span.StartX; dx <= span.EndX; dx++) {
						int worldX = simInput.X + dx;
						if (OutOfBounds(worldX, worldY)) {
							continue;
						}
						short materialTypeId = field.Get(worldX, worldY);
						BaseMaterial material = Utils.ToMaterial(materialTypeId);
						// The tutorial hook runs only when ignition succeeded and local feedback
						// is on.
						if (material != null && material.TryIgnite(field.Index(worldX, worldY), worldX, worldY, field, state.Tick) && showLocalFeedback) {
							TutorialHook_BurnWood(materialTypeId);
						}
					}
				}
				if (Game.IsLocalHost) {
					SendRemoteClientUpdate(playerSnapshot, simInput);
				}
				break;
			}
			case SimCommand.BlenderGun: {
				if (IsPlayerMissing()) {
					break;
				}
				// The blender gun mixes the loose pixels within BulkSize of the target: their
				// materials are shuffled among their own cells, as the blender block does.
				var positions = new List<Vector2I>();
				var materials = new List<short>();
				RowSpan[] rowsArray = CircularMasks.GetMask(simInput.BulkSize);
				for (int i = 0; i < rowsArray.Length; i++) {
					for (int dx = rowsArray[i].StartX; dx <= rowsArray[i].EndX; dx++) {
						var pos = new Vector2I(simInput.X + dx, simInput.Y + i - simInput.BulkSize);
						short materialTypeId = OutOfBounds(pos) ? EMPTY : field.Get(pos);
						if (materialTypeId != EMPTY && Utils.ToMaterial(materialTypeId)?.CanPickUp == true) {
							positions.Add(pos);
							materials.Add(materialTypeId);
						}
					}
				}
				var shuffled = materials.ToArray();
				Utils.Shuffle(new Span<short>(shuffled), state.Tick);
				for (int i = 0; i < positions.Count; i++) {
					field.Set(positions[i], shuffled[i]);
				}
				if (Game.IsLocalHost) {
					SendRemoteClientUpdate(playerSnapshot, simInput);
				}
				break;
			}
			case SimCommand.Eat: {
				if (IsPlayerMissing()) {
					break;
				}
				// The food leaves the toolbelt slot it was used from. Food heals the eater to full;
				// a drink (beer, wine) heals nothing and makes the eater drunk (Avatar.CL_Eat).
				if (!playerSnapshot.RemoveEquipment(simInput.InventorySlotId, simInput.Row)) {
					break;
				}
				Avatar eater = Avatars.GetAvatar(simInput.PlayerID);
				bool isDrink = simInput.Name is Recipes.BEER or Recipes.WINE;
				// The heal amount is whatever the eater is missing; a drink sends 0.
				if (Game.IsLocalHost && !isResimulating && eater != null) {
					ServerMsg_Eat.SendMessageToAll(simInput.PlayerID, new HealthChange {
						Cause = isDrink ? CauseOfHealthChange.Drank : CauseOfHealthChange.Ate,
						Amount = isDrink ? 0 : eater.MaxHP - eater.HP,
						MaterialTypeId = -1
					});
				}
				OnInventoryChangedByInput();
				break;
			}
			// The explosion, add and spend commands run their own checks and messaging; none of
			// them uses IsPlayerMissing.
			case SimCommand.Explode:
				HACK_ApplyExplosion(state, simInput, isResimulating);
				break;
			case SimCommand.Add:
				TryAdd(state, simInput, isResimulating);
				break;
			case SimCommand.Spend:
				TrySpend(state, simInput, isResimulating);
				break;
			// Beam commands are only queued here. They run in Process after Step, paying for
			// energy then, and an input applied through ApplySimInputImmediate waits for the next
			// Process.
			case SimCommand.Laser:
				// BulkSize is the beam's strength, Rotations its width.
				AddLaserEvent(new LaserEvent {
					StartX = simInput.X,
					StartY = simInput.Y,
					EndX = simInput.Target_X,
					EndY = simInput.Target_Y,
					Power = simInput.BulkSize,
					Width = simInput.Rotations,
					PlayerId = simInput.PlayerID
				});
				break;
			case SimCommand.FreezeRay:
				// The freeze ray is one line wide.
				AddFreezeRayEvent(new FreezeRayEvent {
					StartX = simInput.X,
					StartY = simInput.Y,
					EndX = simInput.Target_X,
					EndY = simInput.Target_Y,
					Power = simInput.BulkSize,
					Width = 1,
					PlayerId = simInput.PlayerID
				});
				break;
			case SimCommand.ParticleAccelerator:
				// Rotations carries the beam type; the beam is a fixed four lines wide.
				AddAcceleratorEvent(new ParticleAcceleratorEvent {
					StartX = simInput.X,
					StartY = simInput.Y,
					EndX = simInput.Target_X,
					EndY = simInput.Target_Y,
					Width = 4,
					PlayerId = simInput.PlayerID,
					BeamType = (ParticleAcceleratorBeamType)simInput.Rotations
				});
				break;
			case SimCommand.Electrolyzer:
				AddElectrolysisEvent(new ElectrolysisEvent {
					StartX = simInput.X,
					StartY = simInput.Y,
					EndX = simInput.Target_X,
					EndY = simInput.Target_Y,
					PlayerId = simInput.PlayerID
				});
				break;
			case SimCommand.EditorPaintbrush:
			case SimCommand.EditorLineTool:
			case SimCommand.EditorRectangleTool:
			case SimCommand.EditorCircleTool:
			case SimCommand.EditorFillTool: {
				if (IsPlayerMissing()) {
					break;
				}
				// InventorySlotId carries the brush type and BulkSize its size; Specific is
				// overwrite and Precision is fill.
				var brushSettings = new EditorBrushSettings((EditorToolBrushType)simInput.InventorySlotId, simInput.BulkSize);
				switch (simInput.Command) {
				case SimCommand.EditorPaintbrush:
					PlayerEditorPaintbrush(field, playerSnapshot, simInput.X, simInput.Y, brushSettings, simInput.MaterialTypeId, simInput.Specific);
					break;
				case SimCommand.EditorLineTool:
					PlayerEditorLineTool(field, playerSnapshot, simInput.X, simInput.Y, simInput.Target_X, simInput.Target_Y, brushSettings, simInput.MaterialTypeId, simInput.Specific);
					break;
				case SimCommand.EditorRectangleTool:
					PlayerEditorRectangleTool(field, playerSnapshot, simInput.X, simInput.Y, simInput.Target_X, simInput.Target_Y, brushSettings, simInput.MaterialTypeId, simInput.Specific, simInput.Precision);
					break;
				case SimCommand.EditorCircleTool:
					PlayerEditorCircleTool(field, playerSnapshot, simInput.X, simInput.Y, simInput.Target_X, simInput.Target_Y, brushSettings, simInput.MaterialTypeId, simInput.Specific, simInput.Precision);
					break;
				case SimCommand.EditorFillTool:
					PlayerEditorFillTool(field, playerSnapshot, simInput.X, simInput.Y, simInput.MaterialTypeId);
					break;
				}
				if (Game.IsLocalHost) {
					SendRemoteClientUpdate(playerSnapshot, simInput);
				}
				break;
			}
			case SimCommand.Craft: {
				if (IsPlayerMissing()) {
					break;
				}
				// BulkSize is the stack size to craft.
				CraftResultType result = CraftMaterial(playerSnapshot, simInput);
				if (result == CraftResultType.Success) {
					OnInventoryChangedByInput();
				} else if (Game.VERBOSE) {
					GD.Print("Simulation: ApplySimInput - craft failed: " + result);
				}
				break;
			}
			case SimCommand.Recipe:
				if (IsPlayerMissing()) {
					break;
				}
				CraftRecipeByName(playerSnapshot, simInput.Name);
				OnInventoryChangedByInput();
				break;
			case SimCommand.ConsoleCommand_GiveMaterial:
				if (IsPlayerMissing()) {
					break;
				}
				GiveMaterialToPlayer(playerSnapshot, simInput, simInput.InventorySlotId);
				OnInventoryChangedByInput();
				break;
			case SimCommand.ConsoleCommand_GiveTool:
				if (IsPlayerMissing()) {
					break;
				}
				// MaterialTypeId carries the equipment type id here.
				if (!playerSnapshot.GiveEquipment(simInput.MaterialTypeId)) {
					GD.PrintErr("Simulation: ApplySimInput - could not give equipment " + simInput.MaterialTypeId + " to player " + playerSnapshot.PlayerName);
				}
				OnInventoryChangedByInput();
				break;
			case SimCommand.Upgrade: {
				if (IsPlayerMissing()) {
					break;
				}
				Upgrade upgrade = Upgrades.GetUpgrade(simInput.Name);
				if (upgrade == null || !Game.SaveData_World.GetPlayer(playerSnapshot.PlayerName, out SaveData_Player saveData)) {
					GD.PrintErr("Simulation: ApplySimInput - no upgrade " + simInput.Name + " or no save data for player " + playerSnapshot.PlayerName);
					break;
				}
				// The level being bought is the next one; its costs sit at the current level's index.
				int level = saveData.GetUpgradeLevel(simInput.Name);
				bool upgradeApplied = !upgrade.IsMaxLevel(level)
					&& CanBuyUpgradeLevel(playerSnapshot, upgrade.UpgradeCosts[level]) == CanBuyTestResult.CanBuy
					&& TryBuyUpgradeLevel(state, playerSnapshot, upgrade.UpgradeCosts[level], isResimulating);
				if (!isResimulating) {
					ServerMsg_Upgrade.SendMessage(upgradeApplied, simInput.Name, upgradeApplied ? level + 1 : level, state.Tick, Players.GetConnectionIdFromPlayerId(simInput.PlayerID));
				}
				if (upgradeApplied) {
					OnInventoryChangedByInput();
				}
				break;
			}
			case SimCommand.NpcDeal: {
				if (IsPlayerMissing()) {
					break;
				}
				NPCType npcType = Data.GetNPCTypeFromName(simInput.Name);
				if (npcType == null) {
					GD.PrintErr("Simulation: ApplySimInput - no NPC type " + simInput.Name);
					break;
				}
				if (simInput.Specific) {
					// The super deal: all of its material costs for one tool.
					NPCSuperDealSettings superDeal = npcType.SuperDeal;
					// The super deal takes all of its material costs through TrySpendMaterialCosts
					// and needs a free equipment slot for the tool.
					if (!playerSnapshot.HasSpaceForEquipment() || !playerSnapshot.TrySpendMaterialCosts(superDeal.InputMaterialCosts)) {
						break;
					}
					playerSnapshot.GiveEquipment(Data.ToolTypes.GetIDFromName(superDeal.OutputToolTypeName));
					// The super deal sits outside the deal slots, so no slot is rerolled.
					Game.SaveData_World.OnBoughtItem(simInput.Name, -1);
				} else {
					// X is the deal slot (category), Y the deal in it.
					NPCDealSettings deal = npcType.GetNPCDealSettings(simInput.X, simInput.Y);
					if (deal == null) {
						break;
					}
					if (deal.OutputType == NPCDealOutputType.Tool && !playerSnapshot.HasSpaceForEquipment()) {
						break;
					}
					if (deal.InputType == NPCDealInputType.Material) {
						// The material cost is checked before anything is removed, so a short
						// player loses nothing.
						if (playerSnapshot.GetAmountOfMaterial(deal.InputMaterialCost.MaterialTypeId) < deal.InputMaterialCost.Amount) {
							break;
						}
						playerSnapshot.Remove(deal.InputMaterialCost.MaterialTypeId, deal.InputMaterialCost.Amount);
					} else if (!playerSnapshot.RemoveEquipmentType(Data.ToolTypes.GetIDFromName(deal.InputToolTypeName))) {
						break;
					}
					if (deal.OutputType == NPCDealOutputType.Material) {
						playerSnapshot.AddMaterialPrioritizingExistingStacks(deal.OutputMaterialCost.MaterialTypeId, deal.OutputMaterialCost.Amount);
					} else {
						playerSnapshot.GiveEquipment(Data.ToolTypes.GetIDFromName(deal.OutputToolTypeName));
					}
					Game.SaveData_World.OnBoughtItem(simInput.Name, simInput.X);
				}
				OnInventoryChangedByInput();
				if (Game.IsLocalHost && !isResimulating) {
					ServerMsg_NPCTransaction.SendMessageToAll(simInput.PlayerID, NpcEmote.Smile, NPCTransactionType.Buy);
				}
				break;
			}
			case SimCommand.RepairNPCShip: {
				if (IsPlayerMissing()) {
					break;
				}
				NPCType npcType = Data.GetNPCTypeFromName(simInput.Name);
				SaveData_NPCState npcState = Game.SaveData_World.GetNPCState(simInput.Name);
				if (npcType == null || npcState == null || npcState.IsShipRepaired) {
					break;
				}
				Dictionary<short, int> repairCost = Data.NPCSpaceshipTypes.Get(npcType.NPCSpaceshipTypeName).RepairCost;
				// Every repair cost is checked before any is removed, so the payment is all or
				// nothing.
				if (repairCost.Any(cost => playerSnapshot.GetAmountOfMaterial(cost.Key) < cost.Value)) {
					break;
				}
				foreach (var cost in repairCost) {
					playerSnapshot.Remove(cost.Key, cost.Value);
				}
				Game.SaveData_World.RepairSpaceshipForNPC(simInput.Name);
				OnInventoryChangedByInput();
				if (Game.IsLocalHost && !isResimulating) {
					ServerMsg_NPCTransaction.SendMessageToAll(simInput.PlayerID, NpcEmote.Smile, NPCTransactionType.RepairShip);
				}
				break;
			}
			case SimCommand.WearHat:
				// Every peer puts the hat on the player's avatar.
				if (Game.IsLocalHost && !isResimulating) {
					ServerMsg_ChangeHat.SendMessageToAll(simInput.PlayerID, simInput.Name);
				}
				break;
			default:
				GD.PrintErr("Simulation: ApplySimInput - unhandled command " + simInput.Command);
				break;
			}
		}

		/// <summary>
		/// The tiles a hammer or crowbar stroke covers from start to end: a line, or with rectangle
		/// the rectangle's outline, all of it when filled. Dotted keeps every other tile.
		/// </summary>
		private static List<Vector2I> GetStrokePositions(Vector2I start, Vector2I end, bool dotted, bool rectangle, bool filled) {
			List<Vector2I> positions;
			if (rectangle) {
				positions = Utils.GetRectPos(start, end);
				if (!filled) {
					int minX = Math.Min(start.X, end.X);
					int maxX = Math.Max(start.X, end.X);
					int minY = Math.Min(start.Y, end.Y);
					int maxY = Math.Max(start.Y, end.Y);
					// Keeps only cells on the min or max row or column, which is the outline of
					// the rectangle.
					positions = positions.Where(pos => pos.X == minX || pos.X == maxX || pos.Y == minY || pos.Y == maxY).ToList();
				}
			} else {
				positions = Utils.GetLinePos(start, end);
			}
			if (dotted) {
				positions = positions.Where((pos, i) => i % 2 == 0).ToList();
			}
			return positions;
		}

		#endregion
		
		#region Simulation
		
		/// <summary>
		/// Runs one tick. It skips everything outside an active session and during saves or loads.
		/// Otherwise it advances session time and the day clock, possibly autosaves at dawn (ending
		/// the tick), steps the weather and the world, drains the four event queues, increments the
		/// tick, sends periodic client checksums and updates the counters.
		/// </summary>
		public static void Process(float delta, int tick) {
			if (!Game.SessionActive) {
				return;
			}

			if (IsWorldLoading || IsWorldSaving) {
				return; // Don't simulate during save/load
			}
			
			// This flag is true when the clock stood outside daytime before this tick's advance.
			// Combined with IsDayTime afterwards, the autosave branch fires on the tick that
			// crosses sunrise.
			bool wasDay = !IsDayTime;
			
            SessionTime += delta;
			
			TimeOfDay += delta;
			float timeUntilSave;
			// Within the last five seconds before sunrise the message counts down, rounded up; 3.2
			// seconds left shows 4.
			if (Game.DeviceSettings.AutosaveAtDawn && TimeOfDay < SUNRISE) {
				timeUntilSave = SUNRISE - TimeOfDay;
				if (timeUntilSave < 5.0f) {
					Gameplay.SavingGameMessage.SetMessage(SavingGameMessageType.AboutToSaveGame, Mathf.CeilToInt(timeUntilSave));
				}
			}
			// Wraps the clock, so 599.99 plus 0.02 becomes 0.01.
			if (TimeOfDay >= DAY_LENGTH_IN_SECONDS) {
				TimeOfDay -= DAY_LENGTH_IN_SECONDS;
			}
			
			if (wasDay && IsDayTime && Game.IsLocalHost) {
				if (Game.DeviceSettings.AutosaveAtDawn) {
					FileManager.SaveGame(CurrentState);
					Gameplay.SavingGameMessage.SetMessage(SavingGameMessageType.Saved, 0);
					Gameplay.SavingGameMessage.ShowForDuration(5.0f);
				
					// The dawn autosave tick returns here, so it simulates nothing and does not
					// advance CurrentState.Tick.
					return;
				}
			}

			// Reset electrolysis positions for this frame
			ElectrolysisPositions.Clear();
			
			// Get the current frame time
			SimulationFPSStopwatchUncapped.Restart();
			Weather.Process(delta);

			// Simulate the world
			Simulate(CurrentState, false);
			
			// We are going to increment the tick right away, this way "CurrentState.Tick" represents
			// "the tick we just completed"
			DoLaserEvents();
			DoAcceleratorEvents();
			DoFreezeRayEvents();
			DoElectrolysisEvents();
			CurrentState.Tick++;
			
			if (Game.IsLoggedInClient) {
				TicksUntilNextChecksum--;
				if (TicksUntilNextChecksum <= 0) {
					TicksUntilNextChecksum = TICKS_PER_CHECKSUM;
					ClientMsg_Checksums.SendMessage();
				}
			}
			
			long fromCapped = SimulationFPSStopwatchCapped.ElapsedMilliseconds;
			long fromUncapped = SimulationFPSStopwatchUncapped.ElapsedMilliseconds;
			double timeElapsedCapped = fromCapped * 0.001;
			double timeElapsedUncapped = fromUncapped * 0.001;
			Game.SimFPSCounter.Update(timeElapsedCapped, timeElapsedUncapped);
			
			SimulationFPSStopwatchCapped.Restart();
			
			Game.ActiveChunksCounter.Update(delta);
		}
		
		/**
		 * We want the world to resimulate whenever it should,
		 * but only the local authority or remote host should update the player inventories.
		 */
		private static void Simulate(SimSnapshot state, bool isResimulating) {
			// Inputs are applied in the order they were received, all before the world step. The
			// global queue is used whatever snapshot is passed in.
			for (int i = 0; i < LastSimInputs.Count; i++) {
				ApplySimInput(state, LastSimInputs[i], isResimulating);
			}
			
			// The inputs are cleared after use, so each is applied on exactly one step.
			LastSimInputs.Clear();
			
			Step(state);
		}
		
		/**
		 * We want to temporarily disable client feedback when resimulating, because
		 * we don't want to send extra messages to the network, or to show feedback for
		 * the same player actions multiple times.
		 */
		private static bool ShouldShowClientFeedback(bool isResimulating) {
			// A headless server never shows feedback; on other peers feedback also needs a live,
			// non-replayed tick on the local host.
			if (Game.IsHeadlessServer) {
				return false;
			}
			
			if (isResimulating) {
				return false;
			}
			
			return Game.IsLocalHost;
		}
		
		/**
		 * We send snapshots of a portion of the pixel data to the clients, around the player who
		 * just modified them.
		 */
		private static void SendRemoteClientUpdate(SimPlayerSnapshot playerSnapshot, SimInput simInput) {
			var pos = new Vector2I(simInput.X, simInput.Y);
			var topLeft = new Vector2I(pos.X - Simulation.CHUNK_WIDTH / 2, pos.Y - Simulation.CHUNK_WIDTH / 2);
			topLeft.X = Mathf.Clamp(topLeft.X, 0, WorldWidth - CHUNK_WIDTH);
			topLeft.Y = Mathf.Clamp(topLeft.Y, 0, WorldHeight - CHUNK_WIDTH);

			var connectionId = Players.GetConnectionIdFromPlayerId(playerSnapshot.PlayerId);
			ServerMsg_ChunkUpdate.SendMessageToClients(topLeft);
			
			// Send the updated inventory data to the remote player who initiated this simulation
			if (simInput.IsRemotePlayer) {
				ServerMsg_Inventory.SendMessage(playerSnapshot, simInput.Tick, connectionId);
			}
		}
		
		/// <summary>
		/// Recalculates the carry weight and checks achievements, on the local host only.
		/// </summary>
		public static void OnInventoryChanged(SimPlayerSnapshot playerSnapshot, int tick) {
			// Make sure it only runs on the local host
			if (!Game.IsLocalHost) {
				return;
			}
			
			RecalculateWeight(playerSnapshot);
			
			Client.EnsureProperAchievements();
		}
		
		public static void RecalculateWeight(SimPlayerSnapshot playerSnapshot) {
			// Calculate based on their inventory
			Weight weight = playerSnapshot.GetTotalWeightOfInventory();
			Avatars.GetAvatar(playerSnapshot.PlayerId).SetCurrentCarryWeight(weight);
		}
		
		/// <summary>
		/// Applies a radius-BulkSize explosion with 1500 heat. It is broadcast only when feedback
		/// is allowed, so a replay changes the field silently.
		/// </summary>
		public static void HACK_ApplyExplosion(SimSnapshot state, SimInput simInput, bool isResimulating) {
			Vector2I centerPos = new Vector2I(simInput.X, simInput.Y);
			int explosionRadius = simInput.BulkSize;
			
			const int heat = 1500;
			ApplyExplosion(state.Field, centerPos, explosionRadius, isResimulating, heat);

			if (ShouldShowClientFeedback(isResimulating)) {
				ServerMsg_Explosion.SendMessageToAll(centerPos, explosionRadius, state.Tick);
			}
		}
		/// <summary>
		/// Adds 1000 units, filling existing stacks first and starting from the given slot.
		/// </summary>
		private static void GiveMaterialToPlayer(SimPlayerSnapshot playerSnapshot, SimInput simInput, int inventorySlotId) {
			// Add 1000 of the material to the player
			GD.Print("Giving material ID " + simInput.MaterialTypeId + " x" + 1000 + " to player: " + playerSnapshot.PlayerName);
			playerSnapshot.AddMaterialPrioritizingExistingStacks(simInput.MaterialTypeId, 1000, inventorySlotId);
		}
		
		/// <summary>
		/// BulkSize units of the material are crafted. With Cheats.FreeCraftables, the material's
		/// existence and cost checks are skipped. Otherwise all costs for the stack size are
		/// checked before any are removed, so a failed craft takes nothing.
		/// </summary>
		private static CraftResultType CraftMaterial(SimPlayerSnapshot playerSnapshot, SimInput simInput) {
			int stackSize = simInput.BulkSize;
			
			if (!Cheats.FreeCraftables) {
				Craftable craftable = Craftables.Get(simInput.MaterialTypeId);
				if (craftable == null) {
					return CraftResultType.Failed_TargetMaterialDoesNotExist;
				}
				
				List<MaterialCost> materialCosts = craftable.GetMaterialCostForStackSize(stackSize);
				if (!playerSnapshot.CanAffordMaterialCosts(materialCosts, -1)) {
					return CraftResultType.Failed_InsufficientMaterialsForCost;
				}
				
				// Remove the materials from the player's inventory
				foreach (var materialCost in materialCosts) {
					playerSnapshot.Remove(materialCost.MaterialTypeId, materialCost.Amount);
				}
			}
			
			playerSnapshot.AddMaterialPrioritizingExistingStacks(simInput.MaterialTypeId, stackSize, simInput.InventorySlotId);
			return CraftResultType.Success;
		}
		
		/// <summary>
		/// Puts one pixel of the input's material with no overwrite and no inventory cost, then
		/// sends the chunk from the host. Feedback here is not limited to the local player.
		/// </summary>
		public static PutResultType TryAdd(SimSnapshot state, SimInput simInput, bool isResimulating) {
			// Let the player put material in the world
			if (!state.GetPlayerSnapshot(simInput.PlayerID, out var playerSnapshot)) {
				return PutResultType.Failed_NoPlayer;
			}

			PutResultType result = Put(state.Field, simInput.X, simInput.Y, simInput.MaterialTypeId, false);

			if (Game.IsLocalHost) {
				SendRemoteClientUpdate(playerSnapshot, simInput);
			}

			if (ShouldShowClientFeedback(isResimulating)) {
				Client.Feedback(result, simInput.PlayerID);
			}
			
			return result;
		}
		
		/// <summary>
		/// Reports feedback only to the local player, while the host sends the chunk update for
		/// every player.
		/// </summary>
		public static SpendResultType TrySpend(SimSnapshot state, SimInput simInput, bool isResimulating) {
			if (!state.GetPlayerSnapshot(simInput.PlayerID, out var playerSnapshot)) {
				return SpendResultType.Failed_PlayerNotFound;
			}
			
			SpendResultType result = Spend(state, simInput);

			if (Game.IsLocalHost) {
				SendRemoteClientUpdate(playerSnapshot, simInput);
			}

			bool isLocalPlayer = simInput.PlayerID == Players.LocalPlayerId;
			if (ShouldShowClientFeedback(isResimulating) && isLocalPlayer) {
				Client.Feedback(result, playerSnapshot);
			}
			
			return result;
		}

		/// <summary>
		/// Counts the costs the player cannot meet. CanBuy needs every cost met and room for
		/// equipment. Unmet costs with room give "not enough materials", and met costs without room
		/// give "no space". Unmet costs with no room fall through to Error.
		/// </summary>
		public static CanBuyState CanBuy(SimPlayerSnapshot playerSnapshot, Dictionary<short, int> costs) {
			int numCostsToPay = costs.Count;
			
			foreach (var kvp in costs) {
				short materialTypeId = kvp.Key;
				int playerAmount = playerSnapshot.GetAmountOfMaterial(materialTypeId);
				int costAmount = kvp.Value;
				if (playerAmount >= costAmount) {
					numCostsToPay--;
				} else {
					Materials.ToMaterialName(materialTypeId);
				}
			}
			
			bool hasSpaceForEquipment = playerSnapshot.HasSpaceForEquipment();
			
			if (numCostsToPay <= 0 && hasSpaceForEquipment) {
				return new CanBuyState(CanBuyStateEnum.CanBuy);
			} else if (numCostsToPay > 0 && hasSpaceForEquipment) {
				return new CanBuyState(CanBuyStateEnum.CannotBuyNotEnoughMaterials);
			} else if (numCostsToPay <= 0 && !hasSpaceForEquipment) {
				return new CanBuyState(CanBuyStateEnum.CannotBuyNoSpace);
			} else {
				return new CanBuyState(CanBuyStateEnum.Error); // Fallback, should not happen
			}
		}
		
		public static CanBuyState CanBuyRecipe(SimPlayerSnapshot playerSnapshot, RecipeType recipeType) {
			if (recipeType == null) {
				GD.PrintErr("RecipeType is null");
				return new CanBuyState(CanBuyStateEnum.Error);
			}
			
			if (recipeType.Costs == null) {
				GD.PrintErr("RecipeType costs is null for recipe: " + recipeType.Name);
				return new CanBuyState(CanBuyStateEnum.Error);
			}
			
			return CanBuy(playerSnapshot, recipeType.Costs);
		}

		/// <summary>
		/// Does nothing if the recipe is unknown, if it is not affordable (unless FreeMode is on),
		/// or if the player has no room for either equipment or a tool. Outside FreeMode each cost
		/// is then removed, and only costs the player can fully pay are removed. The equipment is
		/// then given and inventory achievements are checked.
		/// </summary>
		public static void CraftRecipeByName(SimPlayerSnapshot playerSnapshot, string recipeName) {
			var recipeType = Recipes.GetRecipe(recipeName);
			
			if (recipeType == null) {
				GD.PrintErr("Recipe not found: " + recipeName);
				return;
			}
			
			var canBuyState = CanBuyRecipe(playerSnapshot, recipeType);
			if (!canBuyState.Value && !Cheats.FreeMode) {
				GD.PrintErr("Player cannot afford recipe: " + recipeName);
				return;
			}
			
			if (!playerSnapshot.HasSpaceForEquipment() && !playerSnapshot.HasSpaceForTool()) {
				return;
			}

			if (!Cheats.FreeMode) {
				// Remove the materials from the player's inventory
				foreach (var kvp in recipeType.Costs) {
					short materialTypeId = kvp.Key;
					int playerAmount = playerSnapshot.GetAmountOfMaterial(materialTypeId);
					int costAmount = kvp.Value;
					if (playerAmount >= costAmount) {
						playerSnapshot.Remove(materialTypeId, costAmount);
					}
				}
			}
			
			// Give the player the equipment
			playerSnapshot.GiveEquipment(recipeType.EquipmentTypeId);

			Client.TriggerInventoryAchievements(recipeType.EquipmentTypeId);
		}
		
		/// <summary>
		/// The toolbox check comes first: a tool upgrade is refused when there is no space, even in
		/// creative mode or with free upgrades. After that, creative mode and the free-upgrades
		/// cheat pass without checking costs.
		/// </summary>
		public static CanBuyTestResult CanBuyUpgradeLevel(SimPlayerSnapshot playerSnapshot, UpgradeLevel upgradeLevel) {
			if (upgradeLevel.ToolTypeId != EMPTY && !playerSnapshot.HasSpaceForEquipment() && !playerSnapshot.HasSpaceForTool()) {
				return CanBuyTestResult.ToolboxFull;
			}
			
			if (Game.IsInCreativeMode) {
				return CanBuyTestResult.CanBuy;
			}
			
			if (Cheats.FreeUpgrades) {
				return CanBuyTestResult.CanBuy;
			}

			int numCostsToPay = upgradeLevel.Costs.Count;
			foreach (var kvp in upgradeLevel.Costs) {
				short materialTypeId = kvp.Key;
				int playerAmount = playerSnapshot.GetAmountOfMaterial(materialTypeId);
				int costAmount = kvp.Value;
				if (playerAmount >= costAmount) {
					numCostsToPay--;
				} else {
					Materials.ToMaterialName(materialTypeId);
				}
			}
			
			if (numCostsToPay > 0) {
				return CanBuyTestResult.NotEnoughResources;
			}
			
			return CanBuyTestResult.CanBuy;
		}

		/// <summary>
		/// Prints one line per cost with the required and available amounts, whatever the amounts
		/// are. It then removes each cost the player holds enough of. It returns true in every
		/// case, so the purchase is gated by CanBuyUpgradeLevel before this is called.
		/// </summary>
		public static bool TryBuyUpgradeLevel(SimSnapshot state, SimPlayerSnapshot playerSnapshot, UpgradeLevel upgradeLevel, bool isResimulating) {
			// Log the required and available amount of each material
			foreach (var kvp in upgradeLevel.Costs) {
				short materialTypeId = kvp.Key;
				int playerAmount = playerSnapshot.GetAmountOfMaterial(materialTypeId);
				int costAmount = kvp.Value;
				var materialName = Materials.ToMaterialName(materialTypeId);
				GD.Print("Not enough of material ID " + materialName + " in inventory. Required: " + costAmount + ", Available: " + playerAmount);
			}

			// Remove the materials from the player's inventory
			foreach (var kvp in upgradeLevel.Costs) {
				short materialTypeId = kvp.Key;
				int playerAmount = playerSnapshot.GetAmountOfMaterial(materialTypeId);
				int costAmount = kvp.Value;
				if (playerAmount >= costAmount) {
					playerSnapshot.Remove(materialTypeId, costAmount);
				}
			}
			
			return true;
		}

		#endregion

		#region Helpers
		
		/// <summary>
		/// Each cell inside the circle and inside the world becomes the material with a chance of
		/// probability percent, overwriting anything there. GD.Randf is not seeded from the tick,
		/// so two peers running the same spawn can get different results.
		/// </summary>
		public static void RandomSpawnWithinRadius(SimField field, Vector2I centerPos, int radius, short materialTypeId, float probability, bool isResimulating) {
			if (OutOfBounds(centerPos)) {
				GD.PrintErr("Random spawn position is out of bounds: " + centerPos);
				return;
			}
			
			// Iterate over a circle centered at centerPos and spawn pixels with a certain probability
			RowSpan[] rowsArray = CircularMasks.GetMask(radius);
			for (int i = 0; i < rowsArray.Length; i++) {
				var worldY = centerPos.Y + i - radius;
				
				var rowSpan = rowsArray[i];
				for (int dx = rowSpan.StartX + radius; dx <= rowSpan.EndX + radius; dx++) {
					var worldX = centerPos.X + dx - radius;
					if (OutOfBounds(worldX, worldY)) {
						continue;
					}

					if (dx == 0 && i == 0) {
						continue;
					}
					
					if (GD.Randf() < probability / 100.0f) {
						field.Set(worldX, worldY, materialTypeId);
					}
				}
			}
		}
		
		/// <summary>
		/// First grows the blast through chains. It repeatedly finds the first explosive pixel
		/// within the radius, moves the centre halfway toward it, adds its ExplosionRadius and
		/// clears that pixel, until none is left or the radius reaches 96. For example, centre
		/// (100,100) with radius 2 and an explosive at (102,100) with radius 5 gives centre
		/// (101,100) and radius 7. Every cell in the final circle is then mined at hardness 10 and
		/// heated.
		/// </summary>
		public static void ApplyExplosion(SimField field, Vector2I centerPos, int radius, bool isResimulating, short explosionHeat = 1500) { 
			int explosionGrowth;

			if (OutOfBounds(centerPos)) {
				GD.PrintErr("Explosion position is out of bounds: " + centerPos);
				return;
			}

			do {
				var explosiveData = FindExplosivePixelWithinBlastRadius(field, centerPos, radius);
				var blastPos = explosiveData.Item1;
				explosionGrowth = explosiveData.Item2;
				
				if (explosionGrowth > 0) {
					centerPos.X = (centerPos.X + blastPos.X) / 2;
					centerPos.Y = (centerPos.Y + blastPos.Y) / 2;
					radius += explosionGrowth;
					
					// Set the explosive pixel to empty
					field.Set(blastPos, EMPTY);
				}
			} while (explosionGrowth > 0 && radius < 96);
			
			// The loop can overshoot 96 on its last growth, so the radius is capped before the
			// mask is taken.
			if (radius > 96) {
				radius = 96; // Maximum explosion radius is 96 tiles
			}

			RowSpan[] rowsArray = CircularMasks.GetMask(radius);
			for (int i = 0; i < rowsArray.Length; i++) {
				var worldY = centerPos.Y + i - radius;
				
				var rowSpan = rowsArray[i];
				for (int dx = rowSpan.StartX + radius; dx <= rowSpan.EndX + radius; dx++) {
					var worldX = centerPos.X + dx - radius;
					if (OutOfBounds(worldX, worldY)) {
						continue;
					}

					if (dx == 0 && i == 0) {
						continue;
					}
					
					// Mine the material at the specified position
					Mine(field, worldX, worldY, 10, false, EMPTY);
					
					// Heat up the pixels
					var worldPos = new Vector2I(worldX, worldY);
					short heatmapValue = field.GetHeatmap(worldPos);
					field.SetHeatmap(worldPos, ShortMath.Add(heatmapValue, explosionHeat));
				}
			}
		}
		
		// Returns the first explosive pixel found within the blast radius
		private static (Vector2I, int) FindExplosivePixelWithinBlastRadius(SimField field, Vector2I centerPos, int radius) {
			RowSpan[] rowsArray = CircularMasks.GetMask(radius);
			for (int i = 0; i < rowsArray.Length; i++) {
				var worldY = centerPos.Y + i - radius;
				
				var rowSpan = rowsArray[i];
				for (int dx = rowSpan.StartX + radius; dx <= rowSpan.EndX + radius; dx++) {
					var worldX = centerPos.X + dx - radius;
					if (OutOfBounds(worldX, worldY)) {
						continue;
					}

					if (dx == 0 && i == 0) {
						continue;
					}
					
					short materialTypeId = field.Get(worldX, worldY);
					if (materialTypeId == EMPTY || materialTypeId == OOB) {
						continue;
					}
					
					// Check if the material is explosive
					BaseMaterial material = Materials.TryGetBaseMaterial(materialTypeId);
					if (material != null && material.ExplosionRadius > 0) {
						// If it is, return the position and explosion radius
						return (new Vector2I(worldX, worldY), material.ExplosionRadius);
					}
				}
			}
			
			// If no explosive pixel is found, return an empty position and 0 radius
			return (Vector2I.Zero, 0);
		}

		public static void RefreshWindowStartOffset() {
			WindowStartOffset = new Vector2I(AvatarSimulationArea.GetWidth() / 2, AvatarSimulationArea.GetHeight() / 2);
		}

		public static void RefreshWindowDimensions() {
			WindowDimensions = new Vector2I(AvatarSimulationArea.GetWidth(), AvatarSimulationArea.GetHeight());
		}
		
		public static void ResetDirtyPlanetSegmentOrigins() {
			GD.Print("Resetting dirty planet segment origins hashset. Previous count: " + DirtyPlanetSegmentOrigins.Count);
			DirtyPlanetSegmentOrigins.Clear();
		}

		/// <summary>
		/// Rebuilds the active chunk set from scratch. A logged-in client flags only around its own
		/// avatar, while a host or server flags around every avatar in the roster. Spaceship and
		/// sim loader chunks are added when those areas are switched on.
		/// </summary>
		private static void FlagActiveChunks() {
			SimChunkManager.ClearActiveChunks();
			
			// If we are the client, we only have ourself as an Avatar
			if (Game.IsLoggedInClient) {
				FlagActiveChunksForAvatar(Avatars.LocalAvatar);
			} else {
				// We are either the server or the local host
				foreach (var kvp in Avatars.Roster) {
					FlagActiveChunksForAvatar(kvp.Value);
				}
			}
			
			if (IsSpaceshipSimulationAreaActive) {
				FlagActiveChunksForSpaceship();
			}
			
			if (IsSimLoaderSimulationAreaActive) {
				FlagActiveChunksForSimLoaderPixels();
			}
		}
		
		public static Vector2I[,] ChunkOrigins { get; private set; }

		/// <summary>
		/// Integer division drops any partial chunk at the edge; a 6144-wide field gives 96 columns
		/// of chunk origins. It must be called again when the field size changes.
		/// </summary>
		public static void RefreshChunkOrigins() {
			int numChunksWide = CurrentState.Field.Width / CHUNK_WIDTH;
			int numChunksTall = CurrentState.Field.Height / CHUNK_WIDTH;
			ChunkOrigins = new Vector2I[numChunksWide, numChunksTall];
			
			for (int i = 0; i < numChunksWide; i++) {
				for (int j = 0; j < numChunksTall; j++) {
					int x = i * CHUNK_WIDTH;
					int y = j * CHUNK_WIDTH;
					ChunkOrigins[i, j] = new Vector2I(x, y);
				}
			}
		}
		
		private static void FlagActiveChunksForAvatar(Avatar avatar) {
			if (avatar == null) {
				return;
			}
			
			FlagActiveChunksForSimulationArea(AvatarSimulationArea, avatar.TilePos);
		}
		
		private static void FlagActiveChunksForSpaceship() {
			if (Spaceship.Instance == null) {
				return;
			}
			
			FlagActiveChunksForSimulationArea(SpaceshipSimulationArea, Spaceship.TilePos);
		}
		
		/// <summary>
		/// Starts at the chunk containing the window's minimum corner. The loops are inclusive, so
		/// an area with ChunksWide 5 and ChunksTall 3 flags 6 × 4 = 24 chunks, one extra column and
		/// row to cover a window not aligned to chunks. Each chunk's planet segment origin is also
		/// marked dirty.
		/// </summary>
		private static void FlagActiveChunksForSimulationArea(SimulationArea simulationArea, Vector2I tilePos) {
			RectInt windowRect = Utils.GetWindowRect(tilePos);
			
			ChunkOrigin topLeftChunkOrigin = Utils.GetChunkOrigin(windowRect.min);
			for (int i = 0; i <= simulationArea.ChunksWide; i++) {
				for (int j = 0; j <= simulationArea.ChunksTall; j++) {
					int x = topLeftChunkOrigin.X + i * CHUNK_WIDTH;
					int y = topLeftChunkOrigin.Y + j * CHUNK_WIDTH;
					SimChunk chunk = new SimChunk(x, y, CHUNK_WIDTH, CHUNK_WIDTH);
					SimChunkManager.AddActiveChunk(chunk);
					// Update the dirty planet segment origins hashset based on the available chunk positions
					DirtyPlanetSegmentOrigins.Add(new ChunkOrigin(x, y).ToPlanetSegmentOrigin());
				}
			}
		}
		
		/// <summary>
		/// Blends the radiation counts of four chunks: the one containing the tile, the one to its
		/// right (+X), the one below (+Y), and the diagonal one. The variable names do not follow
		/// this layout. Each weight is 1 minus its share of the summed corner distances, so the
		/// four weights always sum to 3. For a tile at a chunk origin, the distances 0, 64, 64 and
		/// 90.5 give weights 1, 0.71, 0.71 and 0.59. Chunks missing from the cache count as zero
		/// radiation.
		/// </summary>
		public static RadiationState GetRadiationStateAtPosition(Vector2I tilePos) {
			RadiationState GetRadiationStateForChunkOrigin(ChunkOrigin origin) {
				if (RadiationStateCache.ContainsKey(origin)) {
					return RadiationStateCache[origin];
				}
				return new RadiationState(0, 0, 0, 0, 0);
			}
			
			var chunkOrigin = Utils.GetChunkOrigin(tilePos);
			var bottomLeftChunkOrigin = new ChunkOrigin(chunkOrigin.X + CHUNK_WIDTH, chunkOrigin.Y);
			var bottomRightChunkOrigin = new ChunkOrigin(chunkOrigin.X, chunkOrigin.Y + CHUNK_WIDTH);
			var totalChunkOrigin = new ChunkOrigin(chunkOrigin.X + CHUNK_WIDTH, chunkOrigin.Y + CHUNK_WIDTH);
			
			var relativePosTopLeft = tilePos.DistanceTo(chunkOrigin.ToVector2I());
			var relativePosBottomLeft = tilePos.DistanceTo(bottomLeftChunkOrigin.ToVector2I());
			var relativePosBottomRight = tilePos.DistanceTo(bottomRightChunkOrigin.ToVector2I());
			var relativePosTotal = tilePos.DistanceTo(totalChunkOrigin.ToVector2I());
			var totalRelativePos = relativePosTopLeft + relativePosBottomLeft + relativePosBottomRight + relativePosTotal;
			
			var topLeftFrac = 1.0f - relativePosTopLeft / totalRelativePos;
			var bottomLeftFrac = 1.0f - relativePosBottomLeft / totalRelativePos;
			var bottomRightFrac = 1.0f - relativePosBottomRight / totalRelativePos;
			var totalFrac = 1.0f - relativePosTotal / totalRelativePos;

			RadiationState topLeftSpectrum = GetRadiationStateForChunkOrigin(chunkOrigin);
			RadiationState topRightSpectrum = GetRadiationStateForChunkOrigin(bottomLeftChunkOrigin);
			RadiationState BottomLeftSpectrum = GetRadiationStateForChunkOrigin(bottomRightChunkOrigin);
			RadiationState BottomRightSpectrum = GetRadiationStateForChunkOrigin(totalChunkOrigin);
			
			var radiationState = new RadiationState(
				topLeftSpectrum,
				topRightSpectrum,
				BottomLeftSpectrum,
				BottomRightSpectrum,
				topLeftFrac,
				bottomLeftFrac,
				bottomRightFrac,
				totalFrac
			);
				
			return radiationState;
		}
		
		/// <summary>
		/// Checks the 3 × 3 block of chunks starting at roomOrigin, a 192-cell square. It uses only
		/// the per-chunk cache, so chunks never simulated are unknown and count as not containing
		/// the material.
		/// </summary>
		public static bool DoesRoomContainMaterialTypeIdFromList(Vector2I roomOrigin, List<short> materialTypeIds) {
			for (int i = 0; i < 192; i += CHUNK_WIDTH) {
				for (int j = 0; j < 192; j += CHUNK_WIDTH) {
					var chunkOrigin = new ChunkOrigin(roomOrigin.X + i, roomOrigin.Y + j);
					if (MaterialTypeIdentityCache.ContainsKey(chunkOrigin)) {
						foreach (var materialTypeId in materialTypeIds) {
							if (MaterialTypeIdentityCache[chunkOrigin].Contains(materialTypeId)) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Per chunk, the distinct material ids seen in that chunk, EMPTY included. Active chunks
		/// are rescanned at the end of every Step, while chunks that drop out of the active set
		/// keep their last list.
		/// </summary>
		private static Dictionary<ChunkOrigin, List<short>> MaterialTypeIdentityCache = new Dictionary<ChunkOrigin, List<short>>();
		
		/// <summary>
		/// Per-chunk decay counts, refreshed together with the material id cache and read by
		/// GetRadiationStateAtPosition.
		/// </summary>
		private static Dictionary<ChunkOrigin, RadiationState> RadiationStateCache = new Dictionary<ChunkOrigin, RadiationState>();

		/// <summary>
		/// The local avatar's window from the most recent Step that had one. Without a local avatar
		/// the previous value is kept. Its top row is where SimulateCoords spawns weather.
		/// </summary>
		private static RectInt LastSimulatedWindow = new RectInt();
		
		private static void RefreshMaterialTypeIdentityCacheFromActiveChunks() {
			foreach (var chunk in SimChunkManager.ActiveChunks) {
				RefreshMaterialTypeIdentityCacheFromChunk(chunk.GetChunkOrigin());
			}
		}
		
		/// <summary>
		/// Rescans all 64 × 64 cells of the chunk. It collects the distinct material ids, using a
		/// linear Contains, and counts cells by nuclear decay mode. Both cache entries are replaced
		/// wholesale. The counts are passed as gamma, beta, an unused 0, neutron and alpha, in the
		/// order the RadiationState constructor takes them.
		/// </summary>
		private static void RefreshMaterialTypeIdentityCacheFromChunk(ChunkOrigin chunkOrigin) {
			// This method is called every physics frame to determine which material types are in each active chunk.
			
			// Iterate through each pixel in the chunk
			int countOfAlphas = 0;
			int countOfBetas = 0;
			int countOfGammas = 0;
			int countOfNeutrons = 0;
			List<short> materialTypeIds = new List<short>();
			for (int i = 0; i < CHUNK_WIDTH; i++) {
				for (int j = 0; j < CHUNK_WIDTH; j++) {
					short materialTypeId = CurrentState.Field.Get(chunkOrigin.X + i, chunkOrigin.Y + j);
					if (!materialTypeIds.Contains(materialTypeId)) {
						materialTypeIds.Add(materialTypeId);
					}
					
					var decayMode = Materials.GetNuclearDecayMode(materialTypeId);
					
					if (decayMode != null) {
						switch (decayMode) {
						case NuclearDecayMode.Alpha:
							countOfAlphas++;
							break;
						case NuclearDecayMode.BetaMinus:
							countOfBetas++;
							break;
						case NuclearDecayMode.Gamma:
							countOfGammas++;
							break;
						case NuclearDecayMode.NeutronEmission:
							countOfNeutrons++;
							break;
						}
					}
				}
			}
			
			SetMaterialTypeIdsForChunkOrigin(chunkOrigin, materialTypeIds);

			var radiationState = new RadiationState(countOfGammas, countOfBetas, 0, countOfNeutrons, countOfAlphas);
			SetRadiationStateForChunkOrigin(chunkOrigin, radiationState);
		}
		
		public static void SetMaterialTypeIdsForChunkOrigin(ChunkOrigin chunkOrigin, List<short> materialTypeIds) {
			if (MaterialTypeIdentityCache.ContainsKey(chunkOrigin)) {
				MaterialTypeIdentityCache[chunkOrigin] = materialTypeIds;
			} else {
				MaterialTypeIdentityCache.Add(chunkOrigin, materialTypeIds);
			}
		}
		
		public static void SetRadiationStateForChunkOrigin(ChunkOrigin chunkOrigin, RadiationState radiationState) {
			if (RadiationStateCache.ContainsKey(chunkOrigin)) {
				RadiationStateCache[chunkOrigin] = radiationState;
			} else {
				RadiationStateCache.Add(chunkOrigin, radiationState);
			}
		}

		/// <summary>
		/// Reads the cached lists from earlier Steps; FlagActiveChunks runs before this tick's
		/// cache refresh. A sim loader is therefore found only in a chunk that was scanned while
		/// active in some earlier Step.
		/// </summary>
		private static void FlagActiveChunksForSimLoaderPixels() {
			foreach (var kvp in MaterialTypeIdentityCache) {
				var chunkOrigin = kvp.Key;
				var materialTypeIds = kvp.Value;
				
				if (materialTypeIds.Contains(Materials.SIM_LOADER)) {
					FlagActiveChunksForSimLoaderPixels(chunkOrigin);
				}
			}
		}
		
		private static void FlagActiveChunksForSimLoaderPixels(ChunkOrigin chunkOrigin) {
			SimChunk chunk = new SimChunk(chunkOrigin.X, chunkOrigin.Y, CHUNK_WIDTH, CHUNK_WIDTH);
			SimChunkManager.AddSimLoaderChunk(chunk);
			DirtyPlanetSegmentOrigins.Add(chunkOrigin.ToPlanetSegmentOrigin());
		}
		
		/// <summary>
		/// Mixes the bits of input with two shift, xor and multiply rounds and a final shift-xor,
		/// then reduces the result with %. The same input always gives the same output, so each
		/// tick number always picks the same rasterisation ordering on every peer.
		/// </summary>
		private static int PRNG(int input, int modulo) {
			input = (input >> 16 ^ input) * 0x45d9f3b;
			input = (input >> 16 ^ input) * 0x45d9f3b;
			input = (input >> 16) ^ input;

			int randNumber;
			randNumber = input % modulo;

			return randNumber;
		}
		
		#region Sim Action Impls

		/// <summary>
		/// One simulation step, run while holding the field's structure lock. It records the local
		/// avatar's window, clears the per-tick updated flags and rebuilds the active chunks. It
		/// resets frame audio and may re-roll the ambient-averaging interval. It then picks this
		/// tick's scan ordering and runs the four quadrant passes in sequence, finishing by
		/// refreshing the chunk caches from what was simulated.
		/// </summary>
		public static void Step(SimSnapshot state) {
			lock (state.Field.StructureLock) {
				// Always assume the Avatar last event window is the most expensive one
				if (Avatars.LocalAvatar != null) {
					LastSimulatedWindow = Utils.GetWindowRect(Avatars.LocalAvatar.TilePos);
				}
			
				// Must come before any cell update: SimulateCoords skips cells already flagged for
				// this tick, so flags left over would freeze material.
				state.Field.ResetUpdatedWithinCurrentTick();

				FlagActiveChunks();

				Audio.ResetAudioForFrame();
				
				// When the tick is a multiple of the current interval, a new interval between 10
				// and 20 is rolled from the tick, so every peer rolls the same value.
				if (state.Tick % TicksToNextAverageToAmbientTemperature == 0) {
					TicksToNextAverageToAmbientTemperature = RNG.RollIntWithinRange(state.Tick, MIN_TICKS_BETWEEN_AVERAGE_TO_AMBIENT, MAX_TICKS_BETWEEN_AVERAGE_TO_AMBIENT);
				}
			
				// One of the 24 orderings is picked per tick. Within it, the entry at tick % 4
				// chooses this tick's scan direction.
				int[] rasterizationOrder = RASTERIZATION_ORDERINGS[PRNG(state.Tick, RASTERIZATION_ORDERINGS.Length - 1)];

				int tickOutOfFour = state.Tick % 4;
				// Each pass processes the same quadrant of every active chunk at once. Chunks sit
				// on a 64-cell grid, so any two regions running together are at least 32 cells
				// apart horizontally or vertically.
				for (int quadrant = 0; quadrant < 4; quadrant++) {
					ProcessQuadrantWithParallelFor(state, quadrant, LastSimulatedWindow, rasterizationOrder, tickOutOfFour);
				}
				
				RefreshMaterialTypeIdentityCacheFromActiveChunks();
			}
		}
		
		/// <summary>
		/// Parallel.For returns only after every chunk's quadrant is done, so the passes never
		/// overlap each other.
		/// </summary>
		private static void ProcessQuadrantWithParallelFor(SimSnapshot state, int quadrant, RectInt window, int[] rasterizationOrder, int tickOutOfFour) {
			// Use Parallel.For to process the active chunks concurrently
			Parallel.For(0, SimChunkManager.ActiveChunks.Count, i =>
			{
				var (min_x, min_y, max_x, max_y) = GetQuadrantBounds(SimChunkManager.ActiveChunks[i], quadrant);
				SimulateQuadrant(state, min_x, min_y, max_x, max_y, window, rasterizationOrder, tickOutOfFour);
			});
		}
		
		/// <summary>
		/// Splits a chunk into four halves-by-halves with exclusive max bounds. For example, a 64 ×
		/// 64 chunk at (64,128) has quadrant 3 at x 96 to 128 and y 160 to 192.
		/// </summary>
		private static (int min_x, int min_y, int max_x, int max_y) GetQuadrantBounds(SimChunk chunk, int quadrant) {
			int xHalf = chunk.width / 2;
			int yHalf = chunk.height / 2;

			switch (quadrant) {
				case 0: // Top-Left
					return (chunk.X, chunk.Y, chunk.X + xHalf, chunk.Y + yHalf);
				case 1: // Top-Right
					return (chunk.X + xHalf, chunk.Y, chunk.X + chunk.width, chunk.Y + yHalf);
				case 2: // Bottom-Left
					return (chunk.X, chunk.Y + yHalf, chunk.X + xHalf, chunk.Y + chunk.height);
				case 3: // Bottom-Right
					return (chunk.X + xHalf, chunk.Y + yHalf, chunk.X + chunk.width, chunk.Y + chunk.height);
				default:
					throw new ArgumentOutOfRangeException(nameof(quadrant), "Quadrant must be 0-3");
			}
		}
		
		/// <summary>
		/// All 24 orderings of 0 to 3. Only the entry at tick % 4 of the chosen ordering is read on
		/// a given tick.
		/// </summary>
		private static readonly int[][] RASTERIZATION_ORDERINGS = new[] {
			new[] { 0, 1, 2, 3 },
			new[] { 0, 3, 1, 2 },
			new[] { 0, 2, 1, 3 },
			new[] { 0, 1, 3, 2 },
			new[] { 0, 2, 3, 1 },
			new[] { 0, 3, 2, 1 },
			new[] { 1, 0, 2, 3 },
			new[] { 1, 3, 0, 2 },
			new[] { 1, 2, 0, 3 },
			new[] { 1, 0, 3, 2 },
			new[] { 1, 2, 3, 0 },
			new[] { 1, 3, 2, 0 },
			new[] { 2, 0, 1, 3 },
			new[] { 2, 3, 0, 1 },
			new[] { 2, 1, 0, 3 },
			new[] { 2, 0, 3, 1 },
			new[] { 2, 1, 3, 0 },
			new[] { 2, 3, 1, 0 },
			new[] { 3, 0, 1, 2 },
			new[] { 3, 2, 0, 1 },
			new[] { 3, 1, 0, 2 },
			new[] { 3, 0, 2, 1 },
			new[] { 3, 1, 2, 0 },
			new[] { 3, 2, 1, 0 }
		};

		// Function to simulate a single quadrant
        public static void SimulateQuadrant(SimSnapshot state, int min_x, int min_y, int max_x, int max_y, RectInt window, int[] rasterizationOrder, int tickOutOfFour) {
			switch (rasterizationOrder[tickOutOfFour])
			{
			case 0:
				for (int y = min_x; y < max_x; ++y)
				{
					for (int x = min_y; x < max_y; ++x)
					{
						SimulateCoords(state.Field, y, x, state.Tick, window);
					}
				}
				break;
			case 1:
				for (int y = min_x; y < max_x; ++y)
				{
					for (int x = max_y - 1; x >= min_y; --x)
					{
						SimulateCoords(state.Field, y, x, state.Tick, window);
					}
				}
				break;
			case 2:
				for (int y = max_x - 1; y >= min_x; --y)
				{
					for (int x = max_y - 1; x >= min_y; --x)
					{
						SimulateCoords(state.Field, y, x, state.Tick, window);
					}
				}
				break;
			case 3:
				for (int y = max_x - 1; y >= min_x; --y)
				{
					for (int x = min_y; x < max_y; ++x)
					{
						SimulateCoords(state.Field, y, x, state.Tick, window);
					}
				}
				break;
			}
        }
		
		/// <summary>
		/// Updates one cell unless it was already updated this tick. Every fifth tick it conducts
		/// heat, and a tick-and-position hash decides when the cell averages toward ambient. On
		/// heat ticks an empty cell on the top row of the window can spawn weather. Then the cell's
		/// material runs its own step and, when burning, shows fire. Ids with no base material go
		/// through the sensor or noble gas paths instead.
		/// </summary>
		private static void SimulateCoords(SimField field, int x, int y, int tick, RectInt window) {
			if (field.GetUpdatedWithinCurrentTick(x, y)) {
				return;
			}
			
			bool shouldHeatConduct = tick % 5 == 0;
			
			// Heat conductance is very expensive so we only do it every few ticks.
			if (shouldHeatConduct) {
				Heat.Conductance(x, y, tick, field);
			}

			// Multiplication binds before xor. For example, with tick 3, x 1, y 2 and interval 10,
			// the hash is 93 ^ 17 ^ 26 = 86, and 86 % 10 = 6, so that cell is skipped this tick.
			// Different cells hit zero on different ticks, which spreads the work out.
			if ((tick * 31 ^ x * 17 ^ y * 13) % TicksToNextAverageToAmbientTemperature == 0) {
				Heat.AverageToAmbient(x, y, tick, field);
			}
			
			int materialPos = field.Index(x, y);
			short materialIndex = field.Get(materialPos);
			
			const byte rarity = 128;
			
			if (
				shouldHeatConduct && materialIndex == EMPTY &&
				y == window.min.Y &&
				Utils.IsWeatherRange(y)
				) {
				switch (Weather.CurrentWeatherState) {
				case WeatherState.Rainstorm:
					// 1:128 rarity odds of spawning pixel; Are we blocked by material above? If not, spawn it
					if (RNG.Roll(x, y, tick) % rarity == 0 && !IsBlockedAboveCoords(field, x, y)) {
						field.Set(materialPos, Materials.WATER);
						field.SetUpdatedWithinCurrentTick(materialPos);
					}
					break;
				case WeatherState.Snowstorm:
					if (RNG.Roll(x, y, tick) % rarity == 0 && !IsBlockedAboveCoords(field, x, y)) {
						field.Set(materialPos, Materials.SNOW_FALLING);
						field.SetUpdatedWithinCurrentTick(materialPos);
					}
					break;
				case WeatherState.Firestorm:
					if (RNG.Roll(x, y, tick) % rarity == 0 && !IsBlockedAboveCoords(field, x, y)) {
						field.Set(materialPos, Materials.BURNING_COAL);
						field.SetUpdatedWithinCurrentTick(materialPos);
					}
					break;
				case WeatherState.AcidRain:
					// Acid rain is twice as likely as the other weather pixels: 1 in 64 instead of
					// 1 in 128.
					if (RNG.Roll(x, y, tick) % CHUNK_WIDTH == 0 && !IsBlockedAboveCoords(field, x, y)) {
						field.Set(materialPos, Materials.SULFURIC_ACID);
						field.SetUpdatedWithinCurrentTick(materialPos);
					}
					break;
				}
			}
			
			// Apply material behaviors
			if (Materials.TryGetBaseMaterial(materialIndex, out BaseMaterial materialAtCoords)) {
				materialAtCoords.Step(x, y, field, tick);
				// Materials without fire settings still show burning sparks, in yellow and a
				// transparent red.
				if (materialAtCoords.IsOnFire) {
					Color extinguishColor = new Color(1.0f, 0, 0, 0);
					var flameSparkA = materialAtCoords.Fire != null ? materialAtCoords.Fire.FlameSparkA : Colors.Yellow;
					var flameSparkB = materialAtCoords.Fire != null ? materialAtCoords.Fire.FlameSparkB : extinguishColor;
					GridFX.AddFireParticle(x, y, flameSparkA, flameSparkB);
				}
			} else {
				// If this pixel is actually a sensor pixel, run the sensor detector behavior:
				if (BaseMaterial.IsSensorOffset(materialIndex)) {
					// Sensor pixels carry the id they detect encoded as an offset; BaseId recovers
					// it.
					short materialIndexToDetect = BaseMaterial.BaseId(materialIndex);
					BaseMaterial.MatchSensor(x, y, materialIndexToDetect, field, tick);
				}
				
				if (Utils.IsBelowSpace(y)) {
					if (RNG.Roll(x, y, tick) % 100000 == 1) { // 1:100,000 rarity odds
						// Try condensing liquid noble gases out of the air; tiny chance every frame
						TryCondenseNobleGasOutOfAir(field, x, y, tick);
					}
				}
			}
		}
		
		/// <summary>
		/// Looks up to 255 cells straight above the cell. The first static or solid pixel blocks;
		/// liquids, gases and negative ids such as EMPTY and OOB do not.
		/// </summary>
		private static bool IsBlockedAboveCoords(SimField field, int x, int y)
		{
			// Iterate through every pixel vertically up from the specified pixel, and if any are static or solid, then we are blocked
			bool isBlocked = false;
			const int maxHeight = CHUNK_WIDTH * 4;
			for (int i = y - 1; i > y - maxHeight; i--) {
				short materialIndex = field.Get(x, i);
				
				if (materialIndex < 0) {
					continue;
				}
				
				BaseMaterial material = Materials.TryGetBaseMaterial(materialIndex);
				if (material != null && (material.State == MaterialState.Static || material.State == MaterialState.Solid)) {
					isBlocked = true;
					break;
				}
			}
			
			return isBlocked;
		}

		/// <summary>
		/// Cells colder than 165 can condense a liquid gas. The checks run from the coldest
		/// threshold up and the first match wins, so colder cells have more candidates. For
		/// example, at heat 50 helium and neon fail; a roll of 400 fails nitrogen (under 320
		/// needed) but passes argon (under 480), so the cell becomes liquid argon. The new pixel is
		/// flagged as updated for this tick.
		/// </summary>
		private static void TryCondenseNobleGasOutOfAir(SimField field, int x, int y, int tick) {
			short heatmapValue = field.GetHeatmap(x, y);
			if (heatmapValue >= 165) {
				return; // Not cold enough for any condensation
			}
			int dieRoll = RNG.RollPct(x, y, tick);
			// Helium
			if (heatmapValue < 4 && dieRoll < 80) {
				field.Set(x, y, Materials.LIQUID_HELIUM);
				field.SetUpdatedWithinCurrentTick(x, y);
				return;
			}
			// Neon
			if (heatmapValue < 27 && dieRoll < 160) {
				field.Set(x, y, Materials.LIQUID_NEON);
				field.SetUpdatedWithinCurrentTick(x, y);
				return;
			}
			// Nitrogen
			if (heatmapValue < 77 && dieRoll < 320) {
				field.Set(x, y, Materials.LIQUID_NITROGEN);
				field.SetUpdatedWithinCurrentTick(x, y);
				return;
			}
			// Argon
			if (heatmapValue < 87 && dieRoll < 480) {
				field.Set(x, y, Materials.LIQUID_ARGON);
				field.SetUpdatedWithinCurrentTick(x, y);
				return;
			}
			// Oxygen
			if (heatmapValue < 90 && dieRoll < 640) {
				field.Set(x, y, Materials.LOX);
				field.SetUpdatedWithinCurrentTick(x, y);
				return;
			}
			// Krypton
			if (heatmapValue < 120 && dieRoll < 800) {
				field.Set(x, y, Materials.LIQUID_KRYPTON);
				field.SetUpdatedWithinCurrentTick(x, y);
				return;
			}
			// Xenon
			if (heatmapValue < 165 && dieRoll < 960) {
				field.Set(x, y, Materials.LIQUID_XENON);
				field.SetUpdatedWithinCurrentTick(x, y);
				return;
			}
		}
		
		/// <summary>
		/// Gives the local player 1000 of every element with atomic number 1 to 118 that maps to a
		/// material, starting from slot 0 and filling existing stacks first.
		/// </summary>
		public static void Test_GiveAllElements() {
			for (int atomicNumber = 1; atomicNumber <= 118; atomicNumber++) {
				short materialIndex = Strings.GetBaseMaterialIdFromAtomicNumber(atomicNumber);
				if (materialIndex != EMPTY) {
					GD.Print("Giving player material with atomic number: " + atomicNumber + " and material type ID: " + materialIndex);
					GiveMaterialToPlayer(Game.LocalPlayerSnapshot, new SimInput { MaterialTypeId = materialIndex, InventorySlotId = 0 }, 0);
				}
			}
		}
		
		#endregion
		
		#endregion
	}
}
