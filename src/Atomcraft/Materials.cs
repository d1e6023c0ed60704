/*
 * Loads material definitions, turns each into a BaseMaterial with a dense short id, and offers
 * fast lookups by id for the simulation. Init is the entry point, and its steps run in a fixed
 * order. It creates fresh dictionaries, then loads types from resources and then from the user
 * directory. It registers the behaviour subclasses first, so they claim ids from 0 and win over
 * plain entries, then adds every other type as a plain BaseMaterial. SaturateReferences then
 * resolves name links and builds the lookup tables, and InitializeMaterialReferences finally fills
 * the static id fields. The getters read the tables after a bounds check; the name helpers go
 * through two DualKeyDictionary instances keyed by both id and name.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
namespace Atomcraft{
   public static partial class Materials{
      /// <summary>
      /// Holds the loaded material definitions, keyed by both id and name. These ids are positions
      /// in load order and need not match the BaseMaterialsDict ids. Init replaces the instance, so
      /// a reference kept from before a reload still points at the old data.
      /// </summary>
      public static DualKeyDictionary<MaterialType> MaterialTypesDict { get; private set; }
      /// <summary>
      /// Holds the runtime materials, keyed by name and by the id AddBaseMaterial assigned, which
      /// was the Count at insertion. Every id-indexed table in this class is sized and filled from
      /// this dictionary.
      /// </summary>
      public static DualKeyDictionary<BaseMaterial> BaseMaterialsDict { get; private set; }
      /// <summary>
      /// Despite its name, this resolves against BaseMaterialsDict, so the result is a base
      /// material id that works with the table getters, not a MaterialTypesDict id. An unknown name
      /// gives -1, the EMPTY value. ignoreCapitalization is passed through to the dictionary's name
      /// lookup.
      /// </summary>
      public static short ToMaterialTypeId(this string name, bool ignoreCapitalization = false){
         return BaseMaterialsDict.GetIdFromName(name, ignoreCapitalization) ?? -1;
      }
      /// <summary>
      /// This is the reverse of ToMaterialTypeId and also uses BaseMaterialsDict; what an
      /// unregistered id returns is decided by DualKeyDictionary.GetNameFromId.
      /// </summary>
      public static string ToMaterialName(this short materialTypeId){
         return BaseMaterialsDict.GetNameFromId(materialTypeId);
      }
      /// <summary>
      /// Unknown names are dropped rather than mapped to -1, so the output can be shorter than the
      /// input and positions need not line up. With the built-in order, where Sand is 0 and Water
      /// is 4, { "Sand", "Nope", "Water" } gives { 0, 4 }. Each lookup uses the default
      /// ignoreCapitalization of false.
      /// </summary>
      public static short[] ToMaterialTypeIds(this string[] names){
         var ids = new System.Collections.Generic.List<short>();
         foreach(var name in names) {
            var id = name.ToMaterialTypeId();
            if(id != -1) {
               ids.Add(id);
            }
         }
         return ids.ToArray();
      }
      /// <summary>
      /// This is the array-backed lookup for hot paths. It returns null for negative ids such as
      /// EMPTY (-1) and OUT_OF_BOUNDS (-2), and for ids past the table, so callers can pass a raw
      /// cell value. The table exists only once SaturateReferences has run; before that,
      /// TryGetBaseMaterial(short) answers from the dictionary instead.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static BaseMaterial GetBaseMaterial(short baseMaterialId) {
         if(baseMaterialId < 0 || baseMaterialId >= BaseMaterialsTable.Length)
            return null;
         return BaseMaterialsTable[baseMaterialId];
      }
      /// <summary>
      /// Returns true at once for ids that BaseMaterial.IsNormal does not accept, without touching
      /// the table. For any other id, true means the id is in range and its table slot is filled.
      /// </summary>
      public static bool HasBaseMaterial(short baseMaterialId) {
         if(!BaseMaterial.IsNormal(baseMaterialId)) {
            return true;
         }
         if(baseMaterialId < 0 || baseMaterialId >= BaseMaterialsTable.Length)
            return false;
         return BaseMaterialsTable[baseMaterialId] != null;
      }
      /// <summary>
      /// Out-of-range ids, including EMPTY and OUT_OF_BOUNDS, count as not static. The solid,
      /// liquid and gas getters below follow the same pattern: bounds check, then one array read.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsStatic(short baseMaterialId) {
         if(baseMaterialId < 0 || baseMaterialId >= IsStaticTable.Length)
            return false;
         return IsStaticTable[baseMaterialId];
      }
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsSolid(short baseMaterialId) {
         if (baseMaterialId < 0 || baseMaterialId >= IsSolidTable.Length)
            return false;
         return IsSolidTable[baseMaterialId];
      }
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsLiquid(short baseMaterialId) {
         if (baseMaterialId < 0 || baseMaterialId >= IsLiquidTable.Length)
            return false;
         return IsLiquidTable[baseMaterialId];
      }
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsGas(short baseMaterialId) {
         if (baseMaterialId < 0 || baseMaterialId >= IsGasTable.Length)
            return false;
         return IsGasTable[baseMaterialId];
      }
      /// <summary>
      /// Checks if the material is in any of the states enabled in the parameters.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsAnyOf(short baseMaterialId, bool isSolid, bool isLiquid, bool isGas, bool isStatic) {
         // SaturateReferences allocates every lookup table with the same length, so this one check
         // against IsStaticTable also guards the solid, liquid and gas reads below.
         if(baseMaterialId < 0 || baseMaterialId >= IsStaticTable.Length)
            return false;
         // The flags combine as OR: the first enabled state the material is in returns true. For
         // example, IsAnyOf(id, true, true, false, false) on a gas id checks solid and liquid,
         // matches neither, and returns false.
         if(isSolid && IsSolidTable[baseMaterialId]) return true;
         if(isLiquid && IsLiquidTable[baseMaterialId]) return true;
         if(isGas && IsGasTable[baseMaterialId]) return true;
         if(isStatic && IsStaticTable[baseMaterialId]) return true;
         return false;
      }
      /// <summary>
      /// Returns the material type's own ThermalConductivity, which may be null. An out-of-range id
      /// also gives null, so a null result alone does not show which case occurred.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static short? GetThermalConductivity(short baseMaterialId) {
         if (baseMaterialId < 0 || baseMaterialId >= ThermalConductivity.Length)
            return null;
         return ThermalConductivity[baseMaterialId];
      }
      /// <summary>
      /// The value is resolved in this order. An out-of-range id gives null. A material with a
      /// ConductanceDivisor returns that value. Otherwise the state-based table entry applies. For
      /// example, a liquid without a divisor returns 32, and one with a divisor of 10 returns 10.
      /// Unlike the other getters, this one does a dictionary lookup on every call.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static short? GetHeatConductance(short baseMaterialId) {
         if(baseMaterialId < 0 || baseMaterialId >= HeatConductance.Length)
            return null;
         if(BaseMaterialsDict.TryGetValue(baseMaterialId, out BaseMaterial material)) {
            if(material.ConductanceDivisor != null) {
               return material.ConductanceDivisor.Value;
            }
         }
         return HeatConductance[baseMaterialId];
      }
      /// <summary>
      /// Each of the four named states maps to 1 in the table, and 16 appears only for a material
      /// in some other state. Out-of-range ids give null.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static short? GetReturnToAmbientRate(short baseMaterialId) {
         if (baseMaterialId < 0 || baseMaterialId >= ReturnToAmbientRate.Length)
            return null;
         return ReturnToAmbientRate[baseMaterialId];
      }
      /// <summary>
      /// Despite the nullable return type, this never yields null. An out-of-range id gives false.
      /// Next, an explicit OverrideActorCollision on the type wins in either direction. Otherwise
      /// solid and static materials collide and all others do not. For example, a liquid with the
      /// override set to true collides, and a solid with it set to false does not.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool? DoActorsCollide(short baseMaterialId) {
         if (baseMaterialId < 0 || baseMaterialId >= OverrideActorCollision.Length)
            return false;
         if(OverrideActorCollision[baseMaterialId].HasValue) {
            return OverrideActorCollision[baseMaterialId].Value;
         }
         if(IsSolidTable[baseMaterialId]) return true;
         if(IsStaticTable[baseMaterialId]) return true;
         return false;
      }
      /// <summary>
      /// An out-of-range id gives 0, not null; an in-range id returns the type's ActorFriction as
      /// stored, which can be null.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static float? GetActorFriction(short baseMaterialId) {
         if (baseMaterialId < 0 || baseMaterialId >= ActorFriction.Length)
            return 0;
         return ActorFriction[baseMaterialId];
      }
      /// <summary>
      /// Returns the weight that SaturateReferences computed as base weight times density,
      /// truncated to an integer. An out-of-range id gives 0.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static int GetWeight(short baseMaterialId) {
         if (baseMaterialId < 0 || baseMaterialId >= Weight.Length)
         return 0;
      return Weight[baseMaterialId];
      }
      /// <summary>
      /// Returns the type's IsBuilt flag. It is independent of the IsBuiltFrom table, which records
      /// which material builds into this one.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsBuiltMaterial(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= IsBuilt.Length)
         return false;
      return IsBuilt[baseMaterialId];
      }
      /// <summary>
      /// Returns the id of a material whose BuildsInto names this one, or -1 when none does or the
      /// id is out of range. When several materials build into the same target, only the last one
      /// SaturateReferences processed is kept.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static short GetBuiltFrom(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= IsBuiltFrom.Length)
         return -1;
      return IsBuiltFrom[baseMaterialId];
      }
      /// <summary>
      /// The flag is derived in SaturateReferences and holds only for static materials that are not
      /// built, not foreground, have no actor-collision override and do not set IgnoreFogOfWar.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsFogOfWarMaterial(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= IsFogOfWar.Length)
         return false;
         return IsFogOfWar[baseMaterialId];
      }
      /// <summary>
      /// Returns true when the type defines a LightColor; the colour itself is not stored in a
      /// table here.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool HasLightColorMaterial(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= HasLightColor.Length)
         return false;
         return HasLightColor[baseMaterialId];
      }
      /// <summary>
      /// Unlike its neighbours, this has no range check. The id must be between 0 and Count - 1;
      /// EMPTY (-1), or any id past the table, throws IndexOutOfRangeException.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static Godot.Color GetBaseColor(short baseMaterialId){
         return BaseColors[baseMaterialId];
      }
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsBurningMaterial(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= IsBurning.Length)
         return false;
         return IsBurning[baseMaterialId];
      }
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsForegroundMaterial(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= IsForeground.Length)
         return false;
         return IsForeground[baseMaterialId];
      }
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static int GetHardness(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= Hardness.Length)
         return 0;
      return Hardness[baseMaterialId];
      }
      /// <summary>
      /// A type without a LightRange is stored as 0, so a result of 0 can mean either no light
      /// range or an out-of-range id.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static int GetLightRange(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= LightRange.Length)
          return 0;
         return LightRange[baseMaterialId];
      }
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static ColorSerializable GetFlameColor(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= FlameColors.Length)
         return DefaultFlameColor;
      return FlameColors[baseMaterialId];
      }
      /// <summary>
      /// Gives the flame colour as bytes. In-range entries are each channel times 255, truncated,
      /// so a green of 0.025 becomes 6 (6.375 truncated). Out-of-range ids get a fixed fallback
      /// triple. The three channel arrays were allocated together at the same length, so checking
      /// the reds' length covers the greens and blues too.
      /// </summary>
      public static (byte R, byte G, byte B) GetFlameColorRGB(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= FlameColorReds.Length)
            return (128, 6, 0);
         return (FlameColorReds[baseMaterialId], FlameColorGreens[baseMaterialId], FlameColorBlues[baseMaterialId]);
      }
      /// <summary>
      /// The flag is true when the type names a MinesInto target or has at least one drop rate. An
      /// out-of-range id is not mineable.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsMineableMaterial(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= IsMineable.Length)
         return false;
         return IsMineable[baseMaterialId];
      }
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsPickupableMaterial(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= IsPickupable.Length)
         return false;
         return IsPickupable[baseMaterialId];
      }
      /// <summary>
      /// Returns null for an out-of-range id; otherwise it returns the entry stored from the
      /// material's OnImpact while the tables were built.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static OnImpactDelegate GetOnImpactDelegate(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= OnImpactDelegates.Length)
          return null;
         return OnImpactDelegates[baseMaterialId];
      }
      /// <summary>
      /// Returns null both when the id is out of range and when the type has no DecaySettings.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static NuclearDecayMode? GetNuclearDecayMode(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= NuclearDecayModes.Length)
          return null;
         return NuclearDecayModes[baseMaterialId];
      }
      /// <summary>
      /// Out-of-range ids, including EMPTY (-1) and OUT_OF_BOUNDS (-2), count as breathable, and so
      /// does every static material. Of the remaining ids only OXYGEN_GAS passes, so any in-range
      /// non-static material other than oxygen returns false. The oxygen test compares against the
      /// resolved field, so it depends on InitializeMaterialReferences having run.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsBreathable(short baseMaterialId){
         if(baseMaterialId < 0 || baseMaterialId >= IsStaticTable.Length) {
            return true;
         }
         if(IsStaticTable[baseMaterialId]) return true;
         if(baseMaterialId == OXYGEN_GAS) return true;
         return false;
      }
      /// <summary>
      /// This is a reverse production map. Each key is a material that can be obtained, and its
      /// list holds the materials that yield it through MinesInto or as a drop. SaturateReferences
      /// builds it and Init resets it. A source appears twice under one key if it both mines into
      /// and drops the same material.
      /// </summary>
      private static Dictionary<short, List<short>> Sources;
      /// <summary>
      /// Creates the list the first time a key is seen and appends to it after that; duplicate
      /// entries are not filtered.
      /// </summary>
      private static void AddSource(short materialTypeIdBeingSourced, short sourceMaterialTypeId){
         if(!Sources.ContainsKey(materialTypeIdBeingSourced)){
            Sources[materialTypeIdBeingSourced] = new List<short>{sourceMaterialTypeId};
         }
         else{
            Sources[materialTypeIdBeingSourced].Add(sourceMaterialTypeId);
         }
      }
      /// <summary>
      /// Returns the stored list itself, so a caller's changes alter the map. A material with no
      /// recorded source gives null rather than an empty list.
      /// </summary>
      public static List<short> GetSources(short materialTypeId){
         if(Sources.ContainsKey(materialTypeId)){
            return Sources[materialTypeId];
         }
         return null;
      }
      /// <summary>
      /// Rebuilds every registry from scratch, and each step relies on the one before it. Calling
      /// it again discards the previous dictionaries and source map, so ids are handed out again
      /// from 0.
      /// </summary>
      public static void Init() {
         MaterialTypesDict = new DualKeyDictionary<MaterialType>();
         BaseMaterialsDict = new DualKeyDictionary<BaseMaterial>();
         Sources = new Dictionary<short, List<short>>();

         // Built-in types load before user types, which fixes their relative order in
         // MaterialTypesDict. That order decides which ids the leftover types receive in the loop
         // below.
         FileManager.LoadMaterialTypesFileFromResources();
         FileManager.LoadMaterialTypesFromUserDirectory(false);

         // Pass 1: build base materials dictionary.
         InitializeCustomClasses();
         // The custom classes are registered first, so they take the lowest ids and this loop
         // skips their names. Each remaining type becomes a plain BaseMaterial with the next id,
         // in MaterialTypesDict order. The name-based TryGetBaseMaterial logs nothing on a miss,
         // so this check adds no error output.
         foreach(var materialType in MaterialTypesDict) {
            if(TryGetBaseMaterial(materialType.Name) == null) {
               AddBaseMaterial(materialType);
            }
         }
         // Count here is the full material total, but the lookup tables and the static id fields
         // are not set up yet.
         GD.Print("Loaded materials: " + Count);

         // Pass 2: Saturate IDs and links.
         SaturateReferences();

         // The static id fields are resolved last. SaturateReferences resolves its links by name,
         // not through the fields assigned here.
         InitializeMaterialReferences();
      }
      /// <summary>
      /// Runs the second pass over the registered materials. It turns name references into ids,
      /// records production sources, and computes weight and formula. It then allocates and fills
      /// the id-indexed tables and builds the colour index. Every material must already be in
      /// BaseMaterialsDict, because links are resolved by looking names up there.
      /// </summary>
      public static void SaturateReferences() {

         foreach(BaseMaterial material in BaseMaterialsDict) {
            material.ConvertNamesToIds();
            // ==== Auto-generate properties that can only be generated after all materials are loaded ====
            if(material.MaterialType.PickUpInto != null) {
               material.PickUpInto = GetBaseMaterialId(material.MaterialType.PickUpInto);
            }
            if(material.MaterialType.MinesInto != null) {
               // The mining target is also recorded in Sources, so GetSources on the target lists
               // this material.
               material.MinesInto = GetBaseMaterialId(material.MaterialType.MinesInto);
               if(material.MinesInto != null) {
                  AddSource(material.MinesInto.Value, material.MaterialTypeId);
               }
            }
            // BuildsInto is resolved here for the material, and resolved again separately in the
            // table loop below to fill IsBuiltFrom.
            if(material.MaterialType.BuildsInto != null) {
               material.BuildsInto = GetBaseMaterialId(material.MaterialType.BuildsInto);
            }
            if(material.MaterialType.TurnsOnInto != null) {
               material.TurnsOnInto = GetBaseMaterialId(material.MaterialType.TurnsOnInto);
            }
            if(material.MaterialType.TurnsOffInto != null) {
               material.TurnsOffInto = GetBaseMaterialId(material.MaterialType.TurnsOffInto);
            }
            if(material.MaterialType.RotatesRightInto != null) {
               material.RotatesRightInto = GetBaseMaterialId(material.MaterialType.RotatesRightInto);
            }
            if(material.MaterialType.RotatesLeftInto != null) {
               material.RotatesLeftInto = GetBaseMaterialId(material.MaterialType.RotatesLeftInto);
            }
            if(material.MaterialType.GrowsInto != null) {
               material.GrowsInto = GetBaseMaterialId(material.MaterialType.GrowsInto);
            }

            if(material.MaterialType.DropRates != null) {
               // The drop table is built from the raw rates. Each drop key is a material name,
               // resolved here one at a time, and this material is recorded as a source of it.
               material.DropTable = new DropTable(material.MaterialType.DropRates);
               foreach(var pair in material.MaterialType.DropRates) {
                  AddSource(GetBaseMaterialId(pair.Key), material.MaterialTypeId);
               }
            }
         }
         // Formula starts as the type's declared formula. The next loop replaces it whenever a
         // Composition exists, so this value survives only for types without one.
         foreach(var material in BaseMaterialsDict) {
            material.Formula = material.MaterialType.Formula;
         }
         // Weight is a truncated integer: the base weight times Density. The base weight comes
         // from Composition when present and from the type's Weight otherwise. For example, a
         // composition weight of 18 and a density of 0.6 give 10.8, which is stored as 10.
         foreach(var material in BaseMaterialsDict) {
            if(material.MaterialType.Composition != null) {
               material.Weight = (int)(material.MaterialType.Composition.GetWeight() * material.MaterialType.Density * 1f);
               material.Formula = material.MaterialType.Composition.GetFormula();
            }
            else {
               material.Weight = (int)(material.MaterialType.Weight * material.MaterialType.Density * 1f);
            }
         }
         foreach(var material in BaseMaterialsDict) {
            if(material.MaterialType.Composition != null) {
               material.Weight = (int)(material.MaterialType.Composition.GetWeight() * material.MaterialType.Density * 1f);
               material.Formula = material.MaterialType.Composition.GetFormula();
            }
            else {
               material.Weight = (int)(material.MaterialType.Weight * material.MaterialType.Density * 1f);
            }
         }

         // setup chunk lookup tables
         BaseMaterialsTable = new BaseMaterial[BaseMaterialsDict.Count];
         // Every table has exactly Count slots, because ids run densely from 0 to Count - 1. The
         // arrays are replaced, not cleared, each time this method runs.
         IsStaticTable = new bool[BaseMaterialsDict.Count];
         IsSolidTable = new bool[BaseMaterialsDict.Count];
         IsLiquidTable = new bool[BaseMaterialsDict.Count];
         IsGasTable = new bool[BaseMaterialsDict.Count];
         ThermalConductivity = new short?[BaseMaterialsDict.Count];
         HeatConductance = new short?[BaseMaterialsDict.Count];
         ReturnToAmbientRate = new short?[BaseMaterialsDict.Count];
         OverrideActorCollision = new bool?[BaseMaterialsDict.Count];
         ActorFriction = new float?[BaseMaterialsDict.Count];
         Weight = new int[BaseMaterialsDict.Count];
         IsBuilt = new bool[BaseMaterialsDict.Count];
         IsBuiltFrom = new short[BaseMaterialsDict.Count];
         // Only IsBuiltFrom needs a non-default starting value. -1 means nothing builds into the
         // material, whereas the default 0 would read as Sand's id.
         Array.Fill(IsBuiltFrom, (short)-1);
         IsFogOfWar = new bool[BaseMaterialsDict.Count];
         HasLightColor = new bool[BaseMaterialsDict.Count];
         BaseColors = new Color[BaseMaterialsDict.Count];
         IsBurning = new bool[BaseMaterialsDict.Count];
         IsForeground = new bool[BaseMaterialsDict.Count];
         Hardness = new int[BaseMaterialsDict.Count];
         LightRange = new int[BaseMaterialsDict.Count];
         FlameColors = new ColorSerializable[BaseMaterialsDict.Count];
         FlameColorReds = new byte[BaseMaterialsDict.Count];
         FlameColorGreens = new byte[BaseMaterialsDict.Count];
         FlameColorBlues = new byte[BaseMaterialsDict.Count];
         IsMineable = new bool[BaseMaterialsDict.Count];
         IsPickupable = new bool[BaseMaterialsDict.Count];
         OnImpactDelegates = new OnImpactDelegate[BaseMaterialsDict.Count];
         NuclearDecayModes = new NuclearDecayMode?[BaseMaterialsDict.Count];

         // fill chunk lookup tables, also resolve lambdas
         foreach(var material in BaseMaterialsDict) {
            // The id comes from a name lookup, which returns the key AddBaseMaterial used, so each
            // material lands in its own slot.
            var id = GetBaseMaterialId(material.Name);
            BaseMaterialsTable[id] = material;
            // The four state flags are mutually exclusive, because each compares with a different
            // MaterialState.
            IsStaticTable[id] = material.State == MaterialState.Static;
            IsSolidTable[id] = material.State == MaterialState.Solid;
            IsLiquidTable[id] = material.State == MaterialState.Liquid;
            IsGasTable[id] = material.State == MaterialState.Gas;
            // ThermalConductivity is copied as given, null included.
            ThermalConductivity[id] = material.MaterialType.ThermalConductivity;
            // This chained conditional works on the type's state: 64 for solid and static, 32 for
            // liquid, 16 for gas, and null for any other state. GetHeatConductance can still
            // override the result per material.
            HeatConductance[id] = material.MaterialType.State == MaterialState.Solid ? (short)64 : material.MaterialType.State == MaterialState.Liquid ? (short)32 : material.MaterialType.State == MaterialState.Gas ? (short)16 : material.MaterialType.State == MaterialState.Static ? (short)64 : null;
            // Each of the four named states yields 1; the value 16 is reached only for a state
            // outside those four.
            ReturnToAmbientRate[id] = material.MaterialType.State == MaterialState.Solid ? (short)1 : material.MaterialType.State == MaterialState.Liquid ? (short)1 : material.MaterialType.State == MaterialState.Gas ? (short)1 : material.MaterialType.State == MaterialState.Static ? (short)1 : (short)(16);
            OverrideActorCollision[id] = material.MaterialType.OverrideActorCollision;
            ActorFriction[id] = material.MaterialType.ActorFriction;
            // Weight was computed in the loops above, so those loops must run before this table is
            // filled.
            Weight[id] = material.Weight;
            IsBuilt[id] = material.MaterialType.IsBuilt;
            // Set mutually exclusive IsBuiltFrom dict
            if(material.MaterialType.BuildsInto != null) {
               var builtMatId = GetBaseMaterialId(material.MaterialType.BuildsInto);
               // A target that did not resolve (-1) is skipped, and so is target id 0, so
               // GetBuiltFrom for id 0 stays -1.
               if(builtMatId != -1 && builtMatId != 0) {
                  IsBuiltFrom[builtMatId] = id;
               }
            }
            // Every condition must hold for the flag to be set: the material is static, not built,
            // not foreground, has no collision override and does not set IgnoreFogOfWar. Failing
            // any one of them leaves the flag false.
            IsFogOfWar[id] = material.State == MaterialState.Static && !material.MaterialType.IsBuilt && !material.MaterialType.IsForeground && (material.MaterialType.OverrideActorCollision == null) && !material.MaterialType.IgnoreFogOfWar;
            HasLightColor[id] = material.MaterialType.LightColor != null;
            BaseColors[id] = material.Color;
            IsBurning[id] = material.MaterialType.IsBurning;
            IsForeground[id] = material.MaterialType.IsForeground;
            Hardness[id] = material.MaterialType.Hardness;
            LightRange[id] = material.MaterialType.LightRange == null ? 0 : material.MaterialType.LightRange.Value;

            // A material without a Fire section or flame colour uses DefaultFlameColor. The byte
            // casts truncate each scaled channel, so the default's 0.5, 0.025 and 0.0 become 127,
            // 6 and 0.
            var color = material?.MaterialType.Fire?.FlameColor ?? DefaultFlameColor;
            FlameColorReds[id] = (byte)(color.R * 255);
            FlameColorGreens[id] = (byte)(color.G * 255);
            FlameColorBlues[id] = (byte)(color.B * 255);
            // An empty DropRates map does not make a material mineable; it needs a MinesInto name
            // or at least one drop rate.
            IsMineable[id] = material.MaterialType.MinesInto != null || (material.MaterialType.DropRates != null && material.MaterialType.DropRates.Count > 0);
            IsPickupable[id] = material.CanPickUp;
            OnImpactDelegates[id] = material.OnImpact;
            // The entry is null when the type has no DecaySettings; otherwise the mode is copied.
            NuclearDecayModes[id] = material.MaterialType.DecaySettings == null ? null : material.MaterialType.DecaySettings.Mode;
            // A colour sampler is resolved only for types that define a ColorDelegate.
            if(material.MaterialType.ColorDelegate != null) {
               material.ResolveColorSampler();
            }
         }

         // Runs once, after every material's table entries and base colour are in place, and takes
         // the final material count.
         MaterialColorIndex.Build(BaseMaterialsDict.Count);
      }
      /// <summary>
      /// Registers the materials that need a behaviour subclass, in a fixed order that becomes
      /// their ids: Sand 0, Dirt 1, Granite 2, Ice 3, Water 4 and so on. AddBaseMaterial rejects a
      /// second registration of a name, so these entries take precedence over the plain
      /// BaseMaterial Init would otherwise create. TryGetMaterialType logs and returns null for a
      /// name that is not loaded, before .Value is read.
      /// </summary>
      private static void InitializeCustomClasses() {
         // On this call the id fields still hold the values from before
         // InitializeMaterialReferences: the default 0, or -3 for neon on a first run.
         // AddBaseMaterial keys the entry by Count no matter what id the constructor receives,
         // and writes that id into the object.
         var sand = SAND;
         AddBaseMaterial(new BaseMaterial(sand, TryGetMaterialType("Sand").Value));
         var dirt = DIRT;
         AddBaseMaterial(new BaseMaterial(dirt, TryGetMaterialType("Dirt").Value));
         var granite = GRANITE;
         AddBaseMaterial(new BaseMaterial(granite, TryGetMaterialType("Granite").Value));
         var ice = ICE;
         AddBaseMaterial(new BaseMaterial(ice, TryGetMaterialType("Ice").Value));
         var water = WATER;
         AddBaseMaterial(new BaseMaterial(water, TryGetMaterialType("Water").Value));
         var steam = STEAM;
         AddBaseMaterial(new BaseMaterial(steam, TryGetMaterialType("Steam").Value));
         var rubberDown = RUBBER_DOWN;
         // Rubber Ball Down is registered well before the other three rubber directions, so the
         // four rubber ids are not contiguous.
         AddBaseMaterial((new RubberDownMaterial(rubberDown, TryGetMaterialType("Rubber Ball Down").Value)));
         var gold = GOLD;
         AddBaseMaterial(new BaseMaterial(gold, TryGetMaterialType("Gold").Value));
         var sulfuricAcid = SULFURIC_ACID;
         AddBaseMaterial((new SulfuricAcidMaterial(sulfuricAcid, TryGetMaterialType("Sulfuric Acid").Value)));
         var sulfur = SULFUR;
         AddBaseMaterial(new BaseMaterial(sulfur, TryGetMaterialType("Sulfur").Value));
         var lox = LOX;
         AddBaseMaterial(new BaseMaterial(lox, TryGetMaterialType("Liquid Oxygen").Value));
         var silicon = SILICON;
         AddBaseMaterial(new BaseMaterial(silicon, TryGetMaterialType("Silicon").Value));
         var hydrogenGas = HYDROGEN_GAS;
         AddBaseMaterial(new BaseMaterial(hydrogenGas, TryGetMaterialType("Hydrogen Gas").Value));
         var rubberUp = RUBBER_UP;
         AddBaseMaterial((new RubberUpMaterial(rubberUp, TryGetMaterialType("Rubber Ball Up").Value)));
         var rubberLeft = RUBBER_LEFT;
         AddBaseMaterial((new RubberLeftMaterial(rubberLeft, TryGetMaterialType("Rubber Ball Left").Value)));
         var rubberRight = RUBBER_RIGHT;
         AddBaseMaterial((new RubberRightMaterial(rubberRight, TryGetMaterialType("Rubber Ball Right").Value)));
         var plant = PLANT;
         AddBaseMaterial((new PlantMaterial(plant, TryGetMaterialType("Plant").Value)));
         var oxygenGas = OXYGEN_GAS;
         AddBaseMaterial(new BaseMaterial(oxygenGas, TryGetMaterialType("Oxygen Gas").Value));
         var allowSolids = ALLOW_SOLIDS;
         AddBaseMaterial((new AllowSolidsMaterial(allowSolids, TryGetMaterialType("Allow Solids").Value)));

         var carbon = CARBON;
         AddBaseMaterial(new BaseMaterial(carbon, TryGetMaterialType("Carbon").Value));
         var carbonDioxide = CARBON_DIOXIDE;
         AddBaseMaterial(new BaseMaterial(carbonDioxide, TryGetMaterialType("Carbon Dioxide").Value));
         var oil = OIL;
         AddBaseMaterial(new BaseMaterial(oil, TryGetMaterialType("Oil").Value));
         var potassium = POTASSIUM;
         AddBaseMaterial(new BaseMaterial(potassium, TryGetMaterialType("Potassium").Value));
         var coolingElement = COOLING_ELEMENT;
         AddBaseMaterial((new CoolingElementMaterial(coolingElement, TryGetMaterialType("Cooling Element").Value)));
         var carbonMonoxide = CARBON_MONOXIDE;
         AddBaseMaterial(new BaseMaterial(carbonMonoxide, TryGetMaterialType("Carbon Monoxide").Value));
         var ferricOxide = FERRIC_OXIDE;
         AddBaseMaterial(new BaseMaterial(ferricOxide, TryGetMaterialType("Ferric Oxide").Value));
         var hydrochloricAcid = HYDROCHLORIC_ACID;
         AddBaseMaterial(new BaseMaterial(hydrochloricAcid, TryGetMaterialType("Hydrochloric Acid").Value));

         var zinc = ZINC;
         AddBaseMaterial(new BaseMaterial(zinc, TryGetMaterialType("Zinc").Value));
         var copper = COPPER;
         AddBaseMaterial(new BaseMaterial(copper, TryGetMaterialType("Copper").Value));
         var iron = IRON;
         AddBaseMaterial(new BaseMaterial(iron, TryGetMaterialType("Iron").Value));
         var ironLiquid = MOLTEN_IRON;
         AddBaseMaterial((new IronLiquidMaterial(ironLiquid, TryGetMaterialType("Molten Iron").Value)));
         var conveyorRight = CONVEYOR_RIGHT;
         AddBaseMaterial((new ConveyorRightMaterial(conveyorRight, TryGetMaterialType("Conveyor Right").Value)));
         var conveyorLeft = CONVEYOR_LEFT;
         AddBaseMaterial((new ConveyorLeftMaterial(conveyorLeft, TryGetMaterialType("Conveyor Left").Value)));
         var convLeftTurningOff = CONVEYOR_LEFT_TURNING_OFF;
         AddBaseMaterial((new ConveyorLeftTurningOffMaterial(convLeftTurningOff, TryGetMaterialType("Conveyor Left (Turning Off)").Value)));
         var convRightTurningOff = CONVEYOR_RIGHT_TURNING_OFF;
         AddBaseMaterial((new ConveyorRightTurningOffMaterial(convRightTurningOff, TryGetMaterialType("Conveyor Right (Turning Off)").Value)));
         // Conveyor Left (Off) and Conveyor Right (Off) pass their MaterialType, so they become
         // plain BaseMaterials. Registering them here places their ids right after the turning-off
         // conveyors instead of in Init's later loop.
         AddBaseMaterial(TryGetMaterialType("Conveyor Left (Off)").Value);
         AddBaseMaterial(TryGetMaterialType("Conveyor Right (Off)").Value);
         var reversibleConveyorLeft = REVERSIBLE_CONVEYOR_LEFT;
         AddBaseMaterial((new ReversibleConveyorLeftMaterial(reversibleConveyorLeft, TryGetMaterialType("Reversible Conveyor Left").Value)));
         var reversibleConveyorRight = REVERSIBLE_CONVEYOR_RIGHT;
         AddBaseMaterial((new ReversibleConveyorRightMaterial(reversibleConveyorRight, TryGetMaterialType("Reversible Conveyor Right").Value)));
         var reversibleConveyorLeftTurningRight = REVERSIBLE_CONVEYOR_LEFT_TURNING_RIGHT;
         AddBaseMaterial((new ReversibleConveyorLeftTurningRightMaterial(reversibleConveyorLeftTurningRight, TryGetMaterialType("Reversible Conveyor Left Turning Right").Value)));

         var pumpUp = PUMP_UP;
         AddBaseMaterial((new PumpUpMaterial(pumpUp, TryGetMaterialType("Pump Up").Value)));
         var pumpDown = PUMP_DOWN;
         AddBaseMaterial((new PumpDownMaterial(pumpDown, TryGetMaterialType("Pump Down").Value)));
         var pumpLeft = PUMP_LEFT;
         AddBaseMaterial((new PumpLeftMaterial(pumpLeft, TryGetMaterialType("Pump Left").Value)));
         var pumpRight = PUMP_RIGHT;
         AddBaseMaterial((new PumpRightMaterial(pumpRight, TryGetMaterialType("Pump Right").Value)));
         var coolingElementTurningOff = COOLING_ELEMENT_TURNING_OFF;
         AddBaseMaterial((new CoolingElementTurningOffMaterial(coolingElementTurningOff, TryGetMaterialType("Cooling Element (Turning Off)").Value)));
         var coolingElementOff = COOLING_ELEMENT_OFF;
         AddBaseMaterial((new CoolingElementOffMaterial(coolingElementOff, TryGetMaterialType("Cooling Element (Off)").Value)));
         var blender = BLENDER;
         AddBaseMaterial((new BlenderMaterial(blender, TryGetMaterialType("Blender").Value)));

         // Each gate direction is registered off then on, so an on id is one more than its off id:
         // And Gate (Up) (Off) gets n and And Gate (Up) (On) gets n + 1. The same pairing holds
         // for the or, xor, not and latch groups below.
         var andGateUp = AND_GATE_UP_OFF;
         AddBaseMaterial((new AndGateOffMaterial(andGateUp, TryGetMaterialType("And Gate (Up) (Off)").Value)));
         var andGateUpOn = AND_GATE_UP_ON;
         AddBaseMaterial((new AndGateOnMaterial(andGateUpOn, TryGetMaterialType("And Gate (Up) (On)").Value)));
         var andGateDown = AND_GATE_DOWN_OFF;
         AddBaseMaterial((new AndGateOffMaterial(andGateDown, TryGetMaterialType("And Gate (Down) (Off)").Value)));
         var andGateDownOn = AND_GATE_DOWN_ON;
         AddBaseMaterial((new AndGateOnMaterial(andGateDownOn, TryGetMaterialType("And Gate (Down) (On)").Value)));
         var andGateLeft = AND_GATE_LEFT_OFF;
         AddBaseMaterial((new AndGateOffMaterial(andGateLeft, TryGetMaterialType("And Gate (Left) (Off)").Value)));
         var andGateLeftOn = AND_GATE_LEFT_ON;
         AddBaseMaterial((new AndGateOnMaterial(andGateLeftOn, TryGetMaterialType("And Gate (Left) (On)").Value)));
         var andGateRight = AND_GATE_RIGHT_OFF;
         AddBaseMaterial((new AndGateOffMaterial(andGateRight, TryGetMaterialType("And Gate (Right) (Off)").Value)));
         var andGateRightOn = AND_GATE_RIGHT_ON;
         AddBaseMaterial((new AndGateOnMaterial(andGateRightOn, TryGetMaterialType("And Gate (Right) (On)").Value)));

         var orGateUp = OR_GATE_UP_OFF;
         AddBaseMaterial((new OrGateOffMaterial(orGateUp, TryGetMaterialType("Or Gate (Up) (Off)").Value)));
         var orGateUpOn = OR_GATE_UP_ON;
         AddBaseMaterial((new OrGateOnMaterial(orGateUpOn, TryGetMaterialType("Or Gate (Up) (On)").Value)));
         var orGateDown = OR_GATE_DOWN_OFF;
         AddBaseMaterial((new OrGateOffMaterial(orGateDown, TryGetMaterialType("Or Gate (Down) (Off)").Value)));
         var orGateDownOn = OR_GATE_DOWN_ON;
         AddBaseMaterial((new OrGateOnMaterial(orGateDownOn, TryGetMaterialType("Or Gate (Down) (On)").Value)));
         var orGateLeft = OR_GATE_LEFT_OFF;
         AddBaseMaterial((new OrGateOffMaterial(orGateLeft, TryGetMaterialType("Or Gate (Left) (Off)").Value)));
         var orGateLeftOn = OR_GATE_LEFT_ON;
         AddBaseMaterial((new OrGateOnMaterial(orGateLeftOn, TryGetMaterialType("Or Gate (Left) (On)").Value)));
         var orGateRight = OR_GATE_RIGHT_OFF;
         AddBaseMaterial((new OrGateOffMaterial(orGateRight, TryGetMaterialType("Or Gate (Right) (Off)").Value)));
         var orGateRightOn = OR_GATE_RIGHT_ON;
         AddBaseMaterial((new OrGateOnMaterial(orGateRightOn, TryGetMaterialType("Or Gate (Right) (On)").Value)));

         var xorGateUp = XOR_GATE_UP_OFF;
         AddBaseMaterial((new XorGateOffMaterial(xorGateUp, TryGetMaterialType("Xor Gate (Up) (Off)").Value)));
         var xorGateUpOn = XOR_GATE_UP_ON;
         AddBaseMaterial((new XorGateOnMaterial(xorGateUpOn, TryGetMaterialType("Xor Gate (Up) (On)").Value)));
         var xorGateDown = XOR_GATE_DOWN_OFF;
         AddBaseMaterial((new XorGateOffMaterial(xorGateDown, TryGetMaterialType("Xor Gate (Down) (Off)").Value)));
         var xorGateDownOn = XOR_GATE_DOWN_ON;
         AddBaseMaterial((new XorGateOnMaterial(xorGateDownOn, TryGetMaterialType("Xor Gate (Down) (On)").Value)));
         var xorGateLeft = XOR_GATE_LEFT_OFF;
         AddBaseMaterial((new XorGateOffMaterial(xorGateLeft, TryGetMaterialType("Xor Gate (Left) (Off)").Value)));
         var xorGateLeftOn = XOR_GATE_LEFT_ON;
         AddBaseMaterial((new XorGateOnMaterial(xorGateLeftOn, TryGetMaterialType("Xor Gate (Left) (On)").Value)));
         var xorGateRight = XOR_GATE_RIGHT_OFF;
         AddBaseMaterial((new XorGateOffMaterial(xorGateRight, TryGetMaterialType("Xor Gate (Right) (Off)").Value)));
         var xorGateRightOn = XOR_GATE_RIGHT_ON;
         AddBaseMaterial((new XorGateOnMaterial(xorGateRightOn, TryGetMaterialType("Xor Gate (Right) (On)").Value)));

         var notGateUp = NOT_GATE_UP_OFF;
         AddBaseMaterial((new NotGateOffMaterial(notGateUp, TryGetMaterialType("Not Gate (Up) (Off)").Value)));
         var notGateUpOn = NOT_GATE_UP_ON;
         AddBaseMaterial((new NotGateOnMaterial(notGateUpOn, TryGetMaterialType("Not Gate (Up) (On)").Value)));
         var notGateDown = NOT_GATE_DOWN_OFF;
         AddBaseMaterial((new NotGateOffMaterial(notGateDown, TryGetMaterialType("Not Gate (Down) (Off)").Value)));
         var notGateDownOn = NOT_GATE_DOWN_ON;
         AddBaseMaterial((new NotGateOnMaterial(notGateDownOn, TryGetMaterialType("Not Gate (Down) (On)").Value)));
         var notGateLeft = NOT_GATE_LEFT_OFF;
         AddBaseMaterial((new NotGateOffMaterial(notGateLeft, TryGetMaterialType("Not Gate (Left) (Off)").Value)));
         var notGateLeftOn = NOT_GATE_LEFT_ON;
         AddBaseMaterial((new NotGateOnMaterial(notGateLeftOn, TryGetMaterialType("Not Gate (Left) (On)").Value)));
         var notGateRight = NOT_GATE_RIGHT_OFF;
         AddBaseMaterial((new NotGateOffMaterial(notGateRight, TryGetMaterialType("Not Gate (Right) (Off)").Value)));
         var notGateRightOn = NOT_GATE_RIGHT_ON;
         AddBaseMaterial((new NotGateOnMaterial(notGateRightOn, TryGetMaterialType("Not Gate (Right) (On)").Value)));

         var latchDown = LATCH_DOWN_OFF;
         AddBaseMaterial((new LatchActivationOffMaterial(latchDown, TryGetMaterialType("Latch (Down) (Off)").Value)));
         var latchDownOn = LATCH_DOWN_ON;
         AddBaseMaterial((new LatchActivationOnMaterial(latchDownOn, TryGetMaterialType("Latch (Down) (On)").Value)));
         var latchUp = LATCH_UP_OFF;
         AddBaseMaterial((new LatchActivationOffMaterial(latchUp, TryGetMaterialType("Latch (Up) (Off)").Value)));
         var latchUpOn = LATCH_UP_ON;
         AddBaseMaterial((new LatchActivationOnMaterial(latchUpOn, TryGetMaterialType("Latch (Up) (On)").Value)));
         var latchLeft = LATCH_LEFT_OFF;
         AddBaseMaterial((new LatchActivationOffMaterial(latchLeft, TryGetMaterialType("Latch (Left) (Off)").Value)));
         var latchLeftOn = LATCH_LEFT_ON;
         AddBaseMaterial((new LatchActivationOnMaterial(latchLeftOn, TryGetMaterialType("Latch (Left) (On)").Value)));
         var latchRight = LATCH_RIGHT_OFF;
         AddBaseMaterial((new LatchActivationOffMaterial(latchRight, TryGetMaterialType("Latch (Right) (Off)").Value)));
         var latchRightOn = LATCH_RIGHT_ON;
         AddBaseMaterial((new LatchActivationOnMaterial(latchRightOn, TryGetMaterialType("Latch (Right) (On)").Value)));

         // The rest variants follow the same off-then-on order and the same down, up, left, right
         // sequence as the activation latches directly above. Each rest id is therefore eight more
         // than its activation counterpart.
         var latchDownRest = LATCH_DOWN_OFF_REST;
         AddBaseMaterial((new LatchRestOffMaterial(latchDownRest, TryGetMaterialType("Latch (Down) (Off) (Rest)").Value)));
         var latchDownOnRest = LATCH_DOWN_ON_REST;
         AddBaseMaterial((new LatchRestOnMaterial(latchDownOnRest, TryGetMaterialType("Latch (Down) (On) (Rest)").Value)));
         var latchUpRest = LATCH_UP_OFF_REST;
         AddBaseMaterial((new LatchRestOffMaterial(latchUpRest, TryGetMaterialType("Latch (Up) (Off) (Rest)").Value)));
         var latchUpOnRest = LATCH_UP_ON_REST;
         AddBaseMaterial((new LatchRestOnMaterial(latchUpOnRest, TryGetMaterialType("Latch (Up) (On) (Rest)").Value)));
         var latchLeftRest = LATCH_LEFT_OFF_REST;
         AddBaseMaterial((new LatchRestOffMaterial(latchLeftRest, TryGetMaterialType("Latch (Left) (Off) (Rest)").Value)));
         var latchLeftOnRest = LATCH_LEFT_ON_REST;
         AddBaseMaterial((new LatchRestOnMaterial(latchLeftOnRest, TryGetMaterialType("Latch (Left) (On) (Rest)").Value)));
         var latchRightRest = LATCH_RIGHT_OFF_REST;
         AddBaseMaterial((new LatchRestOffMaterial(latchRightRest, TryGetMaterialType("Latch (Right) (Off) (Rest)").Value)));
         var latchRightOnRest = LATCH_RIGHT_ON_REST;
         AddBaseMaterial((new LatchRestOnMaterial(latchRightOnRest, TryGetMaterialType("Latch (Right) (On) (Rest)").Value)));

         // Only the glowing and fading neon states get subclasses here; a type named Neon, if
         // loaded, gets a later id from Init's loop.
         var neonNormal = NEON_GLOWING;
         AddBaseMaterial((new NeonOnMaterial(neonNormal, TryGetMaterialType("Neon (Glowing)").Value)));
         var neonFading = NEON_FADING;
         AddBaseMaterial((new NeonFadingMaterial(neonFading, TryGetMaterialType("Neon (Fading)").Value)));

         var grass = GRASS;
         // The type names Grass1 to Grass4 back GRASS, GRASS2, GRASS_ROOTS and GRASS2_ROOTS;
         // InitializeMaterialReferences resolves the fields through these same names.
         AddBaseMaterial((new GrassMaterial(grass, TryGetMaterialType("Grass1").Value)));
         var grass2 = GRASS2;
         AddBaseMaterial((new Grass2Material(grass2, TryGetMaterialType("Grass2").Value)));
         var grass3 = GRASS_ROOTS;
         AddBaseMaterial((new GrassRootsMaterial(grass3, TryGetMaterialType("Grass3").Value)));
         var grass4 = GRASS2_ROOTS;
         AddBaseMaterial((new Grass2RootsMaterial(grass4, TryGetMaterialType("Grass4").Value)));
         var grassSeed = GRASS_SEED;
         AddBaseMaterial((new GrassSeedMaterial(grassSeed, TryGetMaterialType("Grass Seed").Value)));
         var leaf = LEAF;
         AddBaseMaterial((new LeafMaterial(leaf, TryGetMaterialType("Leaf").Value)));
         // Fallen Leaf passes its MaterialType, so it becomes a plain BaseMaterial placed between
         // Leaf and Nuts.
         AddBaseMaterial(TryGetMaterialType("Fallen Leaf").Value);
         var nuts = NUTS;
         AddBaseMaterial((new SeedMaterial(nuts, TryGetMaterialType("Nuts").Value)));
         var root = ROOT;
         AddBaseMaterial((new RootMaterial(root, TryGetMaterialType("Root").Value)));

         var gunDown = GUN_DOWN;
         // All eight unloaded guns, off and on, share GunMaterial; only the loaded variants are
         // split into separate off and on classes.
         AddBaseMaterial((new GunMaterial(gunDown, TryGetMaterialType("Gun (Down) (Off)").Value)));
         var gunUp = GUN_UP;
         AddBaseMaterial((new GunMaterial(gunUp, TryGetMaterialType("Gun (Up) (Off)").Value)));
         var gunLeft = GUN_LEFT;
         AddBaseMaterial((new GunMaterial(gunLeft, TryGetMaterialType("Gun (Left) (Off)").Value)));
         var gunRight = GUN_RIGHT;
         AddBaseMaterial((new GunMaterial(gunRight, TryGetMaterialType("Gun (Right) (Off)").Value)));
         var gunDownOn = GUN_DOWN_ON;
         AddBaseMaterial((new GunMaterial(gunDownOn, TryGetMaterialType("Gun (Down) (On)").Value)));
         var gunUpOn = GUN_UP_ON;
         AddBaseMaterial((new GunMaterial(gunUpOn, TryGetMaterialType("Gun (Up) (On)").Value)));
         var gunLeftOn = GUN_LEFT_ON;
         AddBaseMaterial((new GunMaterial(gunLeftOn, TryGetMaterialType("Gun (Left) (On)").Value)));
         var gunRightOn = GUN_RIGHT_ON;
         AddBaseMaterial((new GunMaterial(gunRightOn, TryGetMaterialType("Gun (Right) (On)").Value)));

         var gunLoadedDown = GUN_LOADED_DOWN;
         AddBaseMaterial((new GunLoadedOffMaterial(gunLoadedDown, TryGetMaterialType("Gun Loaded (Down) (Off)").Value)));
         var gunLoadedUp = GUN_LOADED_UP;
         AddBaseMaterial((new GunLoadedOffMaterial(gunLoadedUp, TryGetMaterialType("Gun Loaded (Up) (Off)").Value)));
         var gunLoadedLeft = GUN_LOADED_LEFT;
         AddBaseMaterial((new GunLoadedOffMaterial(gunLoadedLeft, TryGetMaterialType("Gun Loaded (Left) (Off)").Value)));
         var gunLoadedRight = GUN_LOADED_RIGHT;
         AddBaseMaterial((new GunLoadedOffMaterial(gunLoadedRight, TryGetMaterialType("Gun Loaded (Right) (Off)").Value)));
         var gunLoadedDownOn = GUN_LOADED_DOWN_ON;
         AddBaseMaterial((new GunLoadedOnMaterial(gunLoadedDownOn, TryGetMaterialType("Gun Loaded (Down) (On)").Value)));
         var gunLoadedUpOn = GUN_LOADED_UP_ON;
         AddBaseMaterial((new GunLoadedOnMaterial(gunLoadedUpOn, TryGetMaterialType("Gun Loaded (Up) (On)").Value)));
         var gunLoadedLeftOn = GUN_LOADED_LEFT_ON;
         AddBaseMaterial((new GunLoadedOnMaterial(gunLoadedLeftOn, TryGetMaterialType("Gun Loaded (Left) (On)").Value)));
         var gunLoadedRightOn = GUN_LOADED_RIGHT_ON;
         AddBaseMaterial((new GunLoadedOnMaterial(gunLoadedRightOn, TryGetMaterialType("Gun Loaded (Right) (On)").Value)));

         var bulletDown = BULLET_DOWN;
         AddBaseMaterial((new BulletMaterial(bulletDown, TryGetMaterialType("Bullet Down").Value)));
         var bulletUp = BULLET_UP;
         AddBaseMaterial((new BulletMaterial(bulletUp, TryGetMaterialType("Bullet Up").Value)));
         var bulletLeft = BULLET_LEFT;
         AddBaseMaterial((new BulletMaterial(bulletLeft, TryGetMaterialType("Bullet Left").Value)));
         var bulletRight = BULLET_RIGHT;
         AddBaseMaterial((new BulletMaterial(bulletRight, TryGetMaterialType("Bullet Right").Value)));

         // Only the active plasma guns have subclasses. Each is followed directly by its bullet,
         // so a gun's bullet id is one more than the gun's. Off plasma guns, if loaded, become
         // plain materials in Init's later loop.
         var plasmaGunLeftOn = PLASMA_GUN_LEFT_ON;
         AddBaseMaterial((new PlasmaGunLeftOnMaterial(plasmaGunLeftOn, TryGetMaterialType("Plasma Gun Left (Active)").Value)));
         var plasmaBulletLeft = PLASMA_BULLET_LEFT;
         AddBaseMaterial((new PlasmaBulletMaterial(plasmaBulletLeft, TryGetMaterialType("Plasma Bullet (Left)").Value)));
         var plasmaGunRightOn = PLASMA_GUN_RIGHT_ON;
         AddBaseMaterial((new PlasmaGunRightOnMaterial(plasmaGunRightOn, TryGetMaterialType("Plasma Gun Right (Active)").Value)));
         var plasmaBulletRight = PLASMA_BULLET_RIGHT;
         AddBaseMaterial((new PlasmaBulletMaterial(plasmaBulletRight, TryGetMaterialType("Plasma Bullet (Right)").Value)));
         var plasmaGunUpOn = PLASMA_GUN_UP_ON;
         AddBaseMaterial((new PlasmaGunUpOnMaterial(plasmaGunUpOn, TryGetMaterialType("Plasma Gun Up (Active)").Value)));
         var plasmaBulletUp = PLASMA_BULLET_UP;
         AddBaseMaterial((new PlasmaBulletMaterial(plasmaBulletUp, TryGetMaterialType("Plasma Bullet (Up)").Value)));
         var plasmaGunDownOn = PLASMA_GUN_DOWN_ON;
         AddBaseMaterial((new PlasmaGunDownOnMaterial(plasmaGunDownOn, TryGetMaterialType("Plasma Gun Down (Active)").Value)));
         var plasmaBulletDown = PLASMA_BULLET_DOWN;
         AddBaseMaterial((new PlasmaBulletMaterial(plasmaBulletDown, TryGetMaterialType("Plasma Bullet (Down)").Value)));

         // The slimes pass Count, which is the id AddBaseMaterial is about to assign, so these
         // constructors already receive their final id rather than a stale field value.
         var slimeGreen = Count;
         AddBaseMaterial((new SlimeMaterial(slimeGreen, TryGetMaterialType("Green Slime").Value)));
         var slimeRed = Count;
         AddBaseMaterial((new SlimeMaterial(slimeRed, TryGetMaterialType("Red Slime").Value)));
         var slimeBlue = Count;
         AddBaseMaterial((new SlimeMaterial(slimeBlue, TryGetMaterialType("Blue Slime").Value)));
         var slimeYellow = Count;
         AddBaseMaterial((new SlimeMaterial(slimeYellow, TryGetMaterialType("Yellow Slime").Value)));
         var slimePurple = Count;
         AddBaseMaterial((new SlimeMaterial(slimePurple, TryGetMaterialType("Purple Slime").Value)));
         var slimeOrange = Count;
         AddBaseMaterial((new SlimeMaterial(slimeOrange, TryGetMaterialType("Orange Slime").Value)));
         var slimeCyan = Count;
         AddBaseMaterial((new SlimeMaterial(slimeCyan, TryGetMaterialType("Cyan Slime").Value)));
         var slimeMagenta = Count;
         AddBaseMaterial((new SlimeMaterial(slimeMagenta, TryGetMaterialType("Magenta Slime").Value)));
         var slimeWhite = Count;
         AddBaseMaterial((new SlimeMaterial(slimeWhite, TryGetMaterialType("White Slime").Value)));

         var trapdoor = TRAPDOOR;
         // The TRAPDOOR fields are later resolved from the Door, Door (Open) and Door (Closing)
         // names registered here.
         AddBaseMaterial((new TrapdoorMaterial(trapdoor, TryGetMaterialType("Door").Value)));
         var trapdoorOpen = TRAPDOOR_OPEN;
         AddBaseMaterial((new TrapdoorOpenMaterial(trapdoorOpen, TryGetMaterialType("Door (Open)").Value)));
         var trapdoorClosing = TRAPDOOR_CLOSING;
         AddBaseMaterial((new TrapdoorClosingMaterial(trapdoorClosing, TryGetMaterialType("Door (Closing)").Value)));

         var trunk25 = TRUNK25;
         AddBaseMaterial((new Trunk25Material(trunk25, TryGetMaterialType("Trunk25").Value)));
         var trunk24 = TRUNK24;
         AddBaseMaterial((new Trunk24Material(trunk24, TryGetMaterialType("Trunk24").Value)));
         var trunk23 = TRUNK23;
         AddBaseMaterial((new Trunk23Material(trunk23, TryGetMaterialType("Trunk23").Value)));
         var trunk22 = TRUNK22;
         AddBaseMaterial((new Trunk22Material(trunk22, TryGetMaterialType("Trunk22").Value)));
         var trunk21 = TRUNK21;
         AddBaseMaterial((new Trunk21Material(trunk21, TryGetMaterialType("Trunk21").Value)));
         var trunk20 = TRUNK20;
         AddBaseMaterial((new Trunk20Material(trunk20, TryGetMaterialType("Trunk20").Value)));
         var trunk19 = TRUNK19;
         AddBaseMaterial((new Trunk19Material(trunk19, TryGetMaterialType("Trunk19").Value)));
         var trunk18 = TRUNK18;
         AddBaseMaterial((new Trunk18Material(trunk18, TryGetMaterialType("Trunk18").Value)));
         var trunk17 = TRUNK17;
         AddBaseMaterial((new Trunk17Material(trunk17, TryGetMaterialType("Trunk17").Value)));
         var trunk16 = TRUNK16;
         AddBaseMaterial((new Trunk16Material(trunk16, TryGetMaterialType("Trunk16").Value)));
         var trunk15 = TRUNK15;
         AddBaseMaterial((new Trunk15Material(trunk15, TryGetMaterialType("Trunk15").Value)));
         var trunk14 = TRUNK14;
         AddBaseMaterial((new Trunk14Material(trunk14, TryGetMaterialType("Trunk14").Value)));
         var trunk13 = TRUNK13;
         AddBaseMaterial((new Trunk13Material(trunk13, TryGetMaterialType("Trunk13").Value)));
         var trunk12 = TRUNK12;
         AddBaseMaterial((new Trunk12Material(trunk12, TryGetMaterialType("Trunk12").Value)));
         var trunk11 = TRUNK11;
         AddBaseMaterial((new Trunk11Material(trunk11, TryGetMaterialType("Trunk11").Value)));
         var trunk10 = TRUNK10;
         AddBaseMaterial((new Trunk10Material(trunk10, TryGetMaterialType("Trunk10").Value)));
         var trunk9 = TRUNK9;
         AddBaseMaterial((new Trunk9Material(trunk9, TryGetMaterialType("Trunk9").Value)));
         var trunk8 = TRUNK8;
         AddBaseMaterial((new Trunk8Material(trunk8, TryGetMaterialType("Trunk8").Value)));
         var trunk7 = TRUNK7;
         AddBaseMaterial((new Trunk7Material(trunk7, TryGetMaterialType("Trunk7").Value)));
         var trunk6 = TRUNK6;
         AddBaseMaterial((new Trunk6Material(trunk6, TryGetMaterialType("Trunk6").Value)));
         var trunk5 = TRUNK5;
         AddBaseMaterial((new Trunk5Material(trunk5, TryGetMaterialType("Trunk5").Value)));
         var trunk4 = TRUNK4;
         AddBaseMaterial((new Trunk4Material(trunk4, TryGetMaterialType("Trunk4").Value)));
         var trunk3 = TRUNK3;
         AddBaseMaterial((new Trunk3Material(trunk3, TryGetMaterialType("Trunk3").Value)));
         var trunk2 = TRUNK2;
         AddBaseMaterial((new Trunk2Material(trunk2, TryGetMaterialType("Trunk2").Value)));
         var trunk1 = TRUNK1;
         AddBaseMaterial((new Trunk1Material(trunk1, TryGetMaterialType("Trunk1").Value)));
         var leftbranch5 = LEFTBRANCH5;
         AddBaseMaterial((new LeftBranch5Material(leftbranch5, TryGetMaterialType("Left Branch5").Value)));
         var leftbranch4 = LEFTBRANCH4;
         AddBaseMaterial((new LeftBranch4Material(leftbranch4, TryGetMaterialType("Left Branch4").Value)));
         var leftbranch3 = LEFTBRANCH3;
         AddBaseMaterial((new LeftBranch3Material(leftbranch3, TryGetMaterialType("Left Branch3").Value)));
         var leftbranch2 = LEFTBRANCH2;
         AddBaseMaterial((new LeftBranch2Material(leftbranch2, TryGetMaterialType("Left Branch2").Value)));
         var leftbranch1 = LEFTBRANCH1;
         AddBaseMaterial((new LeftBranch1Material(leftbranch1, TryGetMaterialType("Left Branch1").Value)));
         var rightbranch5 = RIGHTBRANCH5;
         AddBaseMaterial((new RightBranch5Material(rightbranch5, TryGetMaterialType("Right Branch5").Value)));
         var rightbranch4 = RIGHTBRANCH4;
         AddBaseMaterial((new RightBranch4Material(rightbranch4, TryGetMaterialType("Right Branch4").Value)));
         var rightbranch3 = RIGHTBRANCH3;
         AddBaseMaterial((new RightBranch3Material(rightbranch3, TryGetMaterialType("Right Branch3").Value)));
         var rightbranch2 = RIGHTBRANCH2;
         AddBaseMaterial((new RightBranch2Material(rightbranch2, TryGetMaterialType("Right Branch2").Value)));
         var rightbranch1 = RIGHTBRANCH1;
         AddBaseMaterial((new RightBranch1Material(rightbranch1, TryGetMaterialType("Right Branch1").Value)));

         var buttonOff = BUTTON_OFF;
         // Button Off and Button On use their own classes, while the fading class is bound to the
         // type named just Button, which is also the name BUTTON_FADING resolves to.
         AddBaseMaterial((new ButtonOffMaterial(buttonOff, TryGetMaterialType("Button Off").Value)));
         var buttonOn = BUTTON_ON;
         AddBaseMaterial((new ButtonOnMaterial(buttonOn, TryGetMaterialType("Button On").Value)));
         var buttonFading = BUTTON_FADING;
         AddBaseMaterial((new ButtonFadingMaterial(buttonFading, TryGetMaterialType("Button").Value)));

         var sensor = SENSOR;
         // Both sensors share SensorMaterial and differ only in their MaterialType.
         AddBaseMaterial((new SensorMaterial(sensor, TryGetMaterialType("Sensor").Value)));
         var sensorHeatResistant = HEAT_RESISTANT_SENSOR;
         AddBaseMaterial((new SensorMaterial(sensorHeatResistant, TryGetMaterialType("Heat Resistant Sensor").Value)));

         var switchOff = SWITCH_OFF;
         AddBaseMaterial((new SwitchOffMaterial(switchOff, TryGetMaterialType("Switch Off").Value)));
         var switchOn = SWITCH_ON;
         AddBaseMaterial((new SwitchOnMaterial(switchOn, TryGetMaterialType("Switch On").Value)));

         // Each wire metal is registered as off, on, then turning off, so within one metal the ids
         // are consecutive: off is n, on is n + 1, turning off is n + 2. The bare wire names
         // resolved later, such as Copper Wire, are not registered here.
         var copperWireOff = COPPER_WIRE_OFF;
         AddBaseMaterial((new WireOffMaterial(copperWireOff, TryGetMaterialType("Copper Wire Off").Value)));
         var copperWireOn = COPPER_WIRE_ON;
         AddBaseMaterial((new WireOnMaterial(copperWireOn, TryGetMaterialType("Copper Wire On").Value)));
         var copperWireTurningOff = COPPER_WIRE_TURNING_OFF;
         AddBaseMaterial((new WireTurningOffMaterial(copperWireTurningOff, TryGetMaterialType("Copper Wire (Turning Off)").Value)));

         var zincWireOff = ZINC_WIRE_OFF;
         AddBaseMaterial((new WireOffMaterial(zincWireOff, TryGetMaterialType("Zinc Wire Off").Value)));
         var zincWireOn = ZINC_WIRE_ON;
         AddBaseMaterial((new WireOnMaterial(zincWireOn, TryGetMaterialType("Zinc Wire On").Value)));
         var zincWireTurningOff = ZINC_WIRE_TURNING_OFF;
         AddBaseMaterial((new WireTurningOffMaterial(zincWireTurningOff, TryGetMaterialType("Zinc Wire (Turning Off)").Value)));

         var aluminumWireOff = ALUMINUM_WIRE_OFF;
         AddBaseMaterial((new WireOffMaterial(aluminumWireOff, TryGetMaterialType("Aluminum Wire Off").Value)));
         var aluminumWireOn = ALUMINUM_WIRE_ON;
         AddBaseMaterial((new WireOnMaterial(aluminumWireOn, TryGetMaterialType("Aluminum Wire On").Value)));
         var aluminumWireTurningOff = ALUMINUM_WIRE_TURNING_OFF;
         AddBaseMaterial((new WireTurningOffMaterial(aluminumWireTurningOff, TryGetMaterialType("Aluminum Wire (Turning Off)").Value)));

         var silverWireOff = SILVER_WIRE_OFF;
         AddBaseMaterial((new WireOffMaterial(silverWireOff, TryGetMaterialType("Silver Wire Off").Value)));
         var silverWireOn = SILVER_WIRE_ON;
         AddBaseMaterial((new WireOnMaterial(silverWireOn, TryGetMaterialType("Silver Wire On").Value)));
         var silverWireTurningOff = SILVER_WIRE_TURNING_OFF;
         AddBaseMaterial((new WireTurningOffMaterial(silverWireTurningOff, TryGetMaterialType("Silver Wire (Turning Off)").Value)));

         var goldWireOff = GOLD_WIRE_OFF;
         AddBaseMaterial((new WireOffMaterial(goldWireOff, TryGetMaterialType("Gold Wire Off").Value)));
         var goldWireOn = GOLD_WIRE_ON;
         AddBaseMaterial((new WireOnMaterial(goldWireOn, TryGetMaterialType("Gold Wire On").Value)));
         var goldWireTurningOff = GOLD_WIRE_TURNING_OFF;
         AddBaseMaterial((new WireTurningOffMaterial(goldWireTurningOff, TryGetMaterialType("Gold Wire (Turning Off)").Value)));

         var heatResistantWireOff = HEAT_RESISTANT_WIRE_OFF;
         AddBaseMaterial((new WireOffMaterial(heatResistantWireOff, TryGetMaterialType("Heat Resistant Wire Off").Value)));
         var heatResistantWireOn = HEAT_RESISTANT_WIRE_ON;
         AddBaseMaterial((new WireOnMaterial(heatResistantWireOn, TryGetMaterialType("Heat Resistant Wire On").Value)));
         var heatResistantWireTurningOff = HEAT_RESISTANT_WIRE_TURNING_OFF;
         AddBaseMaterial((new WireTurningOffMaterial(heatResistantWireTurningOff, TryGetMaterialType("Heat Resistant Wire (Turning Off)").Value)));

         // Wood and Blood pass their MaterialTypes and become plain BaseMaterials at these
         // positions, before and after the rotator.
         AddBaseMaterial(TryGetMaterialType("Wood").Value);
         var rightRotator = ROTATOR_CW;
         AddBaseMaterial((new RotatorMaterial(rightRotator, TryGetMaterialType("Right Rotator").Value)));
         AddBaseMaterial(TryGetMaterialType("Blood").Value);
         var moss = MOSS;
         AddBaseMaterial((new MossMaterial(moss, TryGetMaterialType("Moss").Value)));

         var allowGases = ALLOW_GASES;
         AddBaseMaterial((new AllowGasesMaterial(allowGases, TryGetMaterialType("Allow Gases").Value)));
         var allowLiquids = ALLOW_LIQUIDS;
         AddBaseMaterial((new AllowLiquidsMaterial(allowLiquids, TryGetMaterialType("Allow Liquids").Value)));
         var blockGases = BLOCK_GASES;
         AddBaseMaterial((new BlockGasesMaterial(blockGases, TryGetMaterialType("Block Gases").Value)));
         var blockLiquids = BLOCK_LIQUIDS;
         AddBaseMaterial((new BlockLiquidsMaterial(blockLiquids, TryGetMaterialType("Block Liquids").Value)));
         var blockSolids = BLOCK_SOLIDS;
         AddBaseMaterial((new BlockSolidsMaterial(blockSolids, TryGetMaterialType("Block Solids").Value)));
         var blockWater = BLOCK_WATER;
         AddBaseMaterial((new BlockWaterMaterial(blockWater, TryGetMaterialType("Block Water").Value)));

         var programmableFilter = PROGRAMMABLE_FILTER;
         AddBaseMaterial((new ProgrammableFilterMaterial(programmableFilter, TryGetMaterialType("Programmable Filter").Value)));
         var matchFilter = MATCH_FILTER;
         AddBaseMaterial((new MatchFilterMaterial(matchFilter, TryGetMaterialType("Match Filter").Value)));
         var nonMatchFilter = NON_MATCH_FILTER;
         AddBaseMaterial((new NonMatchFilterMaterial(nonMatchFilter, TryGetMaterialType("Nonmatch Filter").Value)));
         var turbine = TURBINE;
         AddBaseMaterial((new TurbineMaterial(turbine, TryGetMaterialType("Turbine").Value)));

         var electrodeOn = ELECTRODE_ON;
         AddBaseMaterial((new ElectrodeMaterial(electrodeOn, TryGetMaterialType("Electrode On").Value)));

         var laserRubyRightOn = LASER_RUBY_RIGHT_ON;
         // The third argument is 1 for ruby, 2 for beryl and 3 for topaz, and is the same for all
         // four directions of a gem.
         AddBaseMaterial((new LaserMaterial(laserRubyRightOn, TryGetMaterialType("Laser Ruby Right On").Value, 1)));
         var laserRubyLeftOn = LASER_RUBY_LEFT_ON;
         AddBaseMaterial((new LaserMaterial(laserRubyLeftOn, TryGetMaterialType("Laser Ruby Left On").Value, 1)));
         var laserRubyUpOn = LASER_RUBY_UP_ON;
         AddBaseMaterial((new LaserMaterial(laserRubyUpOn, TryGetMaterialType("Laser Ruby Up On").Value, 1)));
         var laserRubyDownOn = LASER_RUBY_DOWN_ON;
         AddBaseMaterial((new LaserMaterial(laserRubyDownOn, TryGetMaterialType("Laser Ruby Down On").Value, 1)));
         var laserBerylRightOn = LASER_BERYL_RIGHT_ON;
         AddBaseMaterial((new LaserMaterial(laserBerylRightOn, TryGetMaterialType("Laser Beryl Right On").Value, 2)));
         var laserBerylLeftOn = LASER_BERYL_LEFT_ON;
         AddBaseMaterial((new LaserMaterial(laserBerylLeftOn, TryGetMaterialType("Laser Beryl Left On").Value, 2)));
         var laserBerylUpOn = LASER_BERYL_UP_ON;
         AddBaseMaterial((new LaserMaterial(laserBerylUpOn, TryGetMaterialType("Laser Beryl Up On").Value, 2)));
         var laserBerylDownOn = LASER_BERYL_DOWN_ON;
         AddBaseMaterial((new LaserMaterial(laserBerylDownOn, TryGetMaterialType("Laser Beryl Down On").Value, 2)));
         var laserTopazRightOn = LASER_TOPAZ_RIGHT_ON;
         AddBaseMaterial((new LaserMaterial(laserTopazRightOn, TryGetMaterialType("Laser Topaz Right On").Value, 3)));
         var laserTopazLeftOn = LASER_TOPAZ_LEFT_ON;
         AddBaseMaterial((new LaserMaterial(laserTopazLeftOn, TryGetMaterialType("Laser Topaz Left On").Value, 3)));
         var laserTopazUpOn = LASER_TOPAZ_UP_ON;
         AddBaseMaterial((new LaserMaterial(laserTopazUpOn, TryGetMaterialType("Laser Topaz Up On").Value, 3)));
         var laserTopazDownOn = LASER_TOPAZ_DOWN_ON;
         AddBaseMaterial((new LaserMaterial(laserTopazDownOn, TryGetMaterialType("Laser Topaz Down On").Value, 3)));

         var igniterOn = IGNITER_ON;
         AddBaseMaterial((new IgniterMaterial(igniterOn, TryGetMaterialType("Igniter (On)").Value)));
         var nitroglycerine = NITROGLYCERIN;
         AddBaseMaterial((new NitroglycerinMaterial(nitroglycerine, TryGetMaterialType("Nitroglycerin").Value)));

         // The oscillators pass the static fields directly, with no local copy, plus a fourth
         // argument of 120, 180, 240 or 300, which rises by 60 per extra step. As with the others,
         // AddBaseMaterial replaces the id passed in.
         AddBaseMaterial(new PulsarOffMaterial(OSCILLATOR_2_STEP_OFF, TryGetMaterialType("2 Step Oscillator (Off)").Value, 120));
         AddBaseMaterial(new PulsarOnMaterial(  OSCILLATOR_2_STEP_ON,  TryGetMaterialType("2 Step Oscillator (On)").Value, 120));
         AddBaseMaterial(new PulsarOffMaterial(OSCILLATOR_3_STEP_OFF, TryGetMaterialType("3 Step Oscillator (Off)").Value, 180));
         AddBaseMaterial(new PulsarOnMaterial(  OSCILLATOR_3_STEP_ON,  TryGetMaterialType("3 Step Oscillator (On)").Value, 180));
         AddBaseMaterial(new PulsarOffMaterial(OSCILLATOR_4_STEP_OFF, TryGetMaterialType("4 Step Oscillator (Off)").Value, 240));
         AddBaseMaterial(new PulsarOnMaterial(  OSCILLATOR_4_STEP_ON,  TryGetMaterialType("4 Step Oscillator (On)").Value, 240));
         AddBaseMaterial(new PulsarOffMaterial(OSCILLATOR_5_STEP_OFF, TryGetMaterialType("5 Step Oscillator (Off)").Value, 300));
         AddBaseMaterial(new PulsarOnMaterial(  OSCILLATOR_5_STEP_ON,  TryGetMaterialType("5 Step Oscillator (On)").Value, 300));

         var waterFilter = WATER_FILTER;
         AddBaseMaterial((new WaterFilterMaterial(waterFilter, TryGetMaterialType("Water Filter").Value)));

         var fireflyHungry = FIREFLY_HUNGRY;
         AddBaseMaterial((new FireflyHungryMaterial(fireflyHungry, TryGetMaterialType("Firefly (Hungry)").Value)));
         var fireflyFed = FIREFLY_FED;
         AddBaseMaterial((new FireflyFedMaterial(fireflyFed, TryGetMaterialType("Firefly (Fed)").Value)));
         var fireflyPregnant = FIREFLY_PREGNANT;
         AddBaseMaterial((new FireflyPregnantMaterial(fireflyPregnant, TryGetMaterialType("Firefly (Pregnant)").Value)));
         var fireflyOld = FIREFLY_OLD;
         AddBaseMaterial((new FireflyOldMaterial(fireflyOld, TryGetMaterialType("Firefly (Old)").Value)));
         var fireflyEgg = FIREFLY_EGG;
         AddBaseMaterial((new FireflyEggMaterial(fireflyEgg, TryGetMaterialType("Firefly Egg").Value)));

         var miteHungry = MITE_HUNGRY;
         AddBaseMaterial((new MiteHungryMaterial(miteHungry, TryGetMaterialType("Mite (Hungry)").Value)));
         var miteFed = MITE_FED;
         AddBaseMaterial((new MiteFedMaterial(miteFed, TryGetMaterialType("Mite (Fed)").Value)));

         var snowFalling = SNOW_FALLING;
         // The name comes from the Strings.SNOW_FALLING constant rather than a literal, the same
         // constant InitializeMaterialReferences resolves SNOW_FALLING with.
         AddBaseMaterial((new SnowMaterial(snowFalling, TryGetMaterialType(Strings.SNOW_FALLING).Value)));
         var wheatGrain = WHEAT_GRAIN;
         AddBaseMaterial((new WheatSeedMaterial(wheatGrain, TryGetMaterialType("Wheat Grain").Value)));
         var sugarcane = SUGAR_CANE;
         AddBaseMaterial((new SugarcaneSeedMaterial(sugarcane, TryGetMaterialType("Sugarcane").Value)));

         var eggChicken = CHICKEN_EGG;
         AddBaseMaterial((new ChickenEggMaterial(eggChicken, TryGetMaterialType("Chicken Egg").Value)));

         var roseSeed = ROSE_SEED;
         // The five flower seeds share GenericSeedMaterial and the five petals share
         // PetalMaterial; each differs only in its MaterialType.
         AddBaseMaterial((new GenericSeedMaterial(roseSeed, TryGetMaterialType("Rose Seed").Value)));
         var marigoldSeed = MARIGOLD_SEED;
         AddBaseMaterial((new GenericSeedMaterial(marigoldSeed, TryGetMaterialType("Marigold Seed").Value)));
         var sunflowerSeed = SUNFLOWER_SEED;
         AddBaseMaterial((new GenericSeedMaterial(sunflowerSeed, TryGetMaterialType("Sunflower Seed").Value)));
         var cornflowerSeed = CORNFLOWER_SEED;
         AddBaseMaterial((new GenericSeedMaterial(cornflowerSeed, TryGetMaterialType("Cornflower Seed").Value)));
         var violetSeed = VIOLET_SEED;
         AddBaseMaterial((new GenericSeedMaterial(violetSeed, TryGetMaterialType("Violet Seed").Value)));
         var rosePetal = ROSE_PETAL;
         AddBaseMaterial((new PetalMaterial(rosePetal, TryGetMaterialType("Rose Petal").Value)));
         var marigoldPetal = MARIGOLD_PETAL;
         AddBaseMaterial((new PetalMaterial(marigoldPetal, TryGetMaterialType("Marigold Petal").Value)));
         var sunflowerPetal = SUNFLOWER_PETAL;
         AddBaseMaterial((new PetalMaterial(sunflowerPetal, TryGetMaterialType("Sunflower Petal").Value)));
         var cornflowerPetal = CORNFLOWER_PETAL;
         AddBaseMaterial((new PetalMaterial(cornflowerPetal, TryGetMaterialType("Cornflower Petal").Value)));
         var violetPetal = VIOLET_PETAL;
         AddBaseMaterial((new PetalMaterial(violetPetal, TryGetMaterialType("Violet Petal").Value)));

         var seawaterSource = SEAWATER_SOURCE;
         AddBaseMaterial((new SeawaterSourceMaterial(seawaterSource, TryGetMaterialType("Seawater Source").Value)));
         var kelpSeed = KELP_SEED;
         AddBaseMaterial((new KelpSeedMaterial(kelpSeed, TryGetMaterialType("Kelp Seed").Value)));
         var kelpStalk = KELP_STALK;
         AddBaseMaterial((new KelpStalkMaterial(kelpStalk, TryGetMaterialType("Kelp Stalk").Value)));
         var kelpStalkEnd = KELP_STALK_END;
         AddBaseMaterial((new KelpStalkEndMaterial(kelpStalkEnd, TryGetMaterialType("Kelp Stalk End").Value)));
         var pneumatocyst = PNEUMATOCYST;
         AddBaseMaterial((new PneumatocystMaterial(pneumatocyst, TryGetMaterialType("Pneumatocyst").Value)));

         var solarPanel = SOLAR_PANEL;
         AddBaseMaterial((new SolarPanelMaterial(solarPanel, TryGetMaterialType("Solar Panel").Value)));

         var bitterOysterSpore = BITTER_OYSTER_SPORE;
         // The four spores share SporeMaterial and the four streamers below share
         // FungusStreamerMaterial.
         AddBaseMaterial((new SporeMaterial(bitterOysterSpore, TryGetMaterialType("Bitter Oyster Spore").Value)));
         var deathMossSpore = DEATH_MOSS_SPORE;
         AddBaseMaterial((new SporeMaterial(deathMossSpore, TryGetMaterialType("Death Moss Spore").Value)));
         var emberCrownSpore = EMBER_CROWN_SPORE;
         AddBaseMaterial((new SporeMaterial(emberCrownSpore, TryGetMaterialType("Ember Crown Spore").Value)));
         var foxfireSpore = FOXFIRE_SPORE;
         AddBaseMaterial((new SporeMaterial(foxfireSpore, TryGetMaterialType("Foxfire Spore").Value)));

         var bitterOysterStreamer = BITTER_OYSTER_STREAMER;
         AddBaseMaterial((new FungusStreamerMaterial(bitterOysterStreamer, TryGetMaterialType("Bitter Oyster Streamer").Value)));
         var deathMossStreamer = DEATH_MOSS_STREAMER;
         AddBaseMaterial((new FungusStreamerMaterial(deathMossStreamer, TryGetMaterialType("Death Moss Streamer").Value)));
         var emberCrownStreamer = EMBER_CROWN_STREAMER;
         AddBaseMaterial((new FungusStreamerMaterial(emberCrownStreamer, TryGetMaterialType("Ember Crown Streamer").Value)));
         var foxfireStreamer = FOXFIRE_STREAMER;
         AddBaseMaterial((new FungusStreamerMaterial(foxfireStreamer, TryGetMaterialType("Foxfire Streamer").Value)));

         // Only the active ship input and output get subclasses; the plain Ship Input and Ship
         // Output, if loaded, are added by Init's later loop.
         var shipInputActive = SHIP_INPUT_ACTIVE;
         AddBaseMaterial((new ShipInputActiveMaterial(shipInputActive, TryGetMaterialType("Ship Input (Active)").Value)));
         var shipOutputActive = SHIP_OUTPUT_ACTIVE;
         AddBaseMaterial((new ShipOutputActiveMaterial(shipOutputActive, TryGetMaterialType("Ship Output (Active)").Value)));

         // Each heating level has its own class, and the 500 to 2000 in the names match the
         // temperatures IfTemperatureRelatedPixelGetTemp returns for them.
         var heatingElement_500 = HEATING_ELEMENT_500;
         AddBaseMaterial((new HeatingElementMaterial_500(heatingElement_500, TryGetMaterialType("Heating Element (500)").Value)));
         var heatingElement_1000 = HEATING_ELEMENT_1000;
         AddBaseMaterial((new HeatingElementMaterial_1000(heatingElement_1000, TryGetMaterialType("Heating Element (1000)").Value)));
         var heatingElement_1500 = HEATING_ELEMENT_1500;
         AddBaseMaterial((new HeatingElementMaterial_1500(heatingElement_1500, TryGetMaterialType("Heating Element (1500)").Value)));
         var heatingElement_2000 = HEATING_ELEMENT_2000;
         AddBaseMaterial((new HeatingElementMaterial_2000(heatingElement_2000, TryGetMaterialType("Heating Element (2000)").Value)));

         // The numbered cooling elements come last; the plain Cooling Element was registered much
         // earlier, after Potassium.
         var coolingElement_150 = COOLING_ELEMENT_150;
         AddBaseMaterial((new CoolingElementMaterial_150(coolingElement_150, TryGetMaterialType("Cooling Element (150)").Value)));
         var coolingElement_273 = COOLING_ELEMENT_273;
         AddBaseMaterial((new CoolingElementMaterial_273(coolingElement_273, TryGetMaterialType("Cooling Element (273)").Value)));
      }

      /// <summary>
      /// Resolves the static id fields by name now that every material has its final id. An
      /// unregistered name silently gives -1, so a misspelt or absent name leaves its field equal
      /// to EMPTY instead of failing. Several fields share a lookup name and therefore an id, and
      /// any field not assigned here keeps its previous value.
      /// </summary>
      private static void InitializeMaterialReferences() {
         SAND =                      GetBaseMaterialId("Sand");
         DIRT =                      GetBaseMaterialId("Dirt");
         GRANITE =                   GetBaseMaterialId("Granite");
         ICE =                       GetBaseMaterialId("Ice");
         WATER =                     GetBaseMaterialId("Water");
         STEAM =                     GetBaseMaterialId("Steam");
         SULFURIC_ACID =             GetBaseMaterialId("Sulfuric Acid");
         SULFUR =                    GetBaseMaterialId("Sulfur");
         LOX =                       GetBaseMaterialId("Liquid Oxygen");
         SILICON =                   GetBaseMaterialId("Silicon");
         PLANT =                     GetBaseMaterialId("Plant");
         ALLOW_SOLIDS =              GetBaseMaterialId("Allow Solids");
         CARBON_DIOXIDE =            GetBaseMaterialId("Carbon Dioxide");
         OIL =                       GetBaseMaterialId("Oil");
         CRUDE_OIL =                 GetBaseMaterialId("Crude Oil");
         POTASSIUM =                 GetBaseMaterialId("Potassium");
         LIMESTONE =                 GetBaseMaterialId("Limestone");
         CARBON =                    GetBaseMaterialId("Carbon");
         CLAY =                      GetBaseMaterialId("Clay");
         LIMESTONE_GRAVEL =          GetBaseMaterialId("Limestone Gravel");
         APATITE_GRAVEL =            GetBaseMaterialId("Apatite Gravel");

         CONVEYOR_LEFT =             GetBaseMaterialId("Conveyor Left");
         CONVEYOR_LEFT_TURNING_OFF = GetBaseMaterialId("Conveyor Left (Turning Off)");
         CONVEYOR_LEFT_OFF =         GetBaseMaterialId("Conveyor Left (Off)");
         CONVEYOR_RIGHT =            GetBaseMaterialId("Conveyor Right");
         CONVEYOR_RIGHT_TURNING_OFF =GetBaseMaterialId("Conveyor Right (Turning Off)");
         CONVEYOR_RIGHT_OFF =        GetBaseMaterialId("Conveyor Right (Off)");
         REVERSIBLE_CONVEYOR_LEFT =  GetBaseMaterialId("Reversible Conveyor Left");
         REVERSIBLE_CONVEYOR_RIGHT = GetBaseMaterialId("Reversible Conveyor Right");
         REVERSIBLE_CONVEYOR_RIGHT_TURNING_LEFT=GetBaseMaterialId("Reversible Conveyor Right Turning Left");
         REVERSIBLE_CONVEYOR_LEFT_TURNING_RIGHT=GetBaseMaterialId("Reversible Conveyor Left Turning Right");
         HEATING_ELEMENT_500 =       GetBaseMaterialId("Heating Element (500)");
         HEATING_ELEMENT_1000 =      GetBaseMaterialId("Heating Element (1000)");
         HEATING_ELEMENT_1500 =      GetBaseMaterialId("Heating Element (1500)");
         HEATING_ELEMENT_2000 =      GetBaseMaterialId("Heating Element (2000)");
         COOLING_ELEMENT_TURNING_OFF=GetBaseMaterialId("Cooling Element (Turning Off)");
         COOLING_ELEMENT_OFF =       GetBaseMaterialId("Cooling Element (Off)");
         COOLING_ELEMENT =           GetBaseMaterialId("Cooling Element");
         COOLING_ELEMENT_150 =       GetBaseMaterialId("Cooling Element (150)");
         COOLING_ELEMENT_273 =       GetBaseMaterialId("Cooling Element (273)");
         IGNITER_ON =                GetBaseMaterialId("Igniter (On)");
         IGNITER_OFF =               GetBaseMaterialId("Igniter (Off)");
         HYDROCHLORIC_ACID =         GetBaseMaterialId("Hydrochloric Acid");
         CARBON_MONOXIDE =           GetBaseMaterialId("Carbon Monoxide");
         FERRIC_OXIDE =              GetBaseMaterialId("Ferric Oxide");
         ZINC =                      GetBaseMaterialId("Zinc");
         MOLTEN_IRON =               GetBaseMaterialId("Molten Iron");
         SOLAR_PANEL =               GetBaseMaterialId("Solar Panel");

         ELECTRODE_ON =              GetBaseMaterialId("Electrode On");
         ELECTRODE_OFF =             GetBaseMaterialId("Electrode Off");

         LASER_RUBY_RIGHT_ON =       GetBaseMaterialId("Laser Ruby Right On");
         LASER_RUBY_LEFT_ON =        GetBaseMaterialId("Laser Ruby Left On");
         LASER_RUBY_UP_ON =          GetBaseMaterialId("Laser Ruby Up On");
         LASER_RUBY_DOWN_ON =        GetBaseMaterialId("Laser Ruby Down On");
         LASER_BERYL_RIGHT_ON =      GetBaseMaterialId("Laser Beryl Right On");
         LASER_BERYL_LEFT_ON =       GetBaseMaterialId("Laser Beryl Left On");
         LASER_BERYL_UP_ON =         GetBaseMaterialId("Laser Beryl Up On");
         LASER_BERYL_DOWN_ON =       GetBaseMaterialId("Laser Beryl Down On");
         LASER_TOPAZ_RIGHT_ON =      GetBaseMaterialId("Laser Topaz Right On");
         LASER_TOPAZ_LEFT_ON =       GetBaseMaterialId("Laser Topaz Left On");
         LASER_TOPAZ_UP_ON =         GetBaseMaterialId("Laser Topaz Up On");
         LASER_TOPAZ_DOWN_ON =       GetBaseMaterialId("Laser Topaz Down On");

         AND_GATE_DOWN_OFF =         GetBaseMaterialId("And Gate (Down) (Off)");
         AND_GATE_DOWN_ON =          GetBaseMaterialId("And Gate (Down) (On)");
         AND_GATE_UP_OFF =           GetBaseMaterialId("And Gate (Up) (Off)");
         AND_GATE_UP_ON =            GetBaseMaterialId("And Gate (Up) (On)");
         AND_GATE_LEFT_OFF =         GetBaseMaterialId("And Gate (Left) (Off)");
         AND_GATE_LEFT_ON =          GetBaseMaterialId("And Gate (Left) (On)");
         AND_GATE_RIGHT_OFF =        GetBaseMaterialId("And Gate (Right) (Off)");
         AND_GATE_RIGHT_ON =         GetBaseMaterialId("And Gate (Right) (On)");

         XOR_GATE_DOWN_OFF =         GetBaseMaterialId("Xor Gate (Down) (Off)");
         XOR_GATE_DOWN_ON =          GetBaseMaterialId("Xor Gate (Down) (On)");
         XOR_GATE_UP_OFF =           GetBaseMaterialId("Xor Gate (Up) (Off)");
         XOR_GATE_UP_ON =            GetBaseMaterialId("Xor Gate (Up) (On)");
         XOR_GATE_LEFT_OFF =         GetBaseMaterialId("Xor Gate (Left) (Off)");
         XOR_GATE_LEFT_ON =          GetBaseMaterialId("Xor Gate (Left) (On)");
         XOR_GATE_RIGHT_OFF =        GetBaseMaterialId("Xor Gate (Right) (Off)");
         XOR_GATE_RIGHT_ON =         GetBaseMaterialId("Xor Gate (Right) (On)");

         OR_GATE_DOWN_OFF =          GetBaseMaterialId("Or Gate (Down) (Off)");
         OR_GATE_DOWN_ON =           GetBaseMaterialId("Or Gate (Down) (On)");
         OR_GATE_UP_OFF =            GetBaseMaterialId("Or Gate (Up) (Off)");
         OR_GATE_UP_ON =             GetBaseMaterialId("Or Gate (Up) (On)");
         OR_GATE_LEFT_OFF =          GetBaseMaterialId("Or Gate (Left) (Off)");
         OR_GATE_LEFT_ON =           GetBaseMaterialId("Or Gate (Left) (On)");
         OR_GATE_RIGHT_OFF =         GetBaseMaterialId("Or Gate (Right) (Off)");
         OR_GATE_RIGHT_ON =          GetBaseMaterialId("Or Gate (Right) (On)");

         NOT_GATE_DOWN_OFF =         GetBaseMaterialId("Not Gate (Down) (Off)");
         NOT_GATE_DOWN_ON =          GetBaseMaterialId("Not Gate (Down) (On)");
         NOT_GATE_UP_OFF =           GetBaseMaterialId("Not Gate (Up) (Off)");
         NOT_GATE_UP_ON =            GetBaseMaterialId("Not Gate (Up) (On)");
         NOT_GATE_LEFT_OFF =         GetBaseMaterialId("Not Gate (Left) (Off)");
         NOT_GATE_LEFT_ON =          GetBaseMaterialId("Not Gate (Left) (On)");
         NOT_GATE_RIGHT_OFF =        GetBaseMaterialId("Not Gate (Right) (Off)");
         NOT_GATE_RIGHT_ON =         GetBaseMaterialId("Not Gate (Right) (On)");

         LATCH =                     GetBaseMaterialId("Latch");
         LATCH_DOWN_OFF =            GetBaseMaterialId("Latch (Down) (Off)");
         LATCH_DOWN_ON =             GetBaseMaterialId("Latch (Down) (On)");
         LATCH_UP_OFF =              GetBaseMaterialId("Latch (Up) (Off)");
         LATCH_UP_ON =               GetBaseMaterialId("Latch (Up) (On)");
         LATCH_LEFT_OFF =            GetBaseMaterialId("Latch (Left) (Off)");
         LATCH_LEFT_ON =             GetBaseMaterialId("Latch (Left) (On)");
         LATCH_RIGHT_OFF =           GetBaseMaterialId("Latch (Right) (Off)");
         LATCH_RIGHT_ON =            GetBaseMaterialId("Latch (Right) (On)");

         LATCH_DOWN_OFF_REST =       GetBaseMaterialId("Latch (Down) (Off) (Rest)");
         LATCH_DOWN_ON_REST =        GetBaseMaterialId("Latch (Down) (On) (Rest)");
         LATCH_UP_OFF_REST =         GetBaseMaterialId("Latch (Up) (Off) (Rest)");
         LATCH_UP_ON_REST =          GetBaseMaterialId("Latch (Up) (On) (Rest)");
         LATCH_LEFT_OFF_REST =       GetBaseMaterialId("Latch (Left) (Off) (Rest)");
         LATCH_LEFT_ON_REST =        GetBaseMaterialId("Latch (Left) (On) (Rest)");
         LATCH_RIGHT_OFF_REST =      GetBaseMaterialId("Latch (Right) (Off) (Rest)");
         LATCH_RIGHT_ON_REST =       GetBaseMaterialId("Latch (Right) (On) (Rest)");

         // NEON loses its initial -3 here; if no material is named Neon, it becomes -1.
         NEON =                      GetBaseMaterialId("Neon");
         NEON_GLOWING =              GetBaseMaterialId("Neon (Glowing)");
         NEON_FADING =               GetBaseMaterialId("Neon (Fading)");
         GRASS_CUT =                 GetBaseMaterialId("Grass (Cut)");
         GRASS =                     GetBaseMaterialId("Grass1");
         GRASS2 =                    GetBaseMaterialId("Grass2");
         GRASS_ROOTS =               GetBaseMaterialId("Grass3");
         GRASS2_ROOTS =              GetBaseMaterialId("Grass4");
         GRASS_SEED =                GetBaseMaterialId("Grass Seed");
         LEAF =                      GetBaseMaterialId("Leaf");
         FALLEN_LEAF =               GetBaseMaterialId("Fallen Leaf");
         SEED =                      GetBaseMaterialId("Seed");
         ROOT =                      GetBaseMaterialId("Root");
         NUTS =                      GetBaseMaterialId("Nuts");
         FAT =                       GetBaseMaterialId("Fat");
         SUGAR =                     GetBaseMaterialId("Sugar");
         FLOUR =                     GetBaseMaterialId("Flour");
         CREAM =                     GetBaseMaterialId("Cream");
         BUTTER =                    GetBaseMaterialId("Butter");
         BUTTERMILK =                GetBaseMaterialId("Buttermilk");

         PLASMA_GUN_LEFT_ON =        GetBaseMaterialId("Plasma Gun Left (Active)");
         PLASMA_GUN_LEFT_OFF =       GetBaseMaterialId("Plasma Gun Left (Off)");
         PLASMA_BULLET_LEFT =        GetBaseMaterialId("Plasma Bullet (Left)");
         PLASMA_GUN_RIGHT_ON =       GetBaseMaterialId("Plasma Gun Right (Active)");
         PLASMA_GUN_RIGHT_OFF =      GetBaseMaterialId("Plasma Gun Right (Off)");
         PLASMA_BULLET_RIGHT =       GetBaseMaterialId("Plasma Bullet (Right)");
         PLASMA_GUN_UP_ON =          GetBaseMaterialId("Plasma Gun Up (Active)");
         PLASMA_GUN_UP_OFF =         GetBaseMaterialId("Plasma Gun Up (Off)");
         PLASMA_BULLET_UP =          GetBaseMaterialId("Plasma Bullet (Up)");
         PLASMA_GUN_DOWN_ON =        GetBaseMaterialId("Plasma Gun Down (Active)");
         PLASMA_GUN_DOWN_OFF =       GetBaseMaterialId("Plasma Gun Down (Off)");
         PLASMA_BULLET_DOWN =        GetBaseMaterialId("Plasma Bullet (Down)");

         SLIME_GREEN =               GetBaseMaterialId("Green Slime");
         SLIME_RED =                 GetBaseMaterialId("Red Slime");
         SLIME_BLUE =                GetBaseMaterialId("Blue Slime");
         SLIME_YELLOW =              GetBaseMaterialId("Yellow Slime");
         SLIME_PURPLE =              GetBaseMaterialId("Purple Slime");
         SLIME_ORANGE =              GetBaseMaterialId("Orange Slime");
         SLIME_CYAN =                GetBaseMaterialId("Cyan Slime");
         SLIME_MAGENTA =             GetBaseMaterialId("Magenta Slime");
         SLIME_WHITE =               GetBaseMaterialId("White Slime");
         ECTOPLASM =                 GetBaseMaterialId("Ectoplasm");

         TRAPDOOR =                  GetBaseMaterialId("Door");
         TRAPDOOR_OPEN =             GetBaseMaterialId("Door (Open)");
         TRAPDOOR_CLOSING =          GetBaseMaterialId("Door (Closing)");

         TRUNK25 =                   GetBaseMaterialId("Trunk25");
         TRUNK24 =                   GetBaseMaterialId("Trunk24");
         TRUNK23 =                   GetBaseMaterialId("Trunk23");
         TRUNK22 =                   GetBaseMaterialId("Trunk22");
         TRUNK21 =                   GetBaseMaterialId("Trunk21");
         TRUNK20 =                   GetBaseMaterialId("Trunk20");
         TRUNK19 =                   GetBaseMaterialId("Trunk19");
         TRUNK18 =                   GetBaseMaterialId("Trunk18");
         TRUNK17 =                   GetBaseMaterialId("Trunk17");
         TRUNK16 =                   GetBaseMaterialId("Trunk16");
         TRUNK15 =                   GetBaseMaterialId("Trunk15");
         TRUNK14 =                   GetBaseMaterialId("Trunk14");
         TRUNK13 =                   GetBaseMaterialId("Trunk13");
         TRUNK12 =                   GetBaseMaterialId("Trunk12");
         TRUNK11 =                   GetBaseMaterialId("Trunk11");
         TRUNK10 =                   GetBaseMaterialId("Trunk10");
         TRUNK9 =                    GetBaseMaterialId("Trunk9");
         TRUNK8 =                    GetBaseMaterialId("Trunk8");
         TRUNK7 =                    GetBaseMaterialId("Trunk7");
         TRUNK6 =                    GetBaseMaterialId("Trunk6");
         TRUNK5 =                    GetBaseMaterialId("Trunk5");
         TRUNK4 =                    GetBaseMaterialId("Trunk4");
         TRUNK3 =                    GetBaseMaterialId("Trunk3");
         TRUNK2 =                    GetBaseMaterialId("Trunk2");
         TRUNK1 =                    GetBaseMaterialId("Trunk1");
         LEFTBRANCH5 =               GetBaseMaterialId("Left Branch5");
         LEFTBRANCH4 =               GetBaseMaterialId("Left Branch4");
         LEFTBRANCH3 =               GetBaseMaterialId("Left Branch3");
         LEFTBRANCH2 =               GetBaseMaterialId("Left Branch2");
         LEFTBRANCH1 =               GetBaseMaterialId("Left Branch1");
         RIGHTBRANCH5 =              GetBaseMaterialId("Right Branch5");
         RIGHTBRANCH4 =              GetBaseMaterialId("Right Branch4");
         RIGHTBRANCH3 =              GetBaseMaterialId("Right Branch3");
         RIGHTBRANCH2 =              GetBaseMaterialId("Right Branch2");
         RIGHTBRANCH1 =              GetBaseMaterialId("Right Branch1");

         BUTTON_OFF =                GetBaseMaterialId("Button Off");
         BUTTON_ON =                 GetBaseMaterialId("Button On");
         BUTTON_FADING =             GetBaseMaterialId("Button");

         SENSOR =                    GetBaseMaterialId("Sensor");
         HEAT_RESISTANT_SENSOR =     GetBaseMaterialId("Heat Resistant Sensor");

         SWITCH_OFF =                GetBaseMaterialId("Switch Off");
         SWITCH_ON =                 GetBaseMaterialId("Switch On");

         COPPER_WIRE =               GetBaseMaterialId("Copper Wire");
         COPPER_WIRE_OFF =           GetBaseMaterialId("Copper Wire Off");
         COPPER_WIRE_ON =            GetBaseMaterialId("Copper Wire On");
         COPPER_WIRE_TURNING_OFF =   GetBaseMaterialId("Copper Wire (Turning Off)");

         ZINC_WIRE =                 GetBaseMaterialId("Zinc Wire");
         ZINC_WIRE_OFF =             GetBaseMaterialId("Zinc Wire Off");
         ZINC_WIRE_ON =              GetBaseMaterialId("Zinc Wire On");
         ZINC_WIRE_TURNING_OFF =     GetBaseMaterialId("Zinc Wire (Turning Off)");

         HEAT_RESISTANT_WIRE =      GetBaseMaterialId("Heat Resistant Wire");
         HEAT_RESISTANT_WIRE_OFF =   GetBaseMaterialId("Heat Resistant Wire Off");
         HEAT_RESISTANT_WIRE_ON =    GetBaseMaterialId("Heat Resistant Wire On");
         HEAT_RESISTANT_WIRE_TURNING_OFF=GetBaseMaterialId("Heat Resistant Wire (Turning Off)");

         ALUMINUM_WIRE =             GetBaseMaterialId("Aluminum Wire");
         ALUMINUM_WIRE_OFF =         GetBaseMaterialId("Aluminum Wire Off");
         ALUMINUM_WIRE_ON =          GetBaseMaterialId("Aluminum Wire On");
         ALUMINUM_WIRE_TURNING_OFF = GetBaseMaterialId("Aluminum Wire (Turning Off)");

         SILVER_WIRE =               GetBaseMaterialId("Silver Wire");
         SILVER_WIRE_OFF =           GetBaseMaterialId("Silver Wire Off");
         SILVER_WIRE_ON =            GetBaseMaterialId("Silver Wire On");
         SILVER_WIRE_TURNING_OFF =   GetBaseMaterialId("Silver Wire (Turning Off)");

         GOLD_WIRE =                 GetBaseMaterialId("Gold Wire");
         GOLD_WIRE_OFF =             GetBaseMaterialId("Gold Wire Off");
         GOLD_WIRE_ON =              GetBaseMaterialId("Gold Wire On");
         GOLD_WIRE_TURNING_OFF =     GetBaseMaterialId("Gold Wire (Turning Off)");

         WOOD =                      GetBaseMaterialId("Wood");

         ROTATOR_CW =                GetBaseMaterialId("Right Rotator");

         BLOOD =                     GetBaseMaterialId("Blood");

         MOSS =                      GetBaseMaterialId("Moss");

         NITROGLYCERIN =             GetBaseMaterialId("Nitroglycerin");

         OSCILLATOR_2_STEP_OFF =   GetBaseMaterialId("2 Step Oscillator (Off)");
         OSCILLATOR_2_STEP_ON =    GetBaseMaterialId("2 Step Oscillator (On)");
         OSCILLATOR_3_STEP_OFF =   GetBaseMaterialId("3 Step Oscillator (Off)");
         OSCILLATOR_3_STEP_ON =    GetBaseMaterialId("3 Step Oscillator (On)");
         OSCILLATOR_4_STEP_OFF =   GetBaseMaterialId("4 Step Oscillator (Off)");
         OSCILLATOR_4_STEP_ON =    GetBaseMaterialId("4 Step Oscillator (On)");
         OSCILLATOR_5_STEP_OFF =   GetBaseMaterialId("5 Step Oscillator (Off)");
         OSCILLATOR_5_STEP_ON =    GetBaseMaterialId("5 Step Oscillator (On)");

         LIQUID_XENON =              GetBaseMaterialId("Liquid Xenon");
         LIQUID_KRYPTON =            GetBaseMaterialId("Liquid Krypton");
         LIQUID_ARGON =              GetBaseMaterialId("Liquid Argon");
         LIQUID_NITROGEN =           GetBaseMaterialId("Liquid Nitrogen");
         LIQUID_NEON =               GetBaseMaterialId("Liquid Neon");
         LIQUID_HELIUM =             GetBaseMaterialId("Liquid Helium");
         CHARCOAL =                  GetBaseMaterialId("Charcoal");

         FIREFLY_HUNGRY =            GetBaseMaterialId("Firefly (Hungry)");
         FIREFLY_FED =               GetBaseMaterialId("Firefly (Fed)");
         FIREFLY_PREGNANT =          GetBaseMaterialId("Firefly (Pregnant)");
         FIREFLY_OLD =               GetBaseMaterialId("Firefly (Old)");
         FIREFLY_EGG =               GetBaseMaterialId("Firefly Egg");

         MITE_HUNGRY =               GetBaseMaterialId("Mite (Hungry)");
         MITE_FED =                  GetBaseMaterialId("Mite (Fed)");
         LOAM =                      GetBaseMaterialId("Loam");
         SNOW =                      GetBaseMaterialId(Strings.SNOW);
         SNOW_FALLING =              GetBaseMaterialId(Strings.SNOW_FALLING);
         WHEAT_GRAIN =               GetBaseMaterialId("Wheat Grain");
         WHEAT_STALK_1 =             GetBaseMaterialId("Wheat Stalk 1");
         WHEAT_STALK_LOW_1 =         GetBaseMaterialId("Wheat Stalk Low 1");
         SUGAR_CANE =                GetBaseMaterialId("Sugarcane");
         SUGAR_CANE_STALK_1 =        GetBaseMaterialId("Sugarcane Stalk 1");
         SUGAR_CANE_STALK_3 =        GetBaseMaterialId("Sugarcane Stalk 3");
         MILK =                      GetBaseMaterialId("Milk");
         HAMBURGER_RAW =             GetBaseMaterialId("Hamburger (Raw)");
         CHICKEN_RAW =               GetBaseMaterialId("Chicken (Raw)");
         CHICKEN_EGG =               GetBaseMaterialId("Chicken Egg");
         EGG_YOLK =                  GetBaseMaterialId("Egg Yolk");
         EGG_SHELL =                 GetBaseMaterialId("Egg Shell");

         METHANE =                   GetBaseMaterialId("Methane");
         H2OSTEAM =                  GetBaseMaterialId("Steam");
         SEAWATER =                  GetBaseMaterialId("Seawater");

         KELP =                      GetBaseMaterialId("Kelp");
         KELP_SEED =                 GetBaseMaterialId("Kelp Seed");
         KELP_STALK =                GetBaseMaterialId("Kelp Stalk");
         KELP_STALK_END =            GetBaseMaterialId("Kelp Stalk End");
         SILT =                      GetBaseMaterialId("Silt");
         PNEUMATOCYST =              GetBaseMaterialId("Pneumatocyst");

         BITTER_OYSTER_SPORE =         GetBaseMaterialId("Bitter Oyster Spore");
         DEATH_MOSS_SPORE =            GetBaseMaterialId("Death Moss Spore");
         EMBER_CROWN_SPORE =           GetBaseMaterialId("Ember Crown Spore");
         FOXFIRE_SPORE =               GetBaseMaterialId("Foxfire Spore");

         ALUMINUM =                  GetBaseMaterialId("Aluminum");
         BARIUM =                    GetBaseMaterialId("Barium");
         BORON =                     GetBaseMaterialId("Boron");
         CESIUM =                    GetBaseMaterialId("Cesium");
         CHROMIUM =                  GetBaseMaterialId("Chromium");
         COAL =                      GetBaseMaterialId("Coal");
         COBALT =                    GetBaseMaterialId("Cobalt");
         CUPRITE_POWDER =            GetBaseMaterialId("Cuprite Powder");
         DRY_ICE =                   GetBaseMaterialId("Dry Ice");
         DYSPROSIUM =                GetBaseMaterialId("Dysprosium");
         ETHANOL =                   GetBaseMaterialId("Ethanol");
         GOLD =                      GetBaseMaterialId("Gold");
         HEMATITE =                  GetBaseMaterialId("Hematite");
         HYDROFLUORIC_ACID =         GetBaseMaterialId("Hydrofluoric Acid");
         FLINT =                     GetBaseMaterialId("Flint");
         HYDROGEN_GAS =              GetBaseMaterialId("Hydrogen Gas");
         LITHIUM_COBALT_OXIDE =      GetBaseMaterialId("Lithium Cobalt Oxide");
         MAGNESIUM =                 GetBaseMaterialId("Magnesium");
         MERCURY =                   GetBaseMaterialId("Mercury");
         MOLYBDENUM =                GetBaseMaterialId("Molybdenum");
         NICKEL =                    GetBaseMaterialId("Nickel");
         NIOBIUM =                   GetBaseMaterialId("Niobium");
         OXYGEN_GAS =                GetBaseMaterialId("Oxygen Gas");
         PROMETHIUM =                GetBaseMaterialId("Promethium");
         PYRITE =                    GetBaseMaterialId("Pyrite");
         SELENIUM =                  GetBaseMaterialId("Selenium");
         SILVER_IODIDE =             GetBaseMaterialId("Silver Iodide");
         SOLID_IODINE =              GetBaseMaterialId("Solid Iodine");
         STEEL =                     GetBaseMaterialId("Steel");
         STRONTIUM =                 GetBaseMaterialId("Strontium");
         TANTALUM =                  GetBaseMaterialId("Tantalum");
         VINEGAR =                   GetBaseMaterialId("Vinegar");
         WINE =                      GetBaseMaterialId("Wine");
         ZIRCONIUM =                 GetBaseMaterialId("Zirconium");

         RUBBER_LEFT =               GetBaseMaterialId("Rubber Ball Left");
         RUBBER_RIGHT =              GetBaseMaterialId("Rubber Ball Right");
         RUBBER_UP =                 GetBaseMaterialId("Rubber Ball Up");
         RUBBER_DOWN =               GetBaseMaterialId("Rubber Ball Down");

         GUN_LEFT =                  GetBaseMaterialId("Gun (Left) (Off)");
         GUN_RIGHT =                 GetBaseMaterialId("Gun (Right) (Off)");
         GUN_UP =                    GetBaseMaterialId("Gun (Up) (Off)");
         GUN_DOWN =                  GetBaseMaterialId("Gun (Down) (Off)");
         GUN_LEFT_ON =               GetBaseMaterialId("Gun (Left) (On)");
         GUN_RIGHT_ON =              GetBaseMaterialId("Gun (Right) (On)");
         GUN_UP_ON =                 GetBaseMaterialId("Gun (Up) (On)");
         GUN_DOWN_ON =               GetBaseMaterialId("Gun (Down) (On)");
         GUN_LOADED_LEFT =           GetBaseMaterialId("Gun Loaded (Left) (Off)");
         GUN_LOADED_RIGHT =          GetBaseMaterialId("Gun Loaded (Right) (Off)");
         GUN_LOADED_UP =             GetBaseMaterialId("Gun Loaded (Up) (Off)");
         GUN_LOADED_DOWN =           GetBaseMaterialId("Gun Loaded (Down) (Off)");
         GUN_LOADED_LEFT_ON =        GetBaseMaterialId("Gun Loaded (Left) (On)");
         GUN_LOADED_RIGHT_ON =       GetBaseMaterialId("Gun Loaded (Right) (On)");
         GUN_LOADED_UP_ON =          GetBaseMaterialId("Gun Loaded (Up) (On)");
         GUN_LOADED_DOWN_ON =        GetBaseMaterialId("Gun Loaded (Down) (On)");

         BULLET_LEFT =               GetBaseMaterialId("Bullet Left");
         BULLET_RIGHT =              GetBaseMaterialId("Bullet Right");
         BULLET_UP =                 GetBaseMaterialId("Bullet Up");
         BULLET_DOWN =               GetBaseMaterialId("Bullet Down");

         ROSE_PETAL =                GetBaseMaterialId("Rose Petal");
         MARIGOLD_PETAL =            GetBaseMaterialId("Marigold Petal");
         SUNFLOWER_PETAL =           GetBaseMaterialId("Sunflower Petal");
         CORNFLOWER_PETAL =          GetBaseMaterialId("Cornflower Petal");
         VIOLET_PETAL =              GetBaseMaterialId("Violet Petal");

         BLENDER =                   GetBaseMaterialId("Bits of Blender");
         BITS_OF_HEATING_ELEMENT =   GetBaseMaterialId("Bits of Heating Element");
         BITS_OF_COOLING_ELEMENT =   GetBaseMaterialId("Bits of Cooling Element");

         CURRENCY =                   GetBaseMaterialId("Gold");

         SHIP_INPUT =                GetBaseMaterialId("Ship Input");
         SHIP_INPUT_ACTIVE =         GetBaseMaterialId("Ship Input (Active)");
         SHIP_OUTPUT =               GetBaseMaterialId("Ship Output");
         SHIP_OUTPUT_ACTIVE =        GetBaseMaterialId("Ship Output (Active)");
         SIM_LOADER =         GetBaseMaterialId("Sim Loader");

         ANTIMONY =                  GetBaseMaterialId("Antimony");
         ARSENIC =                   GetBaseMaterialId("Arsenic");
         BERYLLIUM =                 GetBaseMaterialId("Beryllium");
         BISMUTH =                   GetBaseMaterialId("Bismuth");
         GALLIUM =                   GetBaseMaterialId("Gallium");
         GERMANIUM =                 GetBaseMaterialId("Germanium");
         HAFNIUM =                   GetBaseMaterialId("Hafnium");
         IRIDIUM =                   GetBaseMaterialId("Iridium");
         NEODYMIUM =                 GetBaseMaterialId("Neodymium");
         OSMIUM =                    GetBaseMaterialId("Osmium");
         PLATINUM =                  GetBaseMaterialId("Platinum");
         RUBIDIUM =                  GetBaseMaterialId("Rubidium");
         SCANDIUM =                  GetBaseMaterialId("Scandium");
         TITANIUM =                  GetBaseMaterialId("Titanium");
         TUNGSTEN =                  GetBaseMaterialId("Tungsten");
         VANADIUM =                  GetBaseMaterialId("Vanadium");
         XENON =                     GetBaseMaterialId("Xenon");
         YEAST =                     GetBaseMaterialId("Yeast");

         MATCH_FILTER =              GetBaseMaterialId("Match Filter");
         NON_MATCH_FILTER =          GetBaseMaterialId("Nonmatch Filter");

         BASALTIC_LAVA =             GetBaseMaterialId("Basaltic Lava");
         BURNING_COAL =              GetBaseMaterialId("Coal (Burning)");
         HEAT_INSULATOR =            GetBaseMaterialId("Heat Insulator");
         IRON =                      GetBaseMaterialId("Iron");
         COPPER =                    GetBaseMaterialId("Copper");

         COOLING_ELEMENT_150 =       GetBaseMaterialId("Cooling Element (150)");
         COOLING_ELEMENT_273 =       GetBaseMaterialId("Cooling Element (273)");

         // Heating and cooling elements were constructed with stale ids in
         // InitializeCustomClasses; AddBaseMaterial already wrote each one's real id into the
         // object, and this step writes it again. IfTemperatureRelatedPixelGetTemp depends on
         // those ids.
         FixUpMaterialTypeIdOnBaseMaterial(HEATING_ELEMENT_500);
         FixUpMaterialTypeIdOnBaseMaterial(HEATING_ELEMENT_1000);
         FixUpMaterialTypeIdOnBaseMaterial(HEATING_ELEMENT_1500);
         FixUpMaterialTypeIdOnBaseMaterial(HEATING_ELEMENT_2000);
         FixUpMaterialTypeIdOnBaseMaterial(COOLING_ELEMENT);
         FixUpMaterialTypeIdOnBaseMaterial(COOLING_ELEMENT_150);
         FixUpMaterialTypeIdOnBaseMaterial(COOLING_ELEMENT_273);
      }

      /// <summary>
      /// Looks the material up by its resolved id and writes that id into the object. An id of -1
      /// from a failed name lookup finds nothing, and an error is printed instead.
      /// </summary>
      private static void FixUpMaterialTypeIdOnBaseMaterial(short id) {
         if(BaseMaterialsDict.TryGetValue(id, out BaseMaterial bm)) {
            bm.SetMaterialTypeId(id);
         }
         else {
            GD.PrintErr($"Failed to fix up MaterialTypeId for BaseMaterial with ID '{id}' because the BaseMaterial was not found.");
         }
      }

      /// <summary>
      /// Registers a definition under the next id, finding clashes with a linear scan and exact,
      /// case-sensitive string equality. On a clash, overwrite set to true replaces the entry in
      /// place and returns its existing id, so the id stays the same. Otherwise an error is logged
      /// and -1 returned, and the first definition of that name stays.
      /// </summary>
      public static short AddMaterialType(MaterialType materialType, bool overwrite = false) {
         foreach(MaterialType mt in MaterialTypesDict) {  // This is needed because we need to be able to fix broken materials
         if(mt.Name == materialType.Name) {
               if(overwrite) {
                  var overwriteID = GetMaterialTypeId(mt.Name);
                  MaterialTypesDict.UpdateByIndex(overwriteID, materialType);
                  return overwriteID;
               }
               else {
                  GD.PrintErr("Material type '" + materialType.Name + "' already exists.");
                  return -1;
               }
            }
         }
         // Ids are dense because each new type takes the current count: the first gets 0, the next
         // gets 1, and so on.
         short id = (short)MaterialTypesDict.Count;
         MaterialTypesDict.Add(id, materialType.Name, materialType);
         return id;
      }

      /// <summary>
      /// Duplicate names are rejected with -1, and the first registration wins. The id is the
      /// count, which the material takes as its own whatever id it was built with.
      /// </summary>
      public static short AddBaseMaterial(BaseMaterial baseMaterial) {
         // Each call scans every registered material, so registering n materials takes on the
         // order of n squared exact string comparisons.
         foreach(BaseMaterial mt in BaseMaterialsDict) {
            if(mt.Name == baseMaterial.Name) {
               GD.PrintErr("Material type '" + baseMaterial.Name + "' already exists.");
               return -1;
            }
         }
         short id = Count;
         baseMaterial.SetMaterialTypeId(id);
         BaseMaterialsDict.Add(id, baseMaterial.Name, baseMaterial);
         return id;
      }
      /// <summary>
      /// This overload handles plain materials: it builds a BaseMaterial around the type and passes
      /// the next id straight to the constructor, with no separate SetMaterialTypeId call.
      /// Duplicate names are rejected with -1, as in the other overload.
      /// </summary>
      public static short AddBaseMaterial(MaterialType materialType) {
         foreach(BaseMaterial mt in BaseMaterialsDict) {
            if(mt.Name == materialType.Name) {
               GD.PrintErr("Material type '" + materialType.Name + "' already exists.");
               return -1;
            }
         }
         short id = Count;
         var baseMaterial = new BaseMaterial(id, materialType);
         BaseMaterialsDict.Add(id, baseMaterial.Name, baseMaterial);
         return id;
      }

      /// <summary>
      /// Looks the material up by id in the dictionary, so it works before SaturateReferences has
      /// built the array GetBaseMaterial reads. A missing id gives null.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static BaseMaterial TryGetBaseMaterial(short index) {
         if(BaseMaterialsDict.TryGetValue(index, out BaseMaterial value)) {
            return value;
         }
         return null;
      }
      /// <summary>
      /// Does the same dictionary lookup as the overload above, but reports success as the return
      /// value and hands the material back through the out parameter.
      /// </summary>
      public static bool TryGetBaseMaterial(short index, out BaseMaterial material) {
         if(BaseMaterialsDict.TryGetValue(index, out material)) {
            return true;
         }
         return false;
      }

      /// <summary>
      /// Returns false exactly when the name is unknown, because GetBaseMaterialId uses -1 for that
      /// case; no error is logged.
      /// </summary>
      public static bool TryGetBaseMaterialId(string materialTypeName, out short materialTypeId) {
         materialTypeId = GetBaseMaterialId(materialTypeName);
         return materialTypeId != -1;
      }

      /// <summary>
      /// Searches MaterialTypesDict, not BaseMaterialsDict, so the id indexes material types. An
      /// unknown name is logged and gives -1. On success the name lookup runs twice.
      /// </summary>
      public static short GetMaterialTypeId(string materialTypeName) {
         if(MaterialTypesDict.GetIdFromName(materialTypeName)!=null){
            return MaterialTypesDict.GetIdFromName(materialTypeName).Value;
         }
         GD.PrintErr("MaterialType with name '" + materialTypeName + "' not found.");
         return -1;
      }
      /// <summary>
      /// This is the silent base-material counterpart of GetMaterialTypeId: an unknown name gives
      /// -1 with no log, so InitializeMaterialReferences prints nothing for a missing name.
      /// </summary>
      public static short GetBaseMaterialId(string materialName) {
         var id = BaseMaterialsDict.GetIdFromName(materialName);
         if(id != null) {
            return id.Value;
         }
         return -1;
      }
      /// <summary>
      /// Returns null for an unknown name without logging; Get below returns the same result but
      /// logs the miss.
      /// </summary>
      public static BaseMaterial TryGetBaseMaterial(string materialName) {
         if(!BaseMaterialsDict.TryGetValue(materialName, out var value)) {
            return null;
         }
         return value;
      }
      public static BaseMaterial Get(string materialName) {
         if(BaseMaterialsDict.TryGetValue(materialName, out var value)) {
            return value;
         }
         GD.PrintErr("Material with name '" + materialName + "' not found.");
         return null;
      }

      /// <summary>
      /// Both overloads log an error and return null when the type is missing, so
      /// InitializeCustomClasses reports each missing name before its .Value is read.
      /// </summary>
      public static MaterialType? TryGetMaterialType(short index) {
         if(MaterialTypesDict.TryGetValue(index, out var value)) {
            return value;
         }
         GD.PrintErr($"MaterialType with ID '{index}' not found.");
         return null;
      }
      public static MaterialType? TryGetMaterialType(string materialTypeName) {
        if(MaterialTypesDict.TryGetValue(materialTypeName, out var value)) {
            return value;
         }
         GD.PrintErr($"MaterialType with name '{materialTypeName}' not found.");
         return null;
      }

      /// <summary>
      /// Gets a dictionary of formulas paired with the ids of the materials
      /// that have that formula.
      /// </summary>
      public static Dictionary<string, List<short>> GetMaterialsWithSameFormula() {
         // Every formula becomes a key, even one only a single material has, so a key with one id
         // means no other material shares it. Materials with a null formula are skipped. For
         // example, two materials with formula X at ids 3 and 9 give X mapped to [3, 9], in
         // enumeration order.
         var duplicates = new Dictionary<string, List<short>>();
         foreach(var bm in BaseMaterialsDict.Values) {
            if(bm.Formula != null) {
               if(!duplicates.ContainsKey(bm.Formula)) {
                  duplicates[bm.Formula] = new List<short>();
               }
               // The id is found again from the material's name rather than read from the object.
               var id = BaseMaterialsDict.GetIdFromName(bm.Name);
               if(id.HasValue) {
                  duplicates[bm.Formula].Add(id.Value);
               }
            }
         }
         return duplicates;
      }

      /// <summary>
      /// This is the fallback flame colour, used for materials without a Fire colour when the byte
      /// tables are filled and for out-of-range ids in GetFlameColor.
      /// </summary>
      private static readonly ColorSerializable DefaultFlameColor = new ColorSerializable(0.5f, 0.025f, 0.0f, 0.5f);
   }
}
