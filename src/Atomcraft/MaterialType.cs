using Atomcraft;
using Godot;
using System.Collections.Generic;

namespace Atomcraft
{
    /// <summary>
    /// This is one of the most important and complex data structures in the whole codebase.
    /// </summary>
    public struct MaterialType
    {
        /// <summary>
        /// This is a value type. Copying a MaterialType copies its fields, but arrays, dictionaries
        /// and Composition remain shared references between copies.
        /// </summary>
        public string Name;
        public string LocIdName;
        public string Description;
        public string Formula;
        public MaterialState State;

        /// <summary>
        /// If the material has a recipe, its Composition field will be populated at runtime by ResourceManager.
        /// </summary>
        public Composition Composition;

        public int ProtonNumber;
        public int NeutronNumber;


        public string TurnsIntoFromAlphaParticleImpact;
        public string TurnsIntoFromProtonImpact;
        public string TurnsIntoFromNeutronImpact;

        public DecaySettings DecaySettings;

        public string PickUpInto;
        public string MinesInto;

        /// <summary>
        /// Only used for wires right now.
        /// </summary>
        public string BuildsInto;
        public string TurnsOnInto;
        public string TurnsOffInto;
        public string RotatesRightInto;
        public string RotatesLeftInto;
        
        public string ProgrammableDelegate;
        public int? WireIndex;

        public int HealthChange;

        public int AcidDamage;

        public int Weight;
        public float Density;
        public int Hardness;

        /// <summary>
        /// Which elements this material is composed of
        /// </summary>
        public short[] DissolvesInto;

        public float Bounciness;

        /// <summary>
        /// This is the default friction the player will have when standing on it.
        /// </summary>
        public float? ActorFriction;

        public bool? OverrideActorCollision;

        

        /// <summary>
        /// Can't interact with things if IsInteractable is false.
        /// </summary>
        public bool IsInteractable;
        /// <summary>
        /// If a material is burning and composed of something, it can spread to neighbors composed of the same component.
        /// </summary>
        public bool IsBurning;

        public EightWayDirection Direction;

        public bool IgnoreFogOfWar;

        // Can't cut plasma-cut-resistant materials with the plasma cutter.
        public bool CanBeCutByPlasma;

        /// <summary>
        /// Foreground materials are behind oneway walls. All non-air materials collide with them.
        /// For new materials, determines the rendering layer in ShaderMaterial and tile collision layer.
        /// </summary>
        public bool IsForeground;

        /// <summary>
        /// This material is carrying a signal, for example a gold wire that is on. This flag controls foreground rendering, which left-right rotation buttons apply and more.
        /// </summary>
        public bool IsCarryingSignal;
        
        // If an unstable material doesn't have the right support for its state, it gets SuspendedUpdate called by the SimChunkManager, until it either finds what it needs or changes into something else. This determines fireworks and domino 3x1 bombs.
        public bool IsUnstable;
        
        /// <summary>
        /// The SignalGlider uses this. After a random delay between 7 and 30 ticks, it will look for signal carriers in the direction given by the int.
        /// If none is found, the SignalGlider will be Deleted.
        /// Direction of support needed. 0 down, 1 right, 2 up, 3 left.
        /// </summary>
        public int? RequiredSupportDirection;

        /// <summary>
        /// Rays, solid lasers and solid plasma will pass through this material whereas by default they would be stopped by it. All fiberoptics have this set to true.
        /// </summary>
        public bool DoNotBlockLaser;

        /// <summary>
        /// If this is set to true, the material will update each tick after being built.
        /// </summary>
        public bool IsBuilt;

        public bool IsMechanical;

        /// <summary>
        /// Only used in build window. Set to false for Nothing where the entire name is shown even though it has no mass at all, and for WaterPlus.
        /// </summary>
        public bool ShowParenthesesWhenInFormula;

        /// <summary>
        /// Do not set this to true without testing extensively. When set to false, you are able to drag kill creatures that are standing on the material.
        /// </summary>
        public bool CanPickUpStatic;

        /// <summary>
        /// Indicates to Encyclopedia tab array and SaveSystem world generation that a material is off even though it may be not be a MechanismOff* material. Look at WaterPlusOff and all gates.
        /// </summary>
        public bool IsOn;

        // Default is WireSignalState.None. When MechanismOn* is built, it will have State = Solid and Wire = true. When MechanismOff* is built, it will have State = Solid and Wire = false. MechanismOff materials will have IsOn = false. This is just a design choice.
        public WireSignalState WireSignalState;

        /// <summary>
        /// If true, this material is able to appear in the brownish shelf in the recipe window
        /// </summary>
        public bool IsFoodIngredient;

        /// <summary>
        /// If true, the element will not appear in the Encyclopedia popup in the build window.
        /// </summary>
        public bool SuppressInGuide;

        /// <summary>
        /// If one is supposed to play an audio that is the same no matter which tile is engaged with, set these fields to the same for each material. This is mostly for big 3x3 NPCs whose interactions are determined by where on the 3x3 grid the player clicks.
        /// </summary>
        public int MaterialAudioTypeId;

        
        /// <summary>
        /// If any of these conditions are met, the material will change to the GrowsInto material.
        /// </summary>
        public string GrowsInto;
        public GrowthRule[] GrowthRules;
        /// <summary>
        /// If the growth medium type is GrowthMediumType.TerrainAndLiquid, then liquids will speed up the growth of the material. TerrainOnly is for plants. Water is the only material that grows inside TerrainAndLiquid mediums. This is used for coral and kelp.
        /// </summary>
        public GrowthMediumType? GrowthMedium;
        

        public int Friction;
        public int Viscosity;

        public short? DefaultTemperature;

        public short? ThermalConductivity;

        public short? ConductanceDivisor;

        public string ColorDelegate;
        public Color Color;
        public float Alpha;

        public Color? LightColor;
        public int? LightRange;

        public CondensationSaveData Condensation;
        public EvaporationSaveData Evaporation;
        public IgnitionSaveData Ignition;
        public FireSaveData Fire;

        public int ExplosionRadius;

        public Dictionary<string, int> DropRates;


        /// <summary>
        /// Builds the runtime material from its serializable form. Composition is rebuilt through
        /// its constructor and DropRates goes into a new dictionary. GrowthRules and the other
        /// reference fields are assigned directly, so they share instances with the source.
        /// </summary>
        public MaterialType(Serializable_MaterialType serializable_MaterialType)
        {
            // These start as null because Composition and DropRates are only set conditionally
            // below. DissolvesInto is not filled by this constructor and stays null.
            Composition = null;
            DissolvesInto = null;
            DropRates = null;

            Name = serializable_MaterialType.Name;
            LocIdName = serializable_MaterialType.LocIdName;
            Description = serializable_MaterialType.Description;
            Formula = serializable_MaterialType.Formula;
            State = serializable_MaterialType.State;

            ProtonNumber = serializable_MaterialType.ProtonNumber;
            NeutronNumber = serializable_MaterialType.NeutronNumber;

            TurnsIntoFromAlphaParticleImpact = serializable_MaterialType.TurnsIntoFromAlphaParticleImpact;
            TurnsIntoFromProtonImpact = serializable_MaterialType.TurnsIntoFromProtonImpact;
            TurnsIntoFromNeutronImpact = serializable_MaterialType.TurnsIntoFromNeutronImpact;

            DecaySettings = serializable_MaterialType.DecaySettings;

            PickUpInto = serializable_MaterialType.PickUpInto;
            MinesInto = serializable_MaterialType.MinesInto;
            BuildsInto = serializable_MaterialType.BuildsInto;
            TurnsOnInto = serializable_MaterialType.TurnsOnInto;
            TurnsOffInto = serializable_MaterialType.TurnsOffInto;
            RotatesRightInto = serializable_MaterialType.RotatesRightInto;
            RotatesLeftInto = serializable_MaterialType.RotatesLeftInto;
            ProgrammableDelegate = serializable_MaterialType.ProgrammableDelegate;
            WireIndex = serializable_MaterialType.WireIndex;

            HealthChange = serializable_MaterialType.HealthChange;
            AcidDamage = serializable_MaterialType.AcidDamage;
            Weight = serializable_MaterialType.Weight;
            Density = serializable_MaterialType.Density;
            Hardness = serializable_MaterialType.Hardness;
            // A Composition is built only when the source has one; otherwise the null set above
            // remains.
            if (serializable_MaterialType.Composition != null) Composition = new Composition(serializable_MaterialType.Composition);
            Bounciness = serializable_MaterialType.Bounciness;
            ActorFriction = serializable_MaterialType.ActorFriction;
            OverrideActorCollision = serializable_MaterialType.OverrideActorCollision;

            IsInteractable = serializable_MaterialType.IsInteractable;
            IsBurning = serializable_MaterialType.IsBurning;

            IgnoreFogOfWar = serializable_MaterialType.IgnoreFogOfWar;
            CanBeCutByPlasma = serializable_MaterialType.CanBeCutByPlasma;
            Direction = serializable_MaterialType.Direction;
            Friction = serializable_MaterialType.Friction;
            Viscosity = serializable_MaterialType.Viscosity;
            DefaultTemperature = serializable_MaterialType.DefaultTemperature;
            ThermalConductivity = serializable_MaterialType.ThermalConductivity;
            ConductanceDivisor = serializable_MaterialType.ConductanceDivisor;
            ColorDelegate = serializable_MaterialType.ColorDelegate;
            IsCarryingSignal = serializable_MaterialType.IsCarryingSignal;

            IsForeground = serializable_MaterialType.IsForeground;
            IsUnstable = serializable_MaterialType.IsUnstable;
            RequiredSupportDirection = serializable_MaterialType.RequiredSupportDirection;
            DoNotBlockLaser = serializable_MaterialType.DoNotBlockLaser;
            IsBuilt = serializable_MaterialType.IsBuilt;
            IsMechanical = serializable_MaterialType.IsMechanical;
            ShowParenthesesWhenInFormula = serializable_MaterialType.ShowParenthesesWhenInFormula;
            CanPickUpStatic = serializable_MaterialType.CanPickUpStatic;
            IsOn = serializable_MaterialType.IsOn;
            WireSignalState = serializable_MaterialType.WireSignalState;

            IsFoodIngredient = serializable_MaterialType.IsFoodIngredient;
            SuppressInGuide = serializable_MaterialType.SuppressInGuide;

            MaterialAudioTypeId = serializable_MaterialType.MaterialAudioTypeId;

            GrowsInto = serializable_MaterialType.GrowsInto;
            GrowthRules = serializable_MaterialType.GrowthRules;
            GrowthMedium = serializable_MaterialType.GrowthMedium;

            // Color is always converted. LightColor is nullable and converted only when present,
            // so a missing light colour stays null.
            Color = serializable_MaterialType.Color.ToColor();
            Alpha = serializable_MaterialType.Alpha;
            LightColor = serializable_MaterialType.LightColor != null ? serializable_MaterialType.LightColor.ToColor() : null;
            LightRange = serializable_MaterialType.LightRange;

            Condensation = serializable_MaterialType.Condensation;
            Evaporation = serializable_MaterialType.Evaporation;
            Ignition = serializable_MaterialType.Ignition;
            Fire = serializable_MaterialType.Fire;

            ExplosionRadius = serializable_MaterialType.ExplosionRadius;
            // This copy means later changes to this material's drop table do not alter the
            // deserialized source, and the reverse. A null source leaves DropRates null.
            if (serializable_MaterialType.DropRates != null) DropRates = new Dictionary<string, int>(serializable_MaterialType.DropRates);
        }
    }
}
