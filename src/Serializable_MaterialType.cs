using Godot;

using static Godot.GD;

using System;
using System.Collections.Generic;

using Atomcraft;

// This file contains the information that each material type will contain

// Note: Serializable_ classes use string / string[] instead of short / short[] for IDs because the IDs are only known after all Materials classes have been initialized

using System.Runtime.CompilerServices;

[Serializable]
public class Serializable_MaterialType
{
        // Identification //
        public string Name;
        public string LocIdName;
        public string Description;
        public string Formula;
        public MaterialState State;
        
        // Nuclear settings //
        public int ProtonNumber;
        public int NeutronNumber;
        public string TurnsIntoFromAlphaParticleImpact;
        public string TurnsIntoFromProtonImpact;
        public string TurnsIntoFromNeutronImpact;
        public DecaySettings DecaySettings;

        // Material types //
        public string PickUpInto;
        public string MinesInto;
        public string BuildsInto;
        public string TurnsOnInto;
        public string TurnsOffInto;
        public string RotatesRightInto;
        public string RotatesLeftInto;
        public string ProgrammableDelegate;
        public string GrowsInto;
        public int? WireIndex;

        // Physical settings //
        public int HealthChange;     // Setting this to 0 makes a material indestructible
        public int AcidDamage;       // Damage dealt to entities when they are near the material
        public int Weight;
        public float Density;        // How much mass is in a given volume
        public int Hardness;         // Ranges from -32768 (Not solid) to 32767 (Extremely hard)
        public Serializable_Composition Composition;
        public string[] DissolvesInto;
        public float Bounciness;
        public float? ActorFriction;
        public bool? OverrideActorCollision;

        // Simulation settings //
        public bool IsInteractable;
        public bool IsBurning;
        public bool IgnoreFogOfWar;
        public bool CanBeCutByPlasma;
        public EightWayDirection Direction;
        public bool IsForeground;
        public bool IsCarryingSignal;
        public bool IsUnstable;
        public int? RequiredSupportDirection;
        public bool DoNotBlockLaser; // A laser will check if this material has this flag. If not, it will treat it as a blocker
        public bool IsBuilt; // A laser will check if this material has this flag. If true, the laser will be cut off
        public bool IsMechanical; // A laser will check if this material has this flag. If true, the laser will be cut off
        public bool ShowParenthesesWhenInFormula;
        public bool CanPickUpStatic;

        public bool IsOn;
        public WireSignalState WireSignalState;

        public bool IsFoodIngredient;
        public bool SuppressInGuide;

        // Audio settings //
        public int MaterialAudioTypeId;

        // Growth settings //
        public GrowthRule[] GrowthRules;

        // Custom settings // This is for materials that need unique behaviors
        public GrowthMediumType? GrowthMedium;

        // Liquid settings //
        public int Friction;
        public int Viscosity;
        public short? DefaultTemperature; // If a material has a default temperature, it can be coded to try to restore that temperature over time
        public short? ThermalConductivity; // A cooler's BFS will spread to its neighbors if their thermal conductivity is lower than the cooler's
        public short? ConductanceDivisor;

        // Rendering settings //
        public string ColorDelegate;
        public Serializable_Color? Color;
        public float Alpha;

        public Serializable_Color? LightColor;
        public int? LightRange;

        // Particle settings //
        public CondensationSaveData Condensation;
        public EvaporationSaveData Evaporation;

        // Heat settings //
        public IgnitionSaveData Ignition;
        public FireSaveData Fire;
        public int ExplosionRadius;

        // Drop rates //
        public Dictionary<string, int> DropRates;

        /// <summary>
        /// Builds the saveable copy of a material. Material references stay as names, because
        /// numeric IDs are only assigned after every material class has been initialized.
        /// </summary>
        public Serializable_MaterialType(MaterialType materialType)
        {
            Name = materialType.Name;
            LocIdName = materialType.LocIdName;
            Description = materialType.Description;
            Formula = materialType.Formula;
            State = materialType.State;
            ProtonNumber = materialType.ProtonNumber;
            NeutronNumber = materialType.NeutronNumber;
            TurnsIntoFromAlphaParticleImpact = materialType.TurnsIntoFromAlphaParticleImpact;
            TurnsIntoFromProtonImpact = materialType.TurnsIntoFromProtonImpact;
            TurnsIntoFromNeutronImpact = materialType.TurnsIntoFromNeutronImpact;
            DecaySettings = materialType.DecaySettings;
            PickUpInto = materialType.PickUpInto;
            MinesInto = materialType.MinesInto;
            BuildsInto = materialType.BuildsInto;
            TurnsOnInto = materialType.TurnsOnInto;
            TurnsOffInto = materialType.TurnsOffInto;
            RotatesRightInto = materialType.RotatesRightInto;
            RotatesLeftInto = materialType.RotatesLeftInto;
            ProgrammableDelegate = materialType.ProgrammableDelegate;
            WireIndex = materialType.WireIndex;
            HealthChange = materialType.HealthChange;
            AcidDamage = materialType.AcidDamage;
            Weight = materialType.Weight;
            Density = materialType.Density;
            Hardness = materialType.Hardness;
            // Composition stays null when the source has none, so a load can tell "no composition"
            // from an empty one.
            if (materialType.Composition != null)
            {
                Composition = new Serializable_Composition(materialType.Composition);
            }
            // Dissolve targets are stored by name. An ID that Materials cannot resolve is logged
            // and dropped, so the saved array can be shorter than the source.
            List<string> dissolvesInto = new List<string>();
            // When the source list is null, DissolvesInto stays null instead of becoming an empty
            // array.
            if (materialType.DissolvesInto != null)
            {
                foreach (var id in materialType.DissolvesInto)
                {
                    if (Materials.TryGetMaterialType(id) == null)
                    {
                        PrintErr($"Material type with ID {id} not found in Materials singleton.");
                        continue;
                    }
                    // The lookup runs a second time here. Its result was already checked for null
                    // on the line above.
                    dissolvesInto.Add(Materials.TryGetMaterialType(id).Value.Name);
                }

                DissolvesInto = dissolvesInto.ToArray();
            }
            Bounciness = materialType.Bounciness;
            ActorFriction = materialType.ActorFriction;
            OverrideActorCollision = materialType.OverrideActorCollision;
            IsInteractable = materialType.IsInteractable;
            IsBurning = materialType.IsBurning;
            IgnoreFogOfWar = materialType.IgnoreFogOfWar;
            CanBeCutByPlasma = materialType.CanBeCutByPlasma;
            Direction = materialType.Direction;
            IsCarryingSignal = materialType.IsCarryingSignal;
            IsForeground = materialType.IsForeground;
            IsUnstable = materialType.IsUnstable;
            RequiredSupportDirection = materialType.RequiredSupportDirection;
            DoNotBlockLaser = materialType.DoNotBlockLaser;
            IsBuilt = materialType.IsBuilt;
            IsMechanical = materialType.IsMechanical;
            ShowParenthesesWhenInFormula = materialType.ShowParenthesesWhenInFormula;
            CanPickUpStatic = materialType.CanPickUpStatic;
            IsOn = materialType.IsOn;
            WireSignalState = materialType.WireSignalState;
            IsFoodIngredient = materialType.IsFoodIngredient;
            SuppressInGuide = materialType.SuppressInGuide;
            MaterialAudioTypeId = materialType.MaterialAudioTypeId;
            GrowsInto = materialType.GrowsInto;
            // GrowthRules and the particle and heat settings below are assigned by reference. Only
            // Composition, DissolvesInto, the colors and DropRates get new objects.
            GrowthRules = materialType.GrowthRules;
            GrowthMedium = materialType.GrowthMedium;
            Friction = materialType.Friction;
            Viscosity = materialType.Viscosity;
            DefaultTemperature = materialType.DefaultTemperature;
            ThermalConductivity = materialType.ThermalConductivity;
            ConductanceDivisor = materialType.ConductanceDivisor;
            ColorDelegate = materialType.ColorDelegate;
            // Color is always wrapped, so it is never null on a saved material. LightColor below
            // stays null when the source has no light.
            Color = new Serializable_Color(materialType.Color);
            Alpha = materialType.Alpha;
            LightColor = materialType.LightColor != null ? new Serializable_Color((Color)materialType.LightColor) : null;
            LightRange = materialType.LightRange;
            Condensation = materialType.Condensation;
            Evaporation = materialType.Evaporation;
            Ignition = materialType.Ignition;
            Fire = materialType.Fire;
            ExplosionRadius = materialType.ExplosionRadius;
            if (materialType.DropRates != null)
            {
                // The dictionary is copied, so later edits to the live material's drop rates do
                // not change this saved snapshot.
                DropRates = new Dictionary<string, int>(materialType.DropRates);
            }
        }
}
