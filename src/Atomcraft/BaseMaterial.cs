using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using Godot;

namespace Atomcraft
{
	public partial class BaseMaterial
	{
		// Match filter: 0b01000000.00000000 (BIT 15)
		public const short MATCH_FILTER_BIT = unchecked((short) 0b01000000_00000000);
		// Non-match filter: 0b10000000.00000000 (BIT 16)
		public const short NON_MATCH_FILTER_BIT = unchecked((short) 0b10000000_00000000);
		// Sensor: 0b11000000.00000000 (BITS 16 and 15)
		public const short SENSOR_BIT = unchecked((short) 0b11000000_00000000);
		// Quadrant: 0b11000000.00000000 (BITS 16 and 15)
		public const short QUADRANT_MASK = unchecked((short) 0b11000000_00000000);
		// Base ID: 0b00111111.11111111 (REST OF THE BITS)
		public const short BASE_ID_MASK = unchecked((short) 0b00111111_11111111);

		// Cell id returned for positions outside the field
		private const short OUT_OF_BOUNDS = -2;

		// Must use overrides rather than masking the material ID, because this is meant to allow the player to have a huge number of material subtypes while preserving parse behavior for all of their materials.
		protected string NameOverride;
		protected int? HealthChangeOverride;

		// Raw lab data
		public string Formula;
		public int Weight;

		public short? OverrideMaterialTypeIdToGrab;
		/// <summary>
		/// Null means the material has no such transition.
		/// </summary>
		public short? PickUpInto;
		public short? MinesInto;
		public short? BuildsInto;

		public short? TurnsOnInto;
		public short? TurnsOffInto;
		public short? RotatesRightInto;
		public short? RotatesLeftInto;
		public short? GrowsInto;
		public bool? OverrideBlocksVisibility;

		public ColorSampler ColorSampler;

		public List<Reaction> ReactionsList;
		public Reaction[] Reactions;

		public List<Reaction> BlenderGunReactionsList;
		public Reaction[] BlenderGunReactions;

		public CondensationRule Condensation;
		public EvaporationRule Evaporation;
		public IgnitionRule Ignition;
		public FireRule Fire;

		public DropTable DropTable;

		#region Material ID filter helpers
		/// <summary>
		/// Converts an index in the filtered list to the actual material ID.
		/// </summary>
		public static short BaseId(short id) => (short) (id & BASE_ID_MASK);

		/// <summary>
		/// A normal id has both top bits clear. Any id with bit 15 set is negative as a short, so
		/// non-negative ids with bit 14 clear are always normal.
		/// </summary>
		public static bool IsNormal(short id) => (id & SENSOR_BIT) == 0;

		public static bool IsMatchFilterOffset(short id) => (id & QUADRANT_MASK) == MATCH_FILTER_BIT;

		public static bool IsNonMatchFilterOffset(short id) => (id & QUADRANT_MASK) == NON_MATCH_FILTER_BIT;

		/// <summary>
		/// OUT_OF_BOUNDS (-2, 0xFFFE) has both top bits set, so without these checks it would read
		/// as a sensor offset; AIR is excluded in the same way.
		/// </summary>
		public static bool IsSensorOffset(short id) => id != Materials.AIR && id != OUT_OF_BOUNDS && (id & SENSOR_BIT) == SENSOR_BIT;


		/// <summary>
		/// For example, base id 5 becomes 0x4005 = 16389. Any existing quadrant bits are stripped
		/// first, so converting an already offset id does not stack bits.
		/// </summary>
		public static short ToMatchFilterOffset(short normalId) => (short) (BaseId(normalId) | MATCH_FILTER_BIT);

		/// <summary>
		/// For example, base id 5 becomes 0x8005, which is -32763 as a short.
		/// </summary>
		public static short ToNonMatchFilterOffset(short normalId) => (short) (BaseId(normalId) | NON_MATCH_FILTER_BIT);

		/// <summary>
		/// For example, base id 5 becomes 0xC005, which is -16379 as a short.
		/// </summary>
		public static short ToSensorOffset(short normalId) => (short) (BaseId(normalId) | SENSOR_BIT);

		#endregion

		#region Raw and resolved data from MaterialType.cs
		public short MaterialTypeId { get; protected set; }

		public void SetMaterialTypeId(short materialTypeId) => MaterialTypeId = materialTypeId;

		public MaterialType MaterialType { get; protected set; }

		public string Name => NameOverride ?? MaterialType.Name;

		public string GetLocalizedNameWithBackup()
		{
			if (MaterialType.LocIdName == null) return MaterialType.Name;

			string name = TranslationServer.Translate(MaterialType.LocIdName);

			// The mass number is appended only when both counts are non-zero. For example, 6
			// protons and 8 neutrons give "-14".
			if (MaterialType.ProtonNumber != 0 && MaterialType.NeutronNumber != 0)
			{
				var massNumber = MaterialType.ProtonNumber + MaterialType.NeutronNumber;

				name += $"-{massNumber}";
			}

			// Translate returns the key itself when no entry exists, and then the raw name is used
			// instead.
			return name.Equals(MaterialType.LocIdName) ? MaterialType.Name : name;
		}
		public string Description => MaterialType.Description;
		public MaterialState State => MaterialType.State;
		public DecaySettings DecaySettings => MaterialType.DecaySettings;

		public bool CutsThroughDiagonals { get; protected set; }
		public short[] DissolvesInto { get; protected set; }

		public int HealthChange => HealthChangeOverride ?? MaterialType.HealthChange;

		public int Viscosity => MaterialType.Viscosity;
		public Composition Composition => MaterialType.Composition;
		public int Friction => MaterialType.Friction;
		public int AcidDamage => MaterialType.AcidDamage;

		public bool IsInteractable => MaterialType.IsInteractable;

		public bool IsUnstable => MaterialType.IsUnstable;

		public int? RequiredSupportDirection => MaterialType.RequiredSupportDirection;

		public bool DoNotBlockLaser => MaterialType.DoNotBlockLaser;

		public bool IsBuilt => MaterialType.IsBuilt;

		public bool IsMechanical => MaterialType.IsMechanical;

		public bool IsFoodIngredient => MaterialType.IsFoodIngredient;

		public bool CanPickUpStatic => MaterialType.CanPickUpStatic;

		public float ActorFriction => MaterialType.ActorFriction ?? 1f;

		public float Bounciness => MaterialType.Bounciness;

		public bool CanBeCutByPlasma => MaterialType.CanBeCutByPlasma;

		public bool IsOnFire => MaterialType.IsBurning;

		public Color? LightColor => MaterialType.LightColor;

		public int? LightRange => MaterialType.LightRange;

		/// <summary>
		/// Gases get negative gravity, so their bullets rise.
		/// </summary>
		public float BulletGravity => State != MaterialState.Gas ? 1500f : -1500f;

		public short? DefaultTemperature => MaterialType.DefaultTemperature;

		public short? ThermalConductivity => MaterialType.ThermalConductivity;

		public short? ConductanceDivisor => MaterialType.ConductanceDivisor;

		public EightWayDirection Direction => MaterialType.Direction;

		public bool SuppressInGuide => MaterialType.SuppressInGuide;

		public int Hardness => MaterialType.Hardness;

		public bool CanBeMined()
		{
			if (MinesInto == null && DropTable == null)
			{
				return false;
			}

			// A drill tier equal to the hardness can still mine.
			var drillTier = Game.LocalPlayerSaveData.UpgradeLevels["Drill"];

			Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalAvatar.PlayerId, out var snapshot);
			if (snapshot == null)
			{
				return false;
			}

			if (Hardness > drillTier)
			{
				return false;
			}

			return true;
		}

		public bool CanBeCrowbarred()
		{
			return IsBuilt && MinesInto != null;
		}

		public bool IsOn => MaterialType.IsOn;

		public int? WireIndex => MaterialType.WireIndex;

		public bool IsProgrammable => MaterialType.ProgrammableDelegate != null;

		public string ProgrammableDelegate => MaterialType.ProgrammableDelegate;

		public GrowthRule[] GrowthRules => MaterialType.GrowthRules;

		public GrowthMediumType? GrowthMediumType => MaterialType.GrowthMedium;

		public int MaterialAudioTypeId => MaterialType.MaterialAudioTypeId;

		/// <summary>
		/// Without an override, only static and solid materials collide with actors.
		/// BlocksVisibility uses the same default.
		/// </summary>
		public bool ActorsCollide => OverrideActorCollision ?? (State == MaterialState.Static || State == MaterialState.Solid);

		public bool? OverrideActorCollision => MaterialType.OverrideActorCollision;

		public bool BlocksVisibility => OverrideBlocksVisibility ?? (State == MaterialState.Static || State == MaterialState.Solid);

		public Color Color = Colors.White;
		/// <summary>
		/// Color at location using the colorsampler, or default if there is no colorsampler for this material
		/// </summary>
		public Color GetColor(int x, int y, int tick)
		{
			// The returned color comes from the index. The Color field and ColorSampler are not
			// read here.
			MaterialColorIndex.TryGetColor(MaterialTypeId, x, y, tick, out var returnedColor);
			return returnedColor;
		}

		public void ResolveColorSampler()
		{
			if (!string.IsNullOrEmpty(MaterialType.ColorDelegate) && MaterialColorDelegates.Lookup.TryGetValue(MaterialType.ColorDelegate, out var delegateForColor))
			{
				ColorSampler = delegateForColor(this);
			}
			else
			{
				ColorSampler = null;
			}
		}
		#endregion

		public bool IsForeground
		{
			get
			{
				// Gases and liquids always draw in the foreground, whatever the type says.
				if(State == MaterialState.Gas || State == MaterialState.Liquid)
				{
					return true;
				}

				return MaterialType.IsForeground;
			}
		}

		public bool IsBreathable
		{
			get
			{
				// Solids are not breathable
				if (State == MaterialState.Solid)
				{
					return false;
				}

				// No matter how used to or tainted the atmosphere the climber may be, they are unlikely to be breathing liquid water.
				if (State == MaterialState.Liquid)
				{
					return false;
				}

				// Only oxygen is breathable among the gases
				if (State == MaterialState.Gas)
				{
					if (MaterialTypeId == Materials.OXYGEN_GAS)
					{
						return true;
					}
					else
					{
						return false;
					}
				}

				// Any other state is presumed breathable
				return true;
			}
		}

		/// <summary>
		/// A reaction with the same name replaces the existing one in place and keeps its priority
		/// order. Step reads only the array, so ConvertReactionList must run after adding.
		/// </summary>
		public void AddReaction(Reaction reaction)
		{
			// Lazy init needed?
			if (ReactionsList == null)
			{
				ReactionsList = new();
			}

			// Replace a reaction with the same name
			for (int i = 0; i < ReactionsList.Count; i++)
			{
				if (reaction.Name == ReactionsList[i].Name)
				{
					ReactionsList[i] = reaction;
					return;
				}
			}

			// New reaction to be added
			ReactionsList.Add(reaction);
		}

		public void ConvertReactionList()
		{
			// An empty array rather than null, so callers can index or loop without a check.
			Reactions = ReactionsList != null ? ReactionsList.ToArray() : new Reaction[0];
		}

		public void ConvertBlenderGunReactionList()
		{
			BlenderGunReactions = BlenderGunReactionsList != null ? BlenderGunReactionsList.ToArray() : new Reaction[0];
		}

		public int ExplosionRadius => MaterialType.ExplosionRadius;

		public bool CanPickUp => State != MaterialState.Static && State != MaterialState.Plasma;

		public BaseMaterial(short materialTypeId, MaterialType type)
		{
			MaterialTypeId = materialTypeId;
			MaterialType = type;
			Color = type.Color;
			// Alpha of zero or less means fully opaque.
			Color.A = type.Alpha > 0 ? type.Alpha : 1f;
			DissolvesInto = type.DissolvesInto;
		}

		public void SetMaterialType(MaterialType type)
		{
			MaterialType = type;
			Color = type.Color;
			Color.A = type.Alpha > 0 ? type.Alpha : 1f;
			DissolvesInto = type.DissolvesInto;
		}

		/// <summary>
		/// A rule the type lacks leaves the current field unchanged.
		/// </summary>
		public void ConvertNamesToIds()
		{
			if (MaterialType.Condensation != null)
			{
				Condensation = new CondensationRule(MaterialType.Condensation);
			}
			if (MaterialType.Evaporation != null)
			{
				Evaporation = new EvaporationRule(MaterialType.Evaporation);
			}
			if(MaterialType.Ignition != null)
			{
				Ignition = new IgnitionRule(MaterialType.Ignition);
			}
			if(MaterialType.Fire != null)
			{
				Fire = new FireRule(MaterialType.Fire);
			}
		}

		private bool IsReactionValid(int idx, int posX, int posY, SimField field, int tick, Reaction reaction)
		{
			// Blender reactions are never triggered by the normal step.
			if (reaction.Blender) return false;

			// A non-zero Probability passes one roll in Probability. For example, 4 passes when
			// the roll is a multiple of 4, about 25%. Zero means no roll at all.
			if (reaction.Probability != 0 && RNG.Roll(posX, posY, tick) % reaction.Probability != 0)
			{
				return false;
			}

			int numToBeConsumed = reaction.InputTypeCount;
			// Extra free cells the output needs. Each air neighbour lowers it. For example, 1
			// input cell producing 3 output cells needs 2 air neighbours.
			int cellCountOffset = reaction.OutputCellCount - reaction.InputCellCount;
			int numCatalysts = reaction.CatalystTypeCount;

			// Not near correct voltage (for electrolysis)
			if (reaction.Electrolysis && !Simulation.IsElectrolysisAtPosition(posX, posY))
			{
				return false;
			}

			#region Reaction Temperature
			if (reaction.Temperature != null)
			{
				// Temperature is a minimum. Cells at or above it may react.
				var temperature = field.GetHeatmap(idx);

				if (temperature < (int)reaction.Temperature) return false;
				
			}
			#endregion

			#region Reactions with inputs

			// No inputs to consume and no extra cells needed
			if (numToBeConsumed == 0 && cellCountOffset <= 0)
			{
				return true;
			}

			// Up to four input types and two catalysts are unpacked into locals. Slots beyond the
			// count, or beyond the array length, stay at type 0 with amount 0, and a zero amount
			// never matches.
			int type1 = 0, type2 = 0, type3 = 0;
			int amt1 = 0, amt2 = 0, amt3 = 0;

			int curType = reaction.InputTypes.Length > 0 ? reaction.InputTypes[0] : 0;
			int curAmt = reaction.InputAmounts.Length > 0 ? reaction.InputAmounts[0] : 0;
			if (reaction.InputTypeCount > 1)
			{
				type1 = reaction.InputTypes.Length > 1 ? reaction.InputTypes[1] : 0;
				amt1 = reaction.InputAmounts.Length > 1 ? reaction.InputAmounts[1] : 0;
			}
			if (reaction.InputTypeCount > 2)
			{
				type2 = reaction.InputTypes.Length > 2 ? reaction.InputTypes[2] : 0;
				amt2 = reaction.InputAmounts.Length > 2 ? reaction.InputAmounts[2] : 0;
			}
			if (reaction.InputTypeCount > 3)
			{
				type3 = reaction.InputTypes.Length > 3 ? reaction.InputTypes[3] : 0;
				amt3 = reaction.InputAmounts.Length > 3 ? reaction.InputAmounts[3] : 0;
			}

			int currentCatalystType = 0;
			int currentCatalystAmt = 0;
			int catalyst2Type = 0;
			int catalyst2Amt = 0;
			if (reaction.CatalystTypeCount > 0)
			{
				currentCatalystType = reaction.CatalystTypes.Length > 0 ? reaction.CatalystTypes[0] : 0;
				currentCatalystAmt = reaction.CatalystAmounts.Length > 0 ? reaction.CatalystAmounts[0] : 0;
			}
			if (reaction.CatalystTypeCount > 1)
			{
				catalyst2Type = reaction.CatalystTypes.Length > 1 ? reaction.CatalystTypes[1] : 0;
				catalyst2Amt = reaction.CatalystAmounts.Length > 1 ? reaction.CatalystAmounts[1] : 0;
			}
			#endregion

			// For each neighbor
			for(int i = 0; i < NEIGHBOR_OFFSETS.Length; i++)
			{
				var (dx, dy) = NEIGHBOR_OFFSETS[i];

				// Fast barrier check for diagonal
				if (dx != 0 && dy != 0 && IsDiagonalSealed(posX, posY, dx, dy, field))
				{
					continue;
				}

				var mat = field.Get(posX + dx, posY + dy);
				if (mat == -1)
				{
					// Air counts toward the free cells needed for extra output
					cellCountOffset--;
					continue;
				}

				#region Reaction check
				// Each neighbour counts toward at most one slot: the first one in the order input
				// 0..3, then catalyst 1..2, that still needs units. Reordering these blocks
				// changes which reactions qualify when types overlap.
				if (curAmt > 0 && mat == curType)
				{
					curAmt--;
					if (curAmt == 0) numToBeConsumed--;
					// Early exit check
					if (numToBeConsumed == 0 && cellCountOffset <= 0 && numCatalysts <= 0)
					{
						return true;
					}
					continue;
				}
				if (amt1 > 0 && mat == type1)
				{
					amt1--;
					if (amt1 == 0) numToBeConsumed--;
					// Early exit check
					if (numToBeConsumed == 0 && cellCountOffset <= 0 && numCatalysts <= 0)
					{
						return true;
					}
					continue;
				}
				if (amt2 > 0 && mat == type2)
				{
					amt2--;
					if (amt2 == 0) numToBeConsumed--;
					// Early exit check
					if (numToBeConsumed == 0 && cellCountOffset <= 0 && numCatalysts <= 0)
					{
						return true;
					}
					continue;
				}
				if (amt3 > 0 && mat == type3)
				{
					amt3--;
					if (amt3 == 0) numToBeConsumed--;
					// Early exit check
					if (numToBeConsumed == 0 && cellCountOffset <= 0 && numCatalysts <= 0)
					{
						return true;
					}
					continue;
				}

				if (currentCatalystAmt > 0 && mat == currentCatalystType)
				{
					currentCatalystAmt--;
					if (currentCatalystAmt == 0) numCatalysts--;
					// Early exit check
					if (numToBeConsumed == 0 && cellCountOffset <= 0 && numCatalysts <= 0)
					{
						return true;
					}
					continue;
				}
				if (catalyst2Amt > 0 && mat == catalyst2Type)
				{
					catalyst2Amt--;
					if (catalyst2Amt == 0) numCatalysts--;
					// Early exit check
					if (numToBeConsumed == 0 && cellCountOffset <= 0 && numCatalysts <= 0)
					{
						return true;
					}
					continue;
				}
				#endregion
			}

			// Also reached when the neighbours run out. All inputs must be exhausted, enough air
			// must be found and every catalyst must be met.
			return numToBeConsumed == 0 && cellCountOffset <= 0 && numCatalysts <= 0;
		}

		/// <summary>
		/// Applies a reaction that IsReactionValid accepted at this cell. This cell is one unit of
		/// its own input; the neighbours are then walked in the check's order and matched by its
		/// rules, so exactly the input amounts are used up. The outputs fill this cell first, then
		/// the other used-up cells, then air cells; used-up cells left without an output become
		/// air. Catalysts are not touched.
		/// Every output takes this cell's heat plus the reaction's change in temperature.
		/// </summary>
		private void DoReaction(int posX, int posY, SimField field, int tick, Reaction reaction)
		{
			short outputHeat = ShortMath.Add(field.GetHeatmap(posX, posY), reaction.ChangeInTemperature ?? 0);

			// Units still to be taken for each input slot
			Span<int> amountsLeft = stackalloc int[reaction.InputTypeCount];
			for (int i = 0; i < amountsLeft.Length; i++)
			{
				amountsLeft[i] = i < reaction.InputAmounts.Length ? reaction.InputAmounts[i] : 0;
			}

			// This cell is always used up, so it comes first
			Span<Vector2I> usedUp = stackalloc Vector2I[NEIGHBOR_OFFSETS.Length];
			Span<Vector2I> air = stackalloc Vector2I[NEIGHBOR_OFFSETS.Length];
			int usedUpCount = 0;
			int airCount = 0;
			usedUp[usedUpCount++] = new Vector2I(posX, posY);
			short selfMat = field.Get(posX, posY);
			for (int slot = 0; slot < amountsLeft.Length && slot < reaction.InputTypes.Length; slot++)
			{
				if (amountsLeft[slot] > 0 && selfMat == reaction.InputTypes[slot])
				{
					amountsLeft[slot]--;
					break;
				}
			}

			for (int i = 0; i < NEIGHBOR_OFFSETS.Length; i++)
			{
				var (dx, dy) = NEIGHBOR_OFFSETS[i];

				if (dx == 0 && dy == 0) continue;
				if (dx != 0 && dy != 0 && IsDiagonalSealed(posX, posY, dx, dy, field))
				{
					continue;
				}

				var pos = new Vector2I(posX + dx, posY + dy);
				var mat = field.Get(pos);
				if (mat == Materials.AIR)
				{
					air[airCount++] = pos;
					continue;
				}

				// A cell counts toward the first input slot that still needs units
				for (int slot = 0; slot < amountsLeft.Length && slot < reaction.InputTypes.Length; slot++)
				{
					if (amountsLeft[slot] > 0 && mat == reaction.InputTypes[slot])
					{
						amountsLeft[slot]--;
						usedUp[usedUpCount++] = pos;
						break;
					}
				}
			}

			short[] outputs = reaction.OutputsAsArray;
			int outputIndex = 0;
			for (int i = 0; i < usedUpCount; i++)
			{
				if (outputIndex < outputs.Length)
				{
					field.Set(usedUp[i], outputs[outputIndex++]);
					field.SetHeatmap(usedUp[i], outputHeat);
				}
				else
				{
					field.Set(usedUp[i], Materials.AIR);
					field.SetHeatmapToAmbientValue(usedUp[i]);
				}
				field.SetUpdatedWithinCurrentTick(usedUp[i]);
			}

			// Outputs beyond the used-up cells spill into the air around
			for (int i = 0; i < airCount && outputIndex < outputs.Length; i++)
			{
				field.Set(air[i], outputs[outputIndex++]);
				field.SetHeatmap(air[i], outputHeat);
				field.SetUpdatedWithinCurrentTick(air[i]);
			}
		}

		/// <summary>
		/// Determines if a diagonal move/check between two neighbor cells is "sealed" (blocked) by coincident static materials. Used to enforce anti-corner-cut rules for diagonal motion, diagonal shifts, and diagonal reaction checks.
		/// Given a center at (centerX, centerY) and a diagonal offset (dx, dy), the method checks:
		///     - horizontal neighbor: (centerX + dx, centerY)
		///     - vertical neighbor: (centerX, centerY + dy)
		/// If both of these neighbors are static, the diagonal crossing is considered physically blocked.
		/// </summary>
		/// <param name="centerX">X coordinate of the central (source) cell.</param>
		/// <param name="centerY">Y coordinate of the central (source) cell.</param>
		/// <param name="dx">Diagonal X offset. Typically -1 or 1.</param>
		/// <param name="dy">Diagonal Y offset. Typically -1 or 1.</param>
		/// <param name="field">The simulation field containing the materials for bounds and static checks.</param>
		/// <returns>True when the diagonal is sealed by two adjacent static neighbors; false otherwise.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected static bool IsDiagonalSealed(int centerX, int centerY, int dx, int dy, SimField field)
		{
			int h_x = centerX + dx;
			int h_y = centerY;

			int v_x = centerX;
			int v_y = centerY + dy;

			var hMat = field.Get(h_x, h_y);
			var vMat = field.Get(v_x, v_y);

			bool hStatic = Materials.IsStatic(hMat);
			bool vStatic = Materials.IsStatic(vMat);

			return hStatic && vStatic;
		}

		/// <summary>
		/// Indexes into the 3x3 NEIGHBOR_OFFSETS, where 0, 2, 6 and 8 are the corners.
		/// </summary>
		private bool isCornerCoord(int index) => index == 0 || index == 2 || index == 6 || index == 8;


		public virtual bool OnImpact(int sourceX, int sourceY, int targetX, int targetY, SimField field, int tick)
		{
			return false;
		}

		/// <summary>
		/// Given filter coordinates relative to an impact and the cell it just hit, determine if the position opposite to the impacting material is in bounds and passes the filter
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool TryMatchFilter(bool isMatch, int impacterPosX, int impacterPosY, int impactPosX, int impactPosY, SimField field, int tick)
		{
			var impacterIdx = field.Index(impacterPosX, impacterPosY);
			var impacterTypeId = field.Get(impacterIdx);

			if (impacterTypeId == OUT_OF_BOUNDS || impacterTypeId == Materials.AIR) return false;

			// The filter cell's quadrant bits are stripped so its base id can be compared with the
			// impacter's plain id.
			var impactedTypeId = BaseId(field.Get(impactPosX, impactPosY));
			if (isMatch && impacterTypeId != impactedTypeId) return false;
			if (!isMatch && impacterTypeId == impactedTypeId) return false;

			// Determine the direction of the impact
			Utils.GetDirectionOffset(
				Utils.GetOppositeDirection(Utils.GetDirectionOfPositionRelateToOrigin(impactPosX, impactPosY, impacterPosX, impacterPosY)),
				out var dx1, out var dy1
			);

			var targetDestinationX = impactPosX + dx1;
			var targetDestinationY = impactPosY + dy1;
			var targetDestinationIdx = field.Index(targetDestinationX, targetDestinationY);
			var targetDestinationTypeId = field.Get(targetDestinationX, targetDestinationY);

			if (targetDestinationTypeId == OUT_OF_BOUNDS || targetDestinationTypeId != Materials.AIR) return false;

			// SUCCESS
			SwapWithTarget(impacterIdx, impacterPosX, impacterPosY, targetDestinationIdx, targetDestinationX, targetDestinationY, field, tick);
			return true;
		}
		
		public static bool MatchSensor(int posX, int posY, short materialTypeIdToDetect, SimField field, int tick)
		{
			Span<Vector2I> coords = stackalloc Vector2I[8];
			Utils.GetAdjacent(posX, posY, coords);
			var matched = false;
			foreach (var coord in coords)
			{
				if (field.Get(coord) == materialTypeIdToDetect)
				{
					matched = true;
					break;
				}
			}

			// Only the first neighbour that can switch changes per call. The sensor always returns
			// true, so nothing moves into it.
			if (matched)
			{
				// Turn on from child
				foreach (var coord in coords)
				{
					var idx = field.Get(coord);
					if (idx == Materials.AIR) continue;

					var mat = Utils.ToMaterial(idx);
					if (mat == null) continue;

					if (mat.TurnsOnInto != null)
					{
						field.Set(coord, (short) mat.TurnsOnInto);
						field.SetUpdatedWithinCurrentTick(coord);
						break;
					}
				}
			}
			else
			{
				// Turn off from child
				foreach (var coord in coords)
				{
					var idx = field.Get(coord);
					if (idx == Materials.AIR) continue;

					var mat = Utils.ToMaterial(idx);
					if (mat == null) continue;

					if (mat.TurnsOffInto != null)
					{
						field.Set(coord, (short) mat.TurnsOffInto);
						field.SetUpdatedWithinCurrentTick(coord);
						break;
					}
				}
			}

			// Doesn't let anything move
			return true;
		}

		public virtual bool OnInteract(Vector2I pos, SimField field, int tick)
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool IsUnsupported(int posX, int posY, SimField field, int tick)
		{
			// With a required support direction, a missing static or solid support mines the cell
			// right here. It returns false so the caller does not also make it fall.
			int supportCount = 0;
			if(RequiredSupportDirection != null)
			{
				var direction = (EightWayDirection) RequiredSupportDirection;

				// Get the specific offset for the direction
				Utils.GetDirectionOffset(direction, out var dx, out var dy);

				// Compute the neighbor's position
				var neighborPos = new Vector2I(posX + dx, posY + dy);

				// Get the material at the neighbor's position
				var neighborMatIndex = field.Get(neighborPos);

				// Ensure the neighbor is valid (not AIR and not OUT_OF_BOUNDS)
				if (neighborMatIndex >= 0)
				{
					var m = Utils.ToMaterial(neighborMatIndex);
					if (m != null)
					{
						// Check if the neighbor is static
						if (m.State == MaterialState.Static)
							return false; // Static neighbor found; not unsupported

						// Check if the neighbor is solid
						if (m.State == MaterialState.Solid)
							return false; // Solid neighbor found; not unsupported
					}
				}

				// No static or solid support found
				Simulation.Mine(field, posX, posY, int.MaxValue, false, -1);
				return false; // Already mined
			}

			// Check all four orthogonal neighbors for static materials
			foreach (var move in ORTHOGONAL_MOVES)
			{
				// Get the offset for the current direction
				Utils.GetDirectionOffset(move, out var dx, out var dy);
				// Compute the neighbor's position
				var neighborPos = new Vector2I(posX + dx, posY + dy);
				// Get the material at the neighbor's position
				var neighborMatIndex = field.Get(neighborPos);

				// Ensure the neighbor is valid (not AIR and not OUT_OF_BOUNDS)
				if (neighborMatIndex >= 0)
				{
					// Check if the neighbor is static
					if (Utils.ToMaterial(neighborMatIndex)?.State == MaterialState.Static)
					{
						supportCount += 1;
						// RollPct is keyed on position and tick, so the result repeats for the
						// same cell on the same tick.
						if (supportCount > 1) return RNG.RollPct(posX, posY, tick, 64); // Roll for confirmation of persistence
					}
				}
			}

			// No static support found
			return true;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public virtual bool Step(int posX, int posY, SimField field, int tick)
		{
			if (field == null)
			{
				return false;
			}

			// Ignore filters
			if (!IsNormal(MaterialTypeId))
			{
				return false;
			}

			var idx = field.Index(posX, posY);

			// Decay needed?
			if (DecaySettings != null && TryDecay(idx, posX, posY, field, tick))
			{
				return true;
			}

			// Preempt reactions
			if (Reactions?.Length > 0)
			{
				// Interaction needed?
				foreach (var reaction in Reactions)
				{
					if (IsReactionValid(idx, posX, posY, field, tick, reaction))
					{
						DoReaction(posX, posY, field, tick, reaction);
						return true;
					}
				}
			}

			// Attempting ignition from adjacent temperature should be decreased frequency because most high temperatures will lead to gasification
			var fullBurnTick = (tick & 0b100) == 0;
			if (fullBurnTick)
			{
				// The result is ignored. Ignition changes the cell but does not stop the rest of
				// the step.
				TryIgniteFromHeat(idx, posX, posY, field, tick);
			}

			// Condensation needed?
			if (Condensation != null && TryCondense(idx, posX, posY, field, tick))
			{
				return true;
			}

			// Evaporation needed?
			if (Evaporation != null && TryEvaporate(idx, posX, posY, field, tick))
			{
				return true;
			}

			// Combustion needed?
			if (Fire != null && IsOnFire && TryCombust(idx, posX, posY, field, tick))
			{
				return true;
			}

			// Growth rules needed?
			if ((fullBurnTick || Client.IsPlantGrowthAccelerated) && GrowthRules != null)
			{
				Growth.TryGrow(this, posX, posY, field, tick);
			}

			// Default Move
			switch (State)
			{
				case MaterialState.Static:
					// Static cells move only when flagged unstable and found unsupported, and then
					// they fall like solids.
					if (IsUnstable && IsUnsupported(posX, posY, field, tick))
					{
						return StepSolid(posX, posY, field, tick) != FallResult.None;
					}

					return false;
				case MaterialState.Solid:
					var solidResult = StepSolid(posX, posY, field, tick);
					if (solidResult == FallResult.DiagonalDown)
					{
						Audio.AddMaterialAudioTypeInstanceForFrame(MaterialAudioTypeId);
					}

					return solidResult != FallResult.None;
				case MaterialState.Liquid:
					var liquidResult = StepLiquid(posX, posY, field, tick);
					if (liquidResult == FallResult.DiagonalDown)
					{
						Audio.AddMaterialAudioTypeInstanceForFrame(MaterialAudioTypes.LIQUID_MATERIAL);
					}

					return liquidResult != FallResult.None;
				case MaterialState.Gas:
					return StepGas(posX, posY, field, tick);
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public virtual FallResult StepSolid(int posX, int posY, SimField field, int tick)
		{
			// Try down
			if (TryShift(posX, posY, EightWayDirection.Down, field, tick))
			{
				return FallResult.Down;
			}

			// Check if it moved diagonally
			var currentMaterial = field.Get(posX, posY + 1);

			// Skip diagonal checks if the material below is OUT_OF_BOUNDS or AIR
			if (currentMaterial != OUT_OF_BOUNDS && currentMaterial != Materials.AIR)
			{
				var isDefaultBelowCellType = Materials.IsStatic(currentMaterial) || Materials.IsSolid(currentMaterial) || !IsNormal(currentMaterial);
				if (isDefaultBelowCellType)
				{
					// Higher friction of the cell below makes diagonal sliding less likely. A
					// material with no friction value gives 0 and always tries to slide.
					var friction = Materials.GetActorFriction(currentMaterial).GetValueOrDefault();
					if (!RNG.RollPct(posX, posY, tick, (int)friction))
					{
						// One random bit picks which diagonal to try first, so piles do not lean
						// to one side.
						if ((RNG.Roll(posX, posY, tick) & 1) == 0)
						{
							// Try down-left
							if (TryShift(posX, posY, EightWayDirection.DownLeft, field, tick))
							{
								return FallResult.DiagonalDown;
							}

							// Try down-right
							if (TryShift(posX, posY, EightWayDirection.DownRight, field, tick))
							{
								return FallResult.DiagonalDown;
							}
						}
						else
						{
							// Try down-right
							if (TryShift(posX, posY, EightWayDirection.DownRight, field, tick))
							{
								return FallResult.DiagonalDown;
							}

							// Try down-left
							if (TryShift(posX, posY, EightWayDirection.DownLeft, field, tick))
							{
								return FallResult.DiagonalDown;
							}
						}
					}
				}
			}

			// Try swap with material above?
			var materialAbove = field.Get(posX, posY - 1);
			// Only a real material above (id >= 0) can swap down into this cell. Weight rules in
			// CanShiftToLiquid decide whether it does.
			if (materialAbove >= 0 && TryShift(posX, posY, EightWayDirection.Up, field, tick))
			{
				return FallResult.Up;
			}

			return FallResult.None;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public virtual FallResult StepLiquid(int posX, int posY, SimField field, int tick)
		{
			// 1. Try to fall down
			if (TryShift(posX, posY, EightWayDirection.Down, field, tick))
			{
				return FallResult.Down;
			}

			var r = RNG.Roll(posX, posY, tick);
			// 2. Check viscosity: skip if not a turn to move
			//    Example: Viscosity = 64 => v-1 = 63 => (r & 63) != 0 => ~98.4% chance to skip.
			if (Viscosity > 0 && (r & (Viscosity - 1)) != 0)
			{
				return FallResult.None;
			}

			// 3. Randomly pick whether to try diagonals first or horizontals first
			//    (In a random order to avoid a systematic left or right bias.)
			bool tryDiagonalsFirst = ((r >>> 16) & 1) == 0; // random   bit from offset 16 for "diagonal first?"
			bool tryLeftBeforeRight = ((r >>> 17) & 1) == 0; // random   bit from offset 17 for "horizontal left-first?"

			// 4. Try diagonal-down (DownLeft / DownRight) first or second
			if (tryDiagonalsFirst)
			{
				// DownLeft, then DownRight // random direction within diagonal
				if (TryShift(posX, posY, EightWayDirection.DownLeft, field, tick))
				{
					return FallResult.DiagonalDown;
				}

				if (TryShift(posX, posY, EightWayDirection.DownRight, field, tick))
				{
					return FallResult.DiagonalDown;
				}
			}
			else
			{
				// DownRight, then DownLeft // random direction within diagonal
				if (TryShift(posX, posY, EightWayDirection.DownRight, field, tick))
				{
					return FallResult.DiagonalDown;
				}

				if (TryShift(posX, posY, EightWayDirection.DownLeft, field, tick))
				{
					return FallResult.DiagonalDown;
				}
			}

			// 5. Try horizontal (Left or Right) first or second
			if (tryLeftBeforeRight)
			{
				// Left, then Right // random direction within sideways
				if (TryShift(posX, posY, EightWayDirection.Left, field, tick))
				{
					return FallResult.LeftRight;
				}

				if (TryShift(posX, posY, EightWayDirection.Right, field, tick))
				{
					return FallResult.LeftRight;
				}
			}
			else
			{
				// Right, then Left // random direction within sideways
				if (TryShift(posX, posY, EightWayDirection.Right, field, tick))
				{
					return FallResult.LeftRight;
				}

				if (TryShift(posX, posY, EightWayDirection.Left, field, tick))
				{
					return FallResult.LeftRight;
				}
			}

			return FallResult.None;
		}

		// Arbitrary primes to keep things chaotic
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static uint StepGas_HashPosition(int posX, int posY, int tick)
		{
			// The tick factor is a long literal, so the product is taken in 64 bits and then
			// truncated to uint.
			uint hash = (uint) (posX * 374761393 + posY * 668265263 + tick * 2246822519L);
			hash = (hash ^ (hash >> 13)) * 1274126177;
			return hash ^ (hash >> 16);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool StepGas(int posX, int posY, SimField field, int tick)
		{
			// Single hash pass
			uint hash = StepGas_HashPosition(posX, posY, tick);

			bool upFirst = (hash & 1) == 0;
			bool horizLeftFirst = ((hash >> 1) & 1) == 0;

			var mid = upFirst ? EightWayDirection.UpLeft : EightWayDirection.UpRight;
			var right = upFirst ? EightWayDirection.UpRight : EightWayDirection.UpLeft;

			var left = horizLeftFirst ? EightWayDirection.Right : EightWayDirection.Left;
			var right3 = horizLeftFirst ? EightWayDirection.Left : EightWayDirection.Right;


			// Straight up is always tried first. The hash only orders the horizontal and diagonal
			// fallbacks.
			return TryShift(posX, posY, EightWayDirection.Up, field, tick) ||
				TryShift(posX, posY, left, field, tick) ||
				TryShift(posX, posY, right3, field, tick) ||
				TryShift(posX, posY, mid, field, tick) ||
				TryShift(posX, posY, right, field, tick);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool CanShiftToTarget(int idx, SimField field, EightWayDirection direction, int tick)
		{
			if (field == null)
			{
				return false;
			}

			var toMaterialIdx = field.Get(idx);

			if (toMaterialIdx == Materials.AIR)
			{
				return true;
			}

			// Out-of-bounds cells accept a move only when the field allows cells to leave.
			if (toMaterialIdx == OUT_OF_BOUNDS)
			{
				return field.AllowMovingOutOfBounds;
			}

			// Cannot shift into our own material
			if (toMaterialIdx == MaterialTypeId)
			{
				return false;
			}

			return CanShiftToMaterialType(toMaterialIdx, direction, tick);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool CanShiftToMaterialType(short targetMaterialIndex, EightWayDirection direction, int tick)
		{
			if (Materials.IsStatic(targetMaterialIndex))
			{
				return false;
			}
			else if (Materials.IsSolid(targetMaterialIndex))
			{
				return false;
			}
			else if (Materials.IsLiquid(targetMaterialIndex))
			{
				return CanShiftToLiquid(targetMaterialIndex, direction, tick);
			}
			else if (Materials.IsGas(targetMaterialIndex))
			{
				return CanShiftToGas(targetMaterialIndex, direction);
			}

			// Not a static, solid, liquid, or gas
			return false;
		}

		// Solids and liquids can displace a liquid depending on weight; solids only every fourth tick.
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool CanShiftToLiquid(short targetMaterialIndex, EightWayDirection direction, int tick)
		{
			// Heavier solids sink through lighter liquids only on every fourth tick, which slows
			// sinking. Lighter ones rise at once. For example, weight 10 over weight 5 sinks only
			// when tick % 4 == 0.
			if (State == MaterialState.Solid)
			{
				// Solid can sink below a liquid if its weight is greater than the liquid
				if (Utils.IsDownwards(direction))
				{
					return Weight > Materials.GetWeight(targetMaterialIndex) && tick % 4 == 0;
				}
				// Solid can rise above a liquid if its weight is less than the liquid
				else if (Utils.IsUpwards(direction))
				{
					return Weight < Materials.GetWeight(targetMaterialIndex);
				}
				// Solid can shift horizontally through a liquid every fourth tick
				else
				{
					return tick % 4 == 0;
				}
			}
			else if (State == MaterialState.Liquid)
			{
				// Liquid can shift above a liquid if its weight is less than the liquid
				if (Utils.IsUpwards(direction))
				{
					return Weight < Materials.GetWeight(targetMaterialIndex);
				}
				// Liquid can shift below a liquid if its weight is greater than the liquid
				else if (Utils.IsDownwards(direction))
				{
					return Weight > Materials.GetWeight(targetMaterialIndex);
				}
				// Liquid can shift horizontal on a liquid (j-k-l) style movement
				else
				{
					return true;
				}
			}
			// Other states cannot swap with a liquid
			else
			{
				return false;
			}
		}

		// Gas can displace another gas depending on weight. Similar movement rules to liquid.
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool CanShiftToGas(short targetMaterialIndex, EightWayDirection direction)
		{
			if (State == MaterialState.Gas)
			{
				// Compare weights of gases
				// Check if the move is upwards
				if (Utils.IsUpwards(direction))
				{
					// Gas can swap with an upward gas if its weight is less than the gas
					return Weight < Materials.GetWeight(targetMaterialIndex);
				}
				// Check if the move is downwards
				else if (Utils.IsDownwards(direction))
				{
					// Gas can swap with an downward gas if its weight is greater than the gas
					return Weight > Materials.GetWeight(targetMaterialIndex);
				}
				// Gas Horizontal case (j-k-l movement)
				else
				{
					return true;
				}
			}

			// If we arrived here, we are not a gas, and the target is a gas which we can *always* displace
			return true;
		}

		// Prevent "corner cutting" static materials so that collision with wedged materials can be preserved and predicted
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool WouldBeCuttingDiagonal(int posX, int posY, int targetX, int targetY, SimField field, int tick)
		{
			// Horizontal and vertical adjacency of Target
			int m1x = posX;
			int m1y = targetY;
			int m2x = targetX;
			int m2y = posY;

			var mat1 = field.Get(m1x, m1y);
			var mat2 = field.Get(m2x, m2y);

			// We can't cut corners with out of bounds cells
			if (mat1 == OUT_OF_BOUNDS || mat2 == OUT_OF_BOUNDS) return true;

			// We can move diagonally through air
			if (mat1 == Materials.AIR || mat2 == Materials.AIR) return false;

			// We can't cut corners with non-normal cells
			if (!IsNormal(mat1) || !IsNormal(mat2))
			{
				return true;
			}

			// Only when we are cutting a corner between materials that are both static, is it considered "hard" to do and should not be allowed
			return Materials.IsStatic(mat1) && Materials.IsStatic(mat2);
		}

		// Find the target coordinates for the desired direction, test if there is target move, if allowed by all material rules, and try shifting.
		protected bool TryShift(int sourceX, int sourceY, EightWayDirection direction, SimField field, int tick)
		{
			var sourceIdx = field.Index(sourceX, sourceY);

			Utils.GetDirectionOffset(direction, out var dx, out var dy);

			var targetX = sourceX + dx;
			var targetY = sourceY + dy;
			var targetIdx = field.Index(targetX, targetY);

			var sourceMaterialIndex = field.Get(sourceIdx);
			var targetMaterialIndex = field.Get(targetIdx);

			// Identical source and target never swap, which stops same-material cells from trading
			// places endlessly.
			if (sourceMaterialIndex == targetMaterialIndex)
			{
				return false;
			}

			// --Apply onImpact()--
			if (targetMaterialIndex != Materials.AIR && targetMaterialIndex != OUT_OF_BOUNDS)
			{
				if (IsNormal(targetMaterialIndex))
				{
					var onImpactDelegate = Materials.GetOnImpactDelegate(targetMaterialIndex);
					if (onImpactDelegate != null)
					{
						onImpactDelegate(sourceX, sourceY, targetX, targetY, field, tick);
					}
				}
				// --Side-channel handling-- for filters, after this returning true, it will just return false (crossed a filter or sensor)
				else if (IsMatchFilterOffset(targetMaterialIndex))
				{
					if (TryMatchFilter(true, sourceX, sourceY, targetX, targetY, field, tick))
					{
						return true;
					}
				}
				else if (IsNonMatchFilterOffset(targetMaterialIndex))
				{
					if (TryMatchFilter(false, sourceX, sourceY, targetX, targetY, field, tick))
					{
						return true;
					}
				}
			}

			// Prevent corner cutting for diagonal moves
			if (Utils.IsDiagonal(direction) && WouldBeCuttingDiagonal(sourceX, sourceY, targetX, targetY, field, tick))
			{
				return false; // Prevent corner cutting
			}

			// Check movement conditions based on material states
			if (CanShiftToTarget(targetIdx, field, direction, tick))
			{
				// Perform the shift
				SwapWithTarget(sourceIdx, sourceX, sourceY, targetIdx, targetX, targetY, field, tick);
				return true;
			}

			return false;
		}


		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SwapWithTarget(int sourceIdx, int sourceX, int sourceY, int targetIdx, int targetX, int targetY, SimField field, int tick)
		{
			// An out-of-bounds target means the cell leaves the field. The source becomes air at
			// ambient temperature for its row instead of swapping.
			var targetMaterialIndex = field.Get(targetIdx);

			if (targetMaterialIndex == OUT_OF_BOUNDS && field.AllowMovingOutOfBounds)
			{
				// This should be set to air
				field.SetMaterialAndHeat(sourceIdx, Materials.AIR, Game.CurrentPlanetType.GetAmbientTemperatureHeatmapValue(sourceY, !Simulation.IsDayTime));
			}
			else
			{
				field.SwapMaterialAndHeat(sourceIdx, targetIdx);
			}

			// Marking the target as updated keeps the moved cell from being stepped again later in
			// the same tick.
			field.SetUpdatedWithinCurrentTick(targetIdx);
		}

		protected bool TryCondense(int idx, int posX, int posY, SimField field, int tick)
		{
			// Check for temperature
			if (field.GetHeatmap(idx) > Condensation.Temperature)
			{
				return false;
			}

			// Does this material condense?
			if (Condensation.Probability != 0)
			{
				if (RNG.RollPctOutOfMax(posX, posY, tick) > Condensation.Probability)
				{
					return false;
				}
			}

			// Amount counts this cell. For example, Amount 3 needs 2 same-type neighbours, and
			// those two become air at ambient temperature.
			int remainingAmt = Condensation.Amount - 1;

			Span<Vector2I> coords = stackalloc Vector2I[8];
			Utils.GetAdjacent(posX, posY, coords);

			// Check for required adjacencies, if needed
			if (remainingAmt > 0)
			{
				int adjacentCount = 0;
				foreach (var coord in coords)
				{
					if (field.Get(coord) == MaterialTypeId)
					{
						adjacentCount++;
					}
				}

				if (adjacentCount < remainingAmt)
				{
					return false;
				}

				int subAmount = remainingAmt;
				foreach (var coord in coords)
				{
					if (field.Get(coord) == MaterialTypeId)
					{
						field.Set(coord, Materials.AIR);
						field.SetHeatmap(coord, Utils.GetAmbientTemperatureHeatmapValue(posY));
						field.SetUpdatedWithinCurrentTick(coord);
						subAmount--;
						if (subAmount <= 0) break;
					}
				}
			}

			field.Set(idx, Condensation.TargetMaterialTypeId);
			field.SetUpdatedWithinCurrentTick(idx);
			return true;
		}

		protected bool TryEvaporate(int idx, int posX, int posY, SimField field, int tick)
		{
			var heatmapValue = field.GetHeatmap(idx);
			// Check for temperature
			if (heatmapValue < Evaporation.Temperature)
			{
				return false;
			}

			// Does this material evaporate?
			if (Evaporation.Probability != 0)
			{
				if (RNG.RollPctOutOfMax(posX, posY, tick) > Evaporation.Probability)
				{
					return false;
				}
			}

			// Amount counts this cell. For example, Amount 3 needs 2 reachable air neighbours, and
			// both are filled with the same product at this cell's temperature.
			int remainingAmt = Evaporation.Amount - 1;

			Span<Vector2I> coords = stackalloc Vector2I[8];
			Utils.GetAdjacent(posX, posY, coords);

			// Check for required adjacencies, if needed
			short materialToBecome = Evaporation.TargetMaterialTypeId;

			// No explicit target: use the drop table, the mining result, or this material
			if (materialToBecome < 0)
			{
				if (DropTable != null)
				{
					materialToBecome = DropTable.Roll(posX, posY);
				}
				else if (MinesInto != null)
				{
					materialToBecome = (short) MinesInto;
				}
				else
				{
					materialToBecome = MaterialTypeId;
				}
			}

			if (remainingAmt > 0)
			{
				var adjacentAir = 0;

				foreach (var coord in coords)
				{
					int rX = coord.X - posX;
					int rY = coord.Y - posY;

					// Air behind a sealed diagonal is neither counted nor filled.
					if (IsDiagonalSealed(posX, posY, rX, rY, field))
					{
						continue;
					}

					if (field.Get(coord) != OUT_OF_BOUNDS)
					{
						if (field.Get(coord) == Materials.AIR)
						{
							adjacentAir++;
						}

						if (adjacentAir >= remainingAmt)
						{
							break;
						}
					}
				}

				if (adjacentAir < remainingAmt)
				{
					return false;
				}

				var airSnuffed = remainingAmt;
				foreach (var coord in coords)
				{
					int rX = coord.X - posX;
					int rY = coord.Y - posY;

					if (IsDiagonalSealed(posX, posY, rX, rY, field))
					{
						continue;
					}

					if (field.Get(coord) == Materials.AIR)
					{
						field.Set(coord, materialToBecome);
						field.SetHeatmap(coord, (short)heatmapValue);
						field.SetUpdatedWithinCurrentTick(coord);
						airSnuffed--;
						if (airSnuffed == 0) break;
					}
				}
			}

			field.Set(posX, posY, materialToBecome);
			field.SetHeatmap(posX, posY, (short)heatmapValue);
			field.SetUpdatedWithinCurrentTick(posX, posY);
			return true;
		}

		protected bool TryCombust(int idx, int posX, int posY, SimField field, int tick)
		{
			Audio.AddAudioEventForFrame(new AudioEvent()
			{
				PosX = posX,
				PosY = posY,
				AudioCueTypeId = AudioCueTypes.FIRE_LOOP
			});

			Span<Vector2I> coords = stackalloc Vector2I[8];
			Utils.GetAdjacent(posX, posY, coords);

			bool hasOxygen = false;
			// Exhaust oxygen supply if it is present
			foreach (var coord in coords)
			{
				if (field.Get(coord) == Materials.OXYGEN_GAS)
				{
					hasOxygen = true;
					field.Set(coord, Materials.AIR);
					break;
				}
			}

			// Oxygen occluding or not, this is the amount of output heat that will be applied
			var heatmapValue = (short)(hasOxygen ? Fire.HeatOutput * 5 : Fire.HeatOutput);

			int airCount = 0;
			// Calculate heat change and spread fire (or not)
			foreach (var coord in coords)
			{
				int rX = coord.X - posX;
				int rY = coord.Y - posY;

				if (IsDiagonalSealed(posX, posY, rX, rY, field))
				{
					continue;
				}

				var heat = field.GetHeatmap(coord);
				if (heat != OUT_OF_BOUNDS)
				{
					field.SetHeatmap(coord, ShortMath.Add(heat, heatmapValue));
					field.SetUpdatedWithinCurrentTick(coord);

					if (field.Get(coord) == Materials.AIR)
					{
						airCount++;
					}

					// Check if can spread to neighbor, if not, then don't count
					if (field.Get(coord) != Materials.AIR)
					{
						// Dampen the chance to spread in the downwards direction
						// Amplify the chance to spread in the upwards direction
						var downward = coord.Y > posY;
						var upward = coord.Y < posY;
						var chance = Fire.PercentChanceToSpread;
						if (downward)
						{
							chance /= 4;
						}

						if (upward)
						{
							chance *= 2;
						}

						if (!Utils.IsOnFire(field.Get(coord)) && RNG.RollPct(posX, posY, tick, chance))
						{
							var coordIdx = field.Index(coord.X, coord.Y);
							TryIgnite(coordIdx, coord.X, coord.Y, field, tick);
							field.SetUpdatedWithinCurrentTick(coordIdx);
						}
					}
				}

			}

			// A fire with no adjacent air goes out 60% of the time. It returns false so Step still
			// moves the cell.
			if (airCount == 0)
			{
				if (RNG.RollPct(posX, posY, tick, 60))
				{
					field.Set(idx, Fire.ExtinguishTargetMaterialTypeId);
					return false;
				}
			}

			const int averageSpreadInterval = 5;  // Interval with high oxygen
			const int fallbackSpreadInterval = 10;  // Interval with low/no oxygen

			// Determine which spread interval to use based on oxygen presence
			int interval = hasOxygen ? averageSpreadInterval : fallbackSpreadInterval;

			// Check for combustion transition
			if (RNG.RollPct(posX, posY, tick, Fire.ProbabilityToCombust) && tick % interval == 0)
			{
				// The first product replaces this cell. The rest go into up to Length-1 reachable
				// air neighbours. For example, 3 products fill at most 2 neighbours.
				int valueCount = Fire.CombustionTargetMaterialTypeIds.Length;
				int matIdx = RNG.Roll(posX, posY, tick) % Fire.CombustionTargetMaterialTypeIds.Length;
				field.Set(idx, Fire.CombustionTargetMaterialTypeIds[matIdx]);
				valueCount--;

				// Can spread to neighboring cells?
				if (valueCount > 0)
				{
					foreach (var coord in coords)
					{
						int rX = coord.X - posX;
						int rY = coord.Y - posY;

						if (IsDiagonalSealed(posX, posY, rX, rY, field))
						{
							continue;
						}

						if (field.Get(coord) == Materials.AIR)
						{
							// Offsetting the tick by the last index varies the pick for each
							// neighbour.
							matIdx = RNG.Roll(posX, posY, tick + matIdx) % Fire.CombustionTargetMaterialTypeIds.Length;
							field.Set(coord, Fire.CombustionTargetMaterialTypeIds[matIdx]);
							field.SetUpdatedWithinCurrentTick(coord);
							valueCount--;
						}
						if (valueCount <= 0) break;
					}
				}
				return true;
			}

			return false;
		}

		protected bool TryDecay(int idx, int posX, int posY, SimField field, int tick)
		{
			// The per-cell hash offsets the phase, so cells of one isotope decay on different
			// ticks. For example, with TickModValue 100 each cell decays once every 100 ticks,
			// each at its own offset. TickModValue 0 decays on every step.
			var decayHash = (int) DecayHash(posX, posY);

			if (DecaySettings.TickModValue == 0 || (tick + decayHash) % DecaySettings.TickModValue == 0)
			{
				if (DecaySettings.MaterialName == null) return false;

				if (DecaySettings.Mode == NuclearDecayMode.SpontaneousFission && DecaySettings.MaterialName == null && DecaySettings.MaterialName2 == null) return false;

				// Fission picks one of two products at random. If only one resolves, both slots
				// use it.
				if (DecaySettings.Mode == NuclearDecayMode.SpontaneousFission)
				{
					var materialName1 = DecaySettings.MaterialName != null ? Materials.ToMaterialTypeId(DecaySettings.MaterialName) : Materials.AIR;
					var materialName2 = DecaySettings.MaterialName2 != null ? Materials.ToMaterialTypeId(DecaySettings.MaterialName2) : Materials.AIR;
					if (materialName1 < 0 && materialName2 < 0) return false;

					if (materialName1 < 0) materialName1 = materialName2;
					if (materialName2 < 0) materialName2 = materialName1;

					var newMaterial = RNG.Roll(posX, posY, tick) % 2 == 0 ? materialName1 : materialName2;
					field.Set(idx, newMaterial);
					field.SetUpdatedWithinCurrentTick(idx);
				}
				else
				{
					var materialTypeId = Materials.ToMaterialTypeId(DecaySettings.MaterialName);
					if (materialTypeId < 0) return false;
					field.Set(idx, materialTypeId);
					field.SetUpdatedWithinCurrentTick(idx);
				}

				// Emit decay heat; only run on success
				var existingHeatmapValue = field.GetHeatmap(idx);
				var decayEmissionAmount = Utils.GetHeatEmissionFromNuclearDecayType(DecaySettings.Mode);
				field.SetHeatmap(idx, ShortMath.Add(existingHeatmapValue, decayEmissionAmount));
				return true;
			}

			return false;
		}

		public static uint DecayHash(int x, int y)
		{
			// Same mixing as the gas hash, without the tick, so each cell gets a fixed phase.
			// Arithmetic wraps on overflow.
			int hash = unchecked(x * 374761393 + y * 668265263);
			int result = unchecked((hash ^ (hash >>> 13)) * 1274126177);
			return (uint) (result ^ (result >>> 16));
		}

		protected bool TryIgniteFromHeat(int idx, int posX, int posY, SimField field, int tick)
		{
			// Not ignitable by heat
			if (Ignition == null)
			{
				return false;
			}

			// You can't ignite by heat
			if (Ignition.RequiresSpark)
			{
				return false;
			}

			var temperature = field.GetHeatmap(idx);

			// Temperature isn't warm enough to experience ignition
			if (Ignition.Temperature == null || temperature < Ignition.Temperature)
			{
				return false;
			}

			// Reports true once the heat threshold is met, whether or not TryIgnite changed the
			// cell.
			TryIgnite(idx, posX, posY, field, tick);
			return true;
		}
		/// <summary>
		/// Acts on the cell at posX/posY, and idx must be that cell's index. An explosive target
		/// uses this material's ExplosionRadius, not the target's.
		/// </summary>
		public bool TryIgnite(int idx, int posX, int posY, SimField field, int tick)
		{
			var materialToBurnIdx = field.Get(posX, posY);

			// Can be burned?
			if (materialToBurnIdx == Materials.AIR)
			{
				return false;
			}

			// Already on fire, no changes needed
			if (Utils.IsOnFire(materialToBurnIdx))
			{
				return false;
			}

			var materialToBurn = Utils.ToMaterial(materialToBurnIdx);

			if (materialToBurn == null)
			{
				return false;
			}

			if (materialToBurn.Ignition == null)
			{
				// Not flammable or no more fuel
				return false;
			}

			if (materialToBurn.Ignition.Explodes)
			{
				var input = new SimInput()
				{
					Command = SimCommand.Explode,
					X = posX,
					Y = posY,
					BulkSize = ExplosionRadius,
					PlayerID = Avatars.LocalAvatar.PlayerId,
					Tick = tick,
				};

				Simulation.HACK_ApplyExplosion(Simulation.CurrentState, input, false);

				return true;
			}

			field.Set(idx, materialToBurn.Ignition.TargetMaterialTypeId);
			
			return true;
		}

		public bool TryParticleCollision(int posX, int posY, SimField field, ParticleAcceleratorBeamType beamType, int tick)
		{
			var targetIsAir = field.Get(posX, posY) == Materials.AIR;
			if (targetIsAir)
			{
				return false;
			}

			var decayHash = (int) DecayHash(posX, posY);

			// A beam acts on a given cell only one tick in 32, phased per cell by DecayHash.
			if ((tick + decayHash) % 32 != 0)
			{
				return false;
			}
			var materialTypeIdToBecome = Materials.AIR;

			// The product comes from this material's type, not from whatever is at the position.
			// The caller must invoke it on the material that occupies the cell.
			switch (beamType)
			{
				case ParticleAcceleratorBeamType.AlphaParticle:
					materialTypeIdToBecome = this.MaterialType.TurnsIntoFromAlphaParticleImpact != null ? Materials.ToMaterialTypeId(this.MaterialType.TurnsIntoFromAlphaParticleImpact) : Materials.AIR;
					break;
				case ParticleAcceleratorBeamType.Neutron:
					materialTypeIdToBecome = this.MaterialType.TurnsIntoFromNeutronImpact != null ? Materials.ToMaterialTypeId(this.MaterialType.TurnsIntoFromNeutronImpact) : Materials.AIR;
					break;
				case ParticleAcceleratorBeamType.Proton:
					materialTypeIdToBecome = this.MaterialType.TurnsIntoFromProtonImpact != null ? Materials.ToMaterialTypeId(this.MaterialType.TurnsIntoFromProtonImpact) : Materials.AIR;
					break;
				default:
					return false;
			}

			if (materialTypeIdToBecome < 0)
			{
				return false;
			}



			field.Set(posX, posY, materialTypeIdToBecome);
			field.SetUpdatedWithinCurrentTick(posX, posY);
			return true;
		}

		protected bool TryDissolve(int posX, int posY, SimField field, int tick)
		{
			var idx = field.Index(posX, posY);
			var base_type_idx = field.Get(idx);

			// Exit if it's AIR
			if (base_type_idx == Materials.AIR)
			{
				return false;
			}
			var base_type = Utils.ToMaterial(base_type_idx);
			if (base_type == null)
			{
				return false;
			}

			// If the material cannot dissolve, exit early
			if (base_type.DissolvesInto == null || base_type.DissolvesInto.Length == 0)
			{
				return false;
			}

			// Counts this cell plus air around it. The first product replaces this cell, and each
			// further product takes one air neighbour.
			int available = 1; // Base material

			// Gather self and adjacent coords into a single list
			Span<Vector2I> coords = stackalloc Vector2I[9];
			Utils.GetSelfAndAdjacentCoords(posX, posY, coords);

			// Check the coords only once
			foreach (var coord in coords)
			{
				if (field.Get(coord) == Materials.AIR)
				{
					available++;
				}
			}

			if (available >= base_type.DissolvesInto.Length)
			{
				var index = 0;
				field.Set(posX, posY, base_type.DissolvesInto[index]);
				index++;

				// Replace neighbors based on dissolved types
				foreach (var coord in coords)
				{
					if (field.Get(coord) == Materials.AIR)
					{
						field.Set(coord, base_type.DissolvesInto[index]);
						index++;

						if (index >= base_type.DissolvesInto.Length)
						{
							break;
						}
					}
				}

				return true;
			}

			return false;
		}

		virtual public bool OnTurnOn(int sourceX, int sourceY, SimField field, int tick)
		{
			return true;
		}

		/// <summary>
		/// A wire mismatch blocks the signal only when both sides have a wire index. Turning on
		/// does not check IsOn, but turning off requires it.
		/// </summary>
		protected bool TurnOnOrOff(bool isSignalOn, int targetPosX, int targetPosY, SimField field, int tick)
		{
			var idx = field.Index(targetPosX, targetPosY);
			var mat = field.Get(idx);

			if (mat == OUT_OF_BOUNDS)
			{
				return false;
			}

			// Air cannot receive a signal
			if (mat == Materials.AIR)
			{
				return false;
			}

			var targetType = Utils.ToMaterial(mat);
			if (targetType == null)
			{
				return false;
			}

			// Do nothing if the wire indexes of the target and this material don't match
			if (WireIndex != null && targetType.WireIndex != null && targetType.WireIndex != WireIndex)
			{
				return false;
			}

			// Does it need to be turned on?
			if (isSignalOn && targetType.TurnsOnInto != null)
			{
				// The hook runs before the cell is replaced, while the target's old id is still in
				// place.
				targetType.OnTurnOn(targetPosX, targetPosY, field, tick);
				field.Set(idx, (short) targetType.TurnsOnInto);
				field.SetUpdatedWithinCurrentTick(idx);
				return true;
			}
			// Does it need to be turned off?
			else if (!isSignalOn && targetType.IsOn && targetType.TurnsOffInto != null)
			{
				field.Set(idx, (short) targetType.TurnsOffInto);
				field.SetUpdatedWithinCurrentTick(idx);
				return true;
			}
			else
			{
				return false;
			}
		}

		protected bool NothingIsOnAroundCoords(int posX, int posY, SimField field)
		{
			Span<Vector2I> coords = stackalloc Vector2I[8];
			Utils.GetAdjacent(posX, posY, coords);
			foreach (var coord in coords)
			{
				var matIdx = field.Get(coord);
				if (matIdx == Materials.AIR || matIdx == OUT_OF_BOUNDS)
				{
					continue;
				}
				var targetType = Utils.ToMaterial(matIdx);
				if (targetType != null && targetType.IsOn)
				{
					// Only a powered neighbor on the same wire counts
					if (targetType.WireIndex != null && targetType.WireIndex == WireIndex)
					{
						return false;
					}
				}
			}
			return true;
		}

		protected bool TryConductSignal(bool isSignalOn, int posX, int posY, SimField field, int tick)
		{
			Span<Vector2I> coords = stackalloc Vector2I[8];
			Utils.GetAdjacent(posX, posY, coords);

			// Every neighbour is signalled. The result is always false whatever changed.
			foreach (var coord in coords)
			{
				TurnOnOrOff(isSignalOn, coord.X, coord.Y, field, tick);
			}

			return false;
		}

		protected bool TryConductSpecificPair(
			int posX,
			int posY,
			SimField field,
			int tick,
			short materialTypeId_a,
			short materialTypeId_b)
		{
			// Scans self and the neighbours and converts only the first cell of type a that it
			// finds.
			Span<Vector2I> coords = stackalloc Vector2I[9];
			Utils.GetSelfAndAdjacentCoords(posX, posY, coords);

			foreach (var coord in coords)
			{
				if (field.Get(coord) == materialTypeId_a)
				{
					field.Set(coord, materialTypeId_b);
					field.SetUpdatedWithinCurrentTick(coord);
					return true; // Exit after converting one valid neighbor
				}
			}

			return false;
		}


		/// <summary>Eight-neighbor offsets (including self at center) used for reaction adjacency checks.</summary>
		private static readonly (int dx, int dy)[] NEIGHBOR_OFFSETS =
		{
			(-1,-1), (0,-1), (1,-1),
			(-1, 0), (0, 0), (1, 0),
			(-1, 1), (0, 1), (1, 1)
		};

		private static readonly EightWayDirection[] DIAGONAL_DOWN_MOVES = { EightWayDirection.DownLeft, EightWayDirection.DownRight };
		private static readonly EightWayDirection[] HORIZONTAL_MOVES = { EightWayDirection.Left, EightWayDirection.Right };
		private static readonly EightWayDirection[] GAS_UP_MOVES = { EightWayDirection.UpLeft, EightWayDirection.UpRight, EightWayDirection.Up };
		private static readonly EightWayDirection[] GAS_SIDE_MOVES = { EightWayDirection.Left, EightWayDirection.Right };
		private static readonly EightWayDirection[] ORTHOGONAL_MOVES = { EightWayDirection.Up, EightWayDirection.Down, EightWayDirection.Left, EightWayDirection.Right };
	}
}
