/*
 * Drives the player avatar on top of Actor. Init looks up and wires the head, body, helmet, rad
 * suit, jetpack, burrower and tool child nodes; each Process call then syncs status effects from
 * the simulation's equipment snapshot, moves the avatar or its burrower, applies radiation and air
 * loss, refreshes animations, and pushes heat or cold into the simulation field. Gear visibility
 * is derived state: character type, helmet and rad suit flags decide which head and body show, so
 * setters call the matching refresh after changing a flag. Gravity override and encumbrance are
 * recomputed whenever the jetpack, the burrower or the carried weight changes. Damage from every
 * source in this class goes through OnDamaged, which applies character immunities and a floor of
 * 10% of MaxHP before the base Actor sees it.
 */
using Godot;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Atomcraft;

namespace Atomcraft
{
    public partial class Avatar : Actor
    {
        /// <summary>
        /// Key used in Process to fetch this player's item snapshot from Simulation.CurrentState;
        /// the worn rings and boots in that snapshot drive several status effects.
        /// </summary>
        public int PlayerId;
        public float InvulnerabilityFramesRemaining;
        /// <summary>
        /// Appearance and character choice. UpdateSettings replaces it, and SetCurrentCharacter
        /// writes its CharacterTypeIndex, which CurrentHead, CurrentBody and
        /// ActorInfluenceOnSimulation read back.
        /// </summary>
        public AvatarSettings Settings;

        // visual gear
        protected AnimatedSprite2D Helmet;
        protected AnimatedSprite2D Visor;
        /// <summary>
        /// Keyed by display names such as "Blender Gun", registered in Init. UpdateVisibleTool
        /// looks tools up by these exact strings, and Dictionary.Add throws if a key is registered
        /// twice.
        /// </summary>
        public Dictionary<string, IAvatarTool> AvatarTools = new Dictionary<string, IAvatarTool>();
        /// <summary>
        /// Starts true, but Init calls SetHelmetOn(false). Helmet state gates breathing in
        /// HasAirSource, head visibility and the heat damage threshold.
        /// </summary>
        public bool IsHelmetOn {get; private set;} = true;

        /// <summary>
        /// There are only two character bodies. Snowman uses Body_Snowman and every other character
        /// type shares Body_Human; see CurrentBody and SetCurrentCharacter.
        /// </summary>
        private IAvatarBody Body_Human;
        private IAvatarBody Body_Snowman;

        // skins showing the head are as follows:
        private IAvatarHead Head_Human;
        private IAvatarHead Head_Slug;
        private IAvatarHead Head_Robot;
        private IAvatarHead Head_Fire;
        private IAvatarHead Head_Mushroom;
        private IAvatarHead Head_Snowman;
        private IAvatarHead Head_Dog;
        private IAvatarHead Head_Bee;
        private IAvatarHead Head_Reaper;
        /// <summary>
        /// Replaces the character body in CurrentBody while IsWearingRadSuit is set.
        /// </summary>
        protected AvatarBodyRadSuit RadSuit;
        /// <summary>
        /// Shown on death for character types whose settings ask for a skeleton, unless
        /// DisappearOnDeath hides it again.
        /// </summary>
        protected Sprite2D Skeleton3D;
        /// <summary>
        /// Particle burst emitted only on a Depressurized death.
        /// </summary>
        private CpuParticles2D HeadExplosion;
        /// <summary>
        /// Shows the text from SetTimedMessage until RefreshVisuals counts its duration down to
        /// zero.
        /// </summary>
        private Label LabelMessage;

        public Control PickupLogPosition {get; private set;}

        /// <summary>
        /// Stays null until UpdateVisibleTool finds a matching name. Process only ticks a tool
        /// while this is set.
        /// </summary>
        public IAvatarTool CurrentAvatarTool {get; private set;}

        /// <summary>
        /// Takes over movement in Process while BurrowerActive is true.
        /// </summary>
        private Burrower Burrower;

        // new instances of these tools
        public Node2D ArtifactDetector {get; private set;}
        /// <summary>
        /// Init fetches these handles after the tools are registered. They point at the same scene
        /// nodes, by the same paths, that the IAvatarTool entries wrap, and expose their sprites,
        /// animations and origin children.
        /// </summary>
        public Sprite2D ArtifactDetectorSprite {get; private set;}
        public Node2D Axe {get; private set;}
        public Sprite2D AxeSprite {get; private set;}
        public Node2D Drill {get; private set;}
        public AnimatedSprite2D DrillAnim {get; private set;}
        public Node2D BlenderGun {get; private set;}
        public AnimatedSprite2D BlenderGunAnim {get; private set;}
        public Node2D Firestarter {get; private set;}
        public AnimatedSprite2D FirestarterAnim {get; private set;}
        public Node2D Hammer {get; private set;}
        public Sprite2D HammerSprite {get; private set;}
        public Node2D Wrench {get; private set;}
        public Sprite2D WrenchSprite {get; private set;}
        public Node2D Crowbar {get; private set;}
        public Sprite2D CrowbarSprite {get; private set;}
        public Node2D Chisel {get; private set;}
        public Sprite2D ChiselSprite {get; private set;}
        /// <summary>
        /// Hides every registered tool, then shows and selects the one named toolName. An unknown
        /// name leaves all tools hidden and does not change CurrentAvatarTool.
        /// </summary>
        public void UpdateVisibleTool(string toolName)
        {
            foreach (var kv in AvatarTools) {
                kv.Value.SetVisible(false);
            }

            // The ContainsKey check avoids the KeyNotFoundException the indexer would throw for an
            // unregistered name.
            if (AvatarTools.ContainsKey(toolName)) {
                AvatarTools[toolName].SetVisible(true);
                CurrentAvatarTool = AvatarTools[toolName];
            }
        }

        // new tools (need more revision)
        public Node2D Laser {get; private set;}
        public Sprite2D LaserSprite {get; private set;}
        public AnimatedSprite2D LaserAnim {get; private set;}
        public Node2D LaserOrigin {get; private set;}
        public Node2D FreezeRay {get; private set;}
        public Sprite2D FreezeRaySprite {get; private set;}
        public Node2D FreezeRayOrigin {get; private set;}
        public Node2D ParticleAccelerator {get; private set;}
        public AnimatedSprite2D ParticleAcceleratorAnim {get; private set;}
        public Node2D ParticleAcceleratorOrigin {get; private set;}
        public AvatarToolWaterBalloon WaterBalloon {get; private set;}
        public Sprite2D WaterBalloonSprite {get; private set;}
        public Node2D WaterBalloonOrigin {get; private set;}
        public Node2D Electrolyzer {get; private set;}
        public Sprite2D ElectrolyzerSprite {get; private set;}
        public Node2D ElectrolyzerOrigin {get; private set;}
        public Node2D RocketLauncher {get; private set;}
        public Sprite2D RocketLauncherSprite {get; private set;}
        public Node2D RocketOrigin {get; private set;}
        public Node2D NukeLauncher {get; private set;}
        public Sprite2D NukeLauncherSprite {get; private set;}
        public Node2D NukeOrigin {get; private set;}
        public Node2D TeleDrill {get; private set;}
        public AnimatedSprite2D TeleDrillAnim {get; private set;}
        public Node2D MorphHammer {get; private set;}
        public Sprite2D MorphHammerSprite {get; private set;}
        public Node2D Teleporter {get; private set;}
        public Node2D MegaCrowbar {get; private set;}
        public Sprite2D MegaCrowbarSprite {get; private set;}

        // jetpack support
        private Vector2 jetpack_thrust;
        /// <summary>
        /// These two properties only forward to AvatarJetpack, so they need Init to have assigned
        /// it. The jetpack_thrust field above feeds GetLimbsDirection and the landing and jump
        /// animations; SetJetpackMode, SetSpaceshipMode, SetBurrowerMode and Unstuck reset it to
        /// zero.
        /// </summary>
        public bool IsJetpackOn => AvatarJetpack.IsOn;
        public JetpackMode CurrentJetpackMode => AvatarJetpack.Mode;
        public AvatarJetpack AvatarJetpack { get; private set; }
        /// <summary>
        /// Order matters: the jetpack's mode is set first because Visible, RefreshGravitySetting
        /// and the FlightMode switch all read it back. Impulse maps to FlightMode.Flying, Hover to
        /// Hovering and None to None. Thrust is zeroed so a mode change starts from rest.
        /// </summary>
        public void SetJetpackMode(JetpackMode mode)
        {
            AvatarJetpack.SetMode(mode);
            AvatarJetpack.Visible = AvatarJetpack.IsOn;
            RefreshGravitySetting();
            jetpack_thrust = Vector2.Zero;
            switch (AvatarJetpack.Mode) {
                case JetpackMode.None:
                    FlightMode = FlightMode.None;
                    break;
                case JetpackMode.Impulse:
                    FlightMode = FlightMode.Flying;
                    break;
                case JetpackMode.Hover:
                    FlightMode = FlightMode.Hovering;
                    break;
            }
            // Hover mode is also reported separately to the base Actor.
            SetIsHoveringWithJetpack(AvatarJetpack.Mode == JetpackMode.Hover);
        }
        /// <summary>
        /// Either active mode, Impulse or Hover, switches the jetpack off. Off switches it on in
        /// Impulse.
        /// </summary>
        public void ToggleJetpack()
        {
            if (AvatarJetpack.Mode == JetpackMode.None) {
                SetJetpackMode(JetpackMode.Impulse);
            } else {
                SetJetpackMode(JetpackMode.None);
            }
        }
        /// <summary>
        /// Swaps between Impulse and Hover only. While the jetpack is off this does nothing.
        /// </summary>
        public void ToggleJetpackMode()
        {
            if (AvatarJetpack.Mode == JetpackMode.Impulse) {
                SetJetpackMode(JetpackMode.Hover);
            } else if (AvatarJetpack.Mode == JetpackMode.Hover)
            {
                SetJetpackMode(JetpackMode.Impulse);
            }
        }
        /// <summary>
        /// Gravity is overridden while hovering on the jetpack or while the burrower is active.
        /// Callers must update the jetpack mode or BurrowerActive before calling this, because it
        /// only reads the current state.
        /// </summary>
        private void RefreshGravitySetting()
        {
            bool isUsingJetpackHover = (AvatarJetpack.Mode == JetpackMode.Hover);
            bool burrowerIsOn = BurrowerActive;
            bool isOverriding = (isUsingJetpackHover || burrowerIsOn);
            SetOverrideGravity(isOverriding);
        }
        /// <summary>
        /// Each JetpackSpeed upgrade level multiplies acceleration by a further 1.15. Level 2 gives
        /// 1.15 × 1.15 = 1.3225 and level 3 gives 1.15³ = 1.520875. Level 0, and any level outside
        /// 1 to 3, falls to the default of 1.0.
        /// </summary>
        protected override float JetpackAccelerationModifier {
            get {
                int burnerLvl = Utils.GetUpgradeLevelOrDefault("JetpackSpeed", 0);
                switch (burnerLvl) {
                    default: return 1.0f;
                    case 1: return 1.15f;
                    case 2: return 1.3225f;
                    case 3: return 1.520875f;
                }
            }
        }

        // helmet and other upgrades
        public void ToggleHelmet()
        {
            SetHelmetOn(!IsHelmetOn);
        }
        /// <summary>
        /// The flag is updated before anything reads it. Helmet and visor follow it, then
        /// RefreshHeadVisibility hides the character head while the helmet is on.
        /// </summary>
        public void SetHelmetOn(bool isOn)
        {
            IsHelmetOn = isOn;
            if (IsHelmetOn) {
                if (Game.VERBOSE) GD.Print("Helmet is now ON");
            } else {
                if (Game.VERBOSE) GD.Print("Helmet is now OFF");
            }
            this.Helmet.Visible = IsHelmetOn;
            this.Visor.Visible = IsHelmetOn;
            RefreshHeadVisibility();
        }
        /// <summary>
        /// The Backpack upgrade level picks the capacity: level 0 or any unlisted level gives
        /// MAX_CARRY_WEIGHT (6000), and levels 1 to 4 give 8000, 9500, 11000 and 12000.
        /// </summary>
        public int MaxCarryWeight {
            get {
                int backpackLvl = Utils.GetUpgradeLevelOrDefault("Backpack", 0);
                switch (backpackLvl) {
                    default: return MAX_CARRY_WEIGHT;
                    case 1: return 8000;
                    case 2: return 9500;
                    case 3: return 11000;
                    case 4: return 12000;
                }
            }
        }
        public const int MAX_CARRY_WEIGHT = 6000;
        /// <summary>
        /// Antislow, an active burrower or creative mode set the ratio to 0 and clear the
        /// over-encumbered flag. Otherwise the ratio is carried weight over capacity: 4750 pounds
        /// with backpack level 2 gives 4750 / 9500 = 0.5. The avatar counts as over-encumbered once
        /// the weight reaches capacity, not only when it exceeds it.
        /// </summary>
        public void RefreshEncumbrance()
        {
            bool notCharacter = (StatusEffectState.HasEffect(StatusEffectEnum.Antislow));
            if (notCharacter || BurrowerActive || Game.IsInCreativeMode) {
                EncumbranceRatio = 0f;
                IsOverEncumbered = false;
                return;
            }
            int max = MaxCarryWeight;
            int current = CurrentCarryWeight.Pounds;
            // The ratio is not capped, so carrying 9000 against 6000 gives 1.5.
            EncumbranceRatio = (float)current / max;
            bool is_over_encumbered = current >= max;
            IsOverEncumbered = is_over_encumbered;
        }
        public Weight CurrentCarryWeight { get; private set; }
        /// <summary>
        /// Every weight change made through here recomputes encumbrance at once.
        /// </summary>
        public void SetCurrentCarryWeight(Weight weight)
        {
            this.CurrentCarryWeight = weight;
            RefreshEncumbrance();
        }

        /// <summary>
        /// Holds up to MAX_SNAPSHOT_BUFFER_SIZE AvatarState entries, each with tick, frame time,
        /// position and input. Init creates it and Process appends one entry per frame for
        /// logged-in clients.
        /// </summary>
        public RingBuffer<AvatarState> RingBuffer {get; private set;}
        private const int MAX_SNAPSHOT_BUFFER_SIZE = 1000;
        /// <summary>
        /// Without an air source, breathing outside space removes 1 unit per Process call, so a
        /// full 2000 lasts 2000 calls. In space it removes 10 per call and empties in 200 calls.
        /// </summary>
        public const int MAX_AIR = 2000;
        private const int HALF_MAX_AIR = 1000;
        /// <summary>
        /// Seconds between low-air beeps in ProcessAir: 1.6 below half air (1000) and 0.4 below a
        /// quarter (500).
        /// </summary>
        private float AIR_LEVEL_BELOW_HALF_BEEPDELAY = 1.6f;
        private float AIR_LEVEL_BELOW_QUARTER_BEEPDELAY = 0.4f;
        public bool IsOutOfAir => (Air <= 0);
        /// <summary>
        /// Public field. Writes through SetAir are clamped to 0..MAX_AIR and run the out-of-air
        /// check; direct assignment does neither.
        /// </summary>
        public int Air = Avatar.MAX_AIR;
        /// <summary>
        /// Clamping keeps Air in 0..2000. For example, 1990 + 2000 from RefillAir stores 2000, and
        /// 5 - 10 stores 0, which then triggers CheckIfOutOfAir.
        /// </summary>
        public void SetAir(int air)
        {
            this.Air = Mathf.Clamp(air, 0, Avatar.MAX_AIR);
            CheckIfOutOfAir();
        }
        /// <summary>
        /// At zero air, space deals a hit equal to MaxHP with cause Depressurized. Anywhere else it
        /// deals 50 with cause RanOutOfAir, which OnDamaged raises to 10% of MaxHP if that is
        /// larger. This repeats on every call while Air stays at 0.
        /// </summary>
        private void CheckIfOutOfAir()
        {
            if (Air <= 0) {
                if (Game.VERBOSE) GD.Print("You ran out of air!");
                if (IsInSpace) {
                    OnDamaged(new DamageEvent(){ Cause=CauseOfHealthChange.Depressurized, Amount=base.MaxHP });
                } else {
                    OnDamaged(new DamageEvent(){ Cause=CauseOfHealthChange.RanOutOfAir, Amount=50 });
                }
            }
        }
        /// <summary>
        /// Positive values refill air and negative values drain it. The HUD is updated only for the
        /// local avatar outside the editor, so remote avatars change air without touching it.
        /// </summary>
        public void ApplyAirChange(int addedAir)
        {
            SetAir(Air + addedAir);

            bool shouldUpdateAirHud = (Avatars.LocalAvatar == this && !Game.IsInEditor);
            if (shouldUpdateAirHud) {
                AirHUD.UpdateAir(Air, MAX_AIR);
            }
        }
        /// <summary>
        /// Filters and then scales damage before the base Actor applies it. It returns early if the
        /// actor can't take damage, if this is the local avatar and the UI is on any page other
        /// than gameplay, or if the character type or heat immunity blocks the cause.
        /// </summary>
        public override void OnDamaged(DamageEvent damageEvent)
        {
            if (!CanTakeDamage()) return;
            if (this.IsLocalAvatar && (UI.CurrentPageId != PageId.Gameplay)) return;
            
            int dmgMultiplier = 1;
            // Both heat causes use the character's HeatDamageModifier as an integer multiplier: 20
            // heat damage with modifier 2 becomes 40. All other causes keep a multiplier of 1.
            if (damageEvent.Cause == CauseOfHealthChange.Heat)
            {
                if (!CurrentCharacterTypeSettings.TakesHeatDamage) return;
                bool has_heat_immunity = StatusEffectState.HasEffect(StatusEffectEnum.HeatImmunity);
                if (has_heat_immunity) {
                    return;
                }
                dmgMultiplier = CurrentCharacterTypeSettings.HeatDamageModifier;
            }
            if (damageEvent.Cause == CauseOfHealthChange.HeatContact)
            {
                if (!CurrentCharacterTypeSettings.TakesHeatContactDamage) return;
                
                bool has_heat_immunity = StatusEffectState.HasEffect(StatusEffectEnum.HeatImmunity);
                if (has_heat_immunity) {
                    return;
                }

                dmgMultiplier = CurrentCharacterTypeSettings.HeatDamageModifier;
            }
            // Acid gets no multiplier. It is only dropped for character types that don't take acid
            // damage.
            if (damageEvent.Cause == CauseOfHealthChange.Acid)
            {
                if (!CurrentCharacterTypeSettings.TakesAcidDamage) return;
            }

            GD.Print($"Avatar.OnDamaged(): Cause={damageEvent.Cause}, Amount={damageEvent.Amount}");

            // A floor of 10% of MaxHP applies to every hit that gets this far. With MaxHP 100, an
            // incoming 4 becomes 10, and so does 0. The adjusted amount is written back into the
            // event before base.OnDamaged sees it.
            int amount = (damageEvent.Amount * dmgMultiplier);
            int minDmg = (int)(MaxHP * 0.1f);
            if (amount < minDmg) {
                amount = minDmg;
            }
            damageEvent.Amount = amount;

            base.OnDamaged(damageEvent);
        }
        /// <summary>
        /// Chooses a death look, reports the cause to the UI, drops corpse material on the host,
        /// then lets the base Actor finish the death.
        /// </summary>
        public override void OnDeath(CauseOfHealthChange cause=CauseOfHealthChange.None, short materialTypeId=Data.NULL_MATERIAL_ID)
        {
            // Depressurized hides the helmet, visor and head and bursts the head particles. Other
            // causes show the skeleton only if the character type asks for it.
            if (cause == CauseOfHealthChange.Depressurized)
            {
                if (Game.VERBOSE) GD.Print("You were depressurized!");
                this.Helmet.Visible = false;
                this.Visor.Visible = false;
                CurrentHead.SetVisible(false);
                this.HeadExplosion.Emitting = true;
            }
            else if (CurrentCharacterTypeSettings.ShowSkeletonOnDeath)
            {
                CurrentBody.SetVisible(false);
                CurrentHead.SetVisible(false);
                this.Helmet.Visible = false;
                this.Visor.Visible = false;
                this.AvatarJetpack.Visible = false;
                this.Skeleton3D.Visible = true;
            }

            // Checked after the branch above, so DisappearOnDeath hides everything, including a
            // skeleton that was just shown, whatever the cause.
            if (CurrentCharacterTypeSettings.DisappearOnDeath)
            {
                CurrentBody.SetVisible(false);
                CurrentHead.SetVisible(false);
                this.Helmet.Visible = false;
                this.Visor.Visible = false;
                this.AvatarJetpack.Visible = false;
                this.Skeleton3D.Visible = false;
            }

            string source = Utils.GetCauseOfDeath(cause, materialTypeId);
            Game.UI.OnLocalPlayerDied(source);

            // Only the host writes into the simulation. It places 1000 units of the character
            // type's DeathDropMaterialTypeId, at temperature 26, at the avatar's tile position.
            if (Game.IsLocalHost) {
                // local player has died, drop player loot
                Vector2 lootPos = Utils.GlobalToTilepos(this.GlobalPosition);
                short CORPSE_MAT = CurrentCharacterTypeSettings.DeathDropMaterialTypeId;
                short CORPSE_TEMP = 26;
                const int CORPSE_AMOUNT = 1000;
                Simulation.PutPixels(Simulation.CurrentState.Field, CORPSE_MAT, CORPSE_TEMP, CORPSE_AMOUNT, lootPos);
            }

            base.OnDeath(cause, materialTypeId);
        }
        /// <summary>
        /// True when the last collided NPC still exists and lies within 150 units of
        /// Avatars.LocalAvatar. IsInstanceValid guards against the NPC having been freed since the
        /// collision.
        /// </summary>
        public bool IsHoveringNPC()
        {
            if (!IsInstanceValid(NPCCollidedWith)) return false;
            NPC npc = Avatars.LocalAvatar.NPCCollidedWith;
            float distance = (Avatars.LocalAvatar.GlobalPosition).DistanceTo(npc.GlobalPosition);
            bool is_close_enough = (distance <= 150f);
            return is_close_enough;
        }
        /// <summary>
        /// The same test as IsHoveringNPC, applied to the last collided artifact.
        /// </summary>
        public bool IsHoveringArtifact()
        {
            if (!IsInstanceValid(ArtifactCollidedWith)) return false;
            Artifact artifact = Avatars.LocalAvatar.ArtifactCollidedWith;
            float distance = (Avatars.LocalAvatar.GlobalPosition).DistanceTo(artifact.GlobalPosition);
            bool is_close_enough = (distance <= 150f);
            return is_close_enough;
        }

        /// <summary>
        /// Maps jetpack_thrust to eight directions with a dead zone of 50 on each axis, checking Y
        /// first. For example, (-80, -60) gives UpLeft; (30, 70) gives Down because X is inside the
        /// dead zone; (20, -10) gives None.
        /// </summary>
        private EightWayDirection GetLimbsDirection()
        {
            if (jetpack_thrust.Y < -50f)
            {
                if (jetpack_thrust.X < -50f) return EightWayDirection.UpLeft;
                else if (jetpack_thrust.X > 50f) return EightWayDirection.UpRight;
                else return EightWayDirection.Up;
            }
            else if (jetpack_thrust.Y > 50f)
            {
                if (jetpack_thrust.X < -50f) return EightWayDirection.DownLeft;
                else if (jetpack_thrust.X > 50f) return EightWayDirection.DownRight;
                else return EightWayDirection.Down;
            }
            else if (jetpack_thrust.X < -50f)
            {
                return EightWayDirection.Left;
            }
            else if (jetpack_thrust.X > 50f)
            {
                return EightWayDirection.Right;
            }
            return EightWayDirection.None;
        }
        /// <summary>
        /// NPCs are recorded for interaction and deal no contact damage here. Other actors hurt the
        /// avatar only when their settings give a positive ContactDamageToPlayer; the event uses
        /// their contact cause and names them as instigator.
        /// </summary>
        public override void OnCollideWithEntity(Entity other)
        {
            if (other is Actor other_actor)
            {
                if (other is NPC other_npc)
                {
                    NPCCollidedWith = other_npc;
                }
                else if (other_actor.Settings.ContactDamageToPlayer > 0)
                {
                    OnDamaged(new DamageEvent(){ Cause=other_actor.Settings.ContactDamageCause, Amount=other_actor.Settings.ContactDamageToPlayer, Instigator=other_actor });
                }
            }

            // Checked separately from the actor branch, so an artifact collision is recorded
            // whatever else matched.
            if (other is Artifact other_artifact)
            {
                ArtifactCollidedWith = other_artifact;
            }
        }
        /// <summary>
        /// Set by OnCollideWithEntity and read by IsHoveringArtifact and IsHoveringNPC. Those
        /// readers check IsInstanceValid because the referenced node may have been freed.
        /// </summary>
        public Artifact ArtifactCollidedWith;
        public NPC NPCCollidedWith;

        /// <summary>
        /// Measures from Avatars.LocalAvatar to the world's spaceship. Within 100 units counts as
        /// near, and an invalid local avatar gives false.
        /// </summary>
        public bool NearSpaceship {
            get {
                if (!IsInstanceValid(Avatars.LocalAvatar)) return false;
                Vector2 avatarPos = Avatars.LocalAvatar.GlobalPosition;
                Vector2 shipPos = Game.World.Spaceship.GlobalPosition;
                float distance = (avatarPos).DistanceTo(shipPos);
                float max_distance = 100f;
                bool is_near_spaceship = (distance <= max_distance);
                return is_near_spaceship;
            }
        }

        /// <summary>
        /// A negative Amount is applied as damage with its sign flipped, so -20 becomes a 20 point
        /// DamageEvent, which OnDamaged may raise to its floor. Zero or positive amounts heal.
        /// </summary>
        public void CL_Eat(HealthChange healthChange)
        {
            GD.Print($"CL_Eat: applying health change from eating: Cause={healthChange.Cause}, Amount={healthChange.Amount}, MaterialTypeId={healthChange.MaterialTypeId}");
            if (healthChange.Amount < 0) {
                OnDamaged(new DamageEvent(healthChange.Cause, -healthChange.Amount, this, healthChange.MaterialTypeId));
            } else {
                OnHealed(new HealingEvent(healthChange.Cause, healthChange.Amount, this, healthChange.MaterialTypeId));
            }

            // A drink makes the avatar drunk for the minute the drunken view (World) is timed for.
            if (healthChange.Cause == CauseOfHealthChange.Drank) {
                StatusEffectState.AddTimedEffect(StatusEffectEnum.Drunkenness, 60f);
            }

            // The eating sound plays only for the local avatar.
            if (IsLocalAvatar) {
                Audio.Play(AudioCueTypes.EAT);
            }
        }

        /// <summary>
        /// Countdown in seconds, decremented by RefreshVisuals. The label hides once it reaches
        /// zero.
        /// </summary>
        private float TimedMessageRemaining = 0f;
        private string TimedMessage = "";
        /// <summary>
        /// A new message replaces any current one and restarts the countdown from duration. A
        /// duration of 0 or less leaves the label visible, because RefreshVisuals only counts down
        /// positive values.
        /// </summary>
        public void SetTimedMessage(string message, float duration)
        {
            this.TimedMessage = message;
            this.TimedMessageRemaining = duration;
            this.LabelMessage.Text = this.TimedMessage;
            this.LabelMessage.Visible = true;
        }

        /// <summary>
        /// Steps the character type and wraps to Human once the value passes the last enum member,
        /// taken as the count of enum names minus one. The choice is saved to the local profile and
        /// applied, and air is refilled so the new type starts with full air.
        /// </summary>
        private void TEST_ChangeCharacterType(int delta)
        {
            Settings.CharacterTypeIndex += delta;
            int lastIndex = System.Enum.GetNames(typeof(CharacterTypeIndex)).Length-1;
            if ((int)Settings.CharacterTypeIndex > lastIndex) {
                Settings.CharacterTypeIndex = CharacterTypeIndex.Human;
            }
            Game.LocalProfile.AvatarSettings.CharacterTypeIndex = Settings.CharacterTypeIndex;
            
            SetCurrentCharacter(Settings.CharacterTypeIndex);

            RefillAir();
        }
        public void TEST_IncrementCharacterType()
        {
            TEST_ChangeCharacterType(1);
        }

        /// <summary>
        /// Public field. SetWearingRadSuit also updates suit and head visibility; direct writes
        /// don't.
        /// </summary>
        public bool IsWearingRadSuit;
        /// <summary>
        /// Loaded by SetCurrentCharacter. Damage filtering, breathing, death visuals and the corpse
        /// material all read it.
        /// </summary>
        public CharacterTypeSettings CurrentCharacterTypeSettings {get; protected set;}
        public bool SpaceshipActive { get; private set; } = false;
        /// <summary>
        /// Set by SetBurrowerMode. While true it overrides gravity, zeroes encumbrance and makes
        /// Process run the burrower instead of base movement.
        /// </summary>
        public bool BurrowerActive { get; private set; } = false;
        public CharacterTypeIndex GetCharacterTypeIndex()
        {
            return Settings.CharacterTypeIndex;
        }
        /// <summary>
        /// Looks up the type's settings by the enum member's name. It shows only the matching head,
        /// and shows Body_Snowman for Snowman and Body_Human for every other type. Liquid sinking
        /// and slipperiness are copied from the settings into the base Actor.
        /// </summary>
        public void SetCurrentCharacter(CharacterTypeIndex characterType)
        {
            this.Settings.CharacterTypeIndex = characterType;
            this.CurrentCharacterTypeSettings = Data.CharacterTypeSettings.Get(characterType.ToString());

            Head_Human.SetVisible((characterType == CharacterTypeIndex.Human));
            Head_Fire.SetVisible((characterType == CharacterTypeIndex.Fire));
            Head_Reaper.SetVisible((characterType == CharacterTypeIndex.Reaper));
            Head_Slug.SetVisible((characterType == CharacterTypeIndex.Slug));
            Head_Mushroom.SetVisible((characterType == CharacterTypeIndex.Mushroom));
            Head_Dog.SetVisible((characterType == CharacterTypeIndex.Dog));
            Head_Bee.SetVisible((characterType == CharacterTypeIndex.Bee));
            Head_Robot.SetVisible((characterType == CharacterTypeIndex.Robot));
            Head_Snowman.SetVisible((characterType == CharacterTypeIndex.Snowman));
            Body_Human.SetVisible((characterType != CharacterTypeIndex.Snowman));
            Body_Snowman.SetVisible((characterType == CharacterTypeIndex.Snowman));
            
            SinksToBottomOfLiquid = CurrentCharacterTypeSettings.SinksToBottomOfLiquid;
            IsSlippery = CurrentCharacterTypeSettings.IsSlippery;
        }
        /// <summary>
        /// Types without their own case fall through the default label to the Human head.
        /// </summary>
        protected IAvatarHead CurrentHead
        {
            get {
                switch (this.Settings.CharacterTypeIndex) {
                    default:
                    case CharacterTypeIndex.Human: return Head_Human;
                    case CharacterTypeIndex.Slug: return Head_Slug;
                    case CharacterTypeIndex.Robot: return Head_Robot;
                    case CharacterTypeIndex.Fire: return Head_Fire;
                    case CharacterTypeIndex.Mushroom: return Head_Mushroom;
                    case CharacterTypeIndex.Snowman: return Head_Snowman;
                    case CharacterTypeIndex.Dog: return Head_Dog;
                    case CharacterTypeIndex.Bee: return Head_Bee;
                    case CharacterTypeIndex.Reaper: return Head_Reaper;
                }
            }
        }
        /// <summary>
        /// Shows or hides the suit and recomputes head visibility. CurrentBody returns the suit
        /// while it is worn.
        /// </summary>
        public void SetWearingRadSuit(bool isWearing)
        {
            this.IsWearingRadSuit = isWearing;
            this.RadSuit.Visible = this.IsWearingRadSuit;
            RefreshHeadVisibility();
        }
        /// <summary>
        /// The character head is visible only when neither the rad suit nor the helmet is on.
        /// </summary>
        private void RefreshHeadVisibility()
        {
            bool shouldShowHead = !IsWearingRadSuit && !IsHelmetOn;
            CurrentHead.SetVisible(shouldShowHead);
        }
        /// <summary>
        /// The rad suit takes priority over the character body. Otherwise only Snowman has its own
        /// body, and every other type uses Body_Human.
        /// </summary>
        protected IAvatarBody CurrentBody
        {
            get {
                if (IsWearingRadSuit) {
                    return RadSuit;
                }
                switch (this.Settings.CharacterTypeIndex) {
                    default:
                    case CharacterTypeIndex.Human: return Body_Human;
                    case CharacterTypeIndex.Snowman: return Body_Snowman;
                }
            }
        }
        /// <summary>
        /// Applies the hat only to the head of the current character type.
        /// </summary>
        public void SetHeadgear(HatType hatType)
        {
            CurrentHead.SetHeadgear(hatType);
        }

        /// <summary>
        /// Must run before the other members are used, since it fetches every child node by path; a
        /// missing or renamed node makes GetNode fail here. Heads and bodies are initialised before
        /// SetCurrentCharacter because that call toggles all of them.
        /// </summary>
        public override void Init(ActorType type)
        {
            base.Init(type);
            RingBuffer = new RingBuffer<AvatarState>(MAX_SNAPSHOT_BUFFER_SIZE);

            this.Helmet = GetNode<AnimatedSprite2D>("Helmet");
            this.Visor = GetNode<AnimatedSprite2D>("Visor");

            Node body_node = GetNode("Bodies");
            this.Body_Human = body_node.GetNode<AvatarBodyHuman>("Body_Human").Init();
            this.Body_Snowman = body_node.GetNode<AvatarBodySnowman>("Body_Snowman").Init();

            Node2D neck_node = GetNode<Node2D>("Neck");
            this.Head_Human = neck_node.GetNode<AvatarHeadHuman>("Head_Human").Init();
            this.Head_Slug = neck_node.GetNode<AvatarHeadSlug>("Head_Slug").Init();
            this.Head_Robot = neck_node.GetNode<AvatarHeadRobot>("Head_Robot").Init();
            this.Head_Fire = neck_node.GetNode<AvatarHeadFire>("Head_Fire").Init();
            this.Head_Mushroom = neck_node.GetNode<AvatarHeadMushroom>("Head_Mushroom").Init();
            this.Head_Snowman = neck_node.GetNode<AvatarHeadSnowman>("Head_Snowman").Init();
            this.Head_Dog = neck_node.GetNode<AvatarHeadCorgi>("Head_Corgi").Init();
            this.Head_Bee = neck_node.GetNode<AvatarHeadBee>("Head_Bee").Init();
            this.Head_Reaper = neck_node.GetNode<AvatarHeadLich>("Head_Lich").Init();

            this.RadSuit = GetNode<AvatarBodyRadSuit>("RadSuit");
            this.RadSuit.Init();
            this.RadSuit.Hide();

            // Every avatar starts as Human until UpdateSettings or SetCurrentCharacter selects
            // another type.
            SetCurrentCharacter(CharacterTypeIndex.Human);

            this.HeadExplosion = GetNode<CpuParticles2D>("HeadExplosion");

            this.Skeleton3D = GetNode<Sprite2D>("Skeleton3D");

            this.LabelMessage = GetNode<Label>("LabelMessage");

            // instance the tools in
            this.PickupLogPosition = GetNode<Control>("PickupLogPosition");
            // Each tool's Init receives this avatar, and the returned IAvatarTool is registered
            // below under its display name.
            IAvatarTool drill_tool = GetNode<AvatarToolDrill>("Drill").Init(this);
            IAvatarTool blender_gun_tool = GetNode<AvatarToolBlenderGun>("BlenderGun").Init(this);
            IAvatarTool hammer_tool = GetNode<AvatarToolHammer>("Hammer").Init(this);
            IAvatarTool crowbar_tool = GetNode<AvatarToolCrowbar>("Crowbar").Init(this);
            IAvatarTool chisel_tool = GetNode<AvatarToolChisel>("Chisel").Init(this);
            IAvatarTool firestarter_tool = GetNode<AvatarToolFirestarter>("Firestarter").Init(this);
            IAvatarTool wrench_tool = GetNode<AvatarToolWrench>("Wrench").Init(this);
            IAvatarTool axe_tool = GetNode<AvatarToolAxe>("Axe").Init(this);
            IAvatarTool laser_tool = GetNode<AvatarToolLaser>("Laser").Init(this);
            IAvatarTool freeze_tool = GetNode<AvatarToolFreezeRay>("FreezeRay").Init(this);
            IAvatarTool electrolyzer_tool = GetNode<AvatarToolElectrolyzer>("Electrolyzer").Init(this);
            IAvatarTool rocket_tool = GetNode<AvatarToolRocketLauncher>("RocketLauncher").Init(this);
            IAvatarTool nuke_tool = GetNode<AvatarToolNukeLauncher>("NukeLauncher").Init(this);
            IAvatarTool artifact_detector_tool = GetNode<AvatarToolArtifactDetector>("ArtifactDetector").Init(this);
            IAvatarTool teledrill_tool = GetNode<AvatarToolTeleDrill>("TeleDrill").Init(this);
            IAvatarTool morph_hammer_tool = GetNode<AvatarToolMorphHammer>("MorphHammer").Init(this);
            IAvatarTool teleporter_tool = GetNode<AvatarToolTeleporter>("Teleporter").Init(this);
            IAvatarTool mega_cowbar_tool = GetNode<AvatarToolMegaCrowbar>("MegaCrowbar").Init(this);
            IAvatarTool particle_accelerator_tool = GetNode<AvatarToolParticleAccelerator>("ParticleAccelerator").Init(this);
            IAvatarTool water_balloon_tool = GetNode<AvatarToolWaterBalloon>("WaterBalloon").Init(this);
            
            // No tool is selected until UpdateVisibleTool is called with a registered name.
            this.CurrentAvatarTool = null;

            this.AvatarTools.Add("Drill", drill_tool);
            this.AvatarTools.Add("Blender Gun", blender_gun_tool);
            this.AvatarTools.Add("Hammer", hammer_tool);
            this.AvatarTools.Add("Crowbar", crowbar_tool);
            this.AvatarTools.Add("Chisel", chisel_tool);
            this.AvatarTools.Add("Firestarter", firestarter_tool);
            this.AvatarTools.Add("Wrench", wrench_tool);
            this.AvatarTools.Add("Axe", axe_tool);
            this.AvatarTools.Add("Laser", laser_tool);
            this.AvatarTools.Add("Freeze Ray", freeze_tool);
            this.AvatarTools.Add("Electrolyzer", electrolyzer_tool);
            this.AvatarTools.Add("Nuke Launcher", nuke_tool);
            this.AvatarTools.Add("Rocket Launcher", rocket_tool);
            this.AvatarTools.Add("Artifact Detector", artifact_detector_tool);
            this.AvatarTools.Add("Teledrill", teledrill_tool);
            this.AvatarTools.Add("Morph Hammer", morph_hammer_tool);
            this.AvatarTools.Add("Teleporter", teleporter_tool);
            this.AvatarTools.Add("Mega Crowbar", mega_cowbar_tool);
            this.AvatarTools.Add("Particle Accelerator", particle_accelerator_tool);
            this.AvatarTools.Add("Water Balloon", water_balloon_tool);

            // All tools start hidden.
            foreach (var tool in AvatarTools.Values) {
                tool.SetVisible(false);
            }

            // The same tool nodes are fetched again as plain Node2D, together with their sprite,
            // animation and origin children, to back the public properties.
            this.ArtifactDetector = GetNode<Node2D>("ArtifactDetector");
            this.ArtifactDetectorSprite = ArtifactDetector.GetNode<Sprite2D>("Sprite2D");
            this.Axe = GetNode<Node2D>("Axe");
            this.AxeSprite = Axe.GetNode<Sprite2D>("AxeSprite");
            this.Drill = GetNode<Node2D>("Drill");
            this.DrillAnim = Drill.GetNode<AnimatedSprite2D>("DrillAnim");
            this.BlenderGun = GetNode<Node2D>("BlenderGun");
            this.BlenderGunAnim = BlenderGun.GetNode<AnimatedSprite2D>("BlenderGunAnim");
            this.Firestarter = GetNode<Node2D>("Firestarter");
            this.FirestarterAnim = Firestarter.GetNode<AnimatedSprite2D>("FirestarterAnim");
            this.Hammer = GetNode<Node2D>("Hammer");
            this.HammerSprite = Hammer.GetNode<Sprite2D>("HammerSprite");
            this.Crowbar = GetNode<Node2D>("Crowbar");
            this.CrowbarSprite = Crowbar.GetNode<Sprite2D>("CrowbarSprite");
            this.Chisel = GetNode<Node2D>("Chisel");
            this.ChiselSprite = Chisel.GetNode<Sprite2D>("ChiselSprite");
            this.Laser = GetNode<Node2D>("Laser");
            this.LaserSprite = Laser.GetNode<Sprite2D>("LaserSprite");
            this.LaserAnim = Laser.GetNode<AnimatedSprite2D>("LaserAnim");
            this.LaserOrigin = Laser.GetNode<Node2D>("LaserOrigin");
            this.Wrench = GetNode<Node2D>("Wrench");
            this.WrenchSprite = Wrench.GetNode<Sprite2D>("WrenchSprite");
            this.FreezeRay = GetNode<Node2D>("FreezeRay");
            this.FreezeRaySprite = FreezeRay.GetNode<Sprite2D>("FreezeRaySprite");
            this.FreezeRayOrigin = FreezeRay.GetNode<Node2D>("FreezeRayOrigin");
            this.Electrolyzer = GetNode<Node2D>("Electrolyzer");
            this.ElectrolyzerSprite = Electrolyzer.GetNode<Sprite2D>("ElectrolyzerSprite");
            this.ElectrolyzerOrigin = Electrolyzer.GetNode<Node2D>("ElectrolyzerOrigin");
            this.RocketLauncher = GetNode<Node2D>("RocketLauncher");
            this.RocketLauncherSprite = RocketLauncher.GetNode<Sprite2D>("RocketLauncherSprite");
            this.RocketOrigin = RocketLauncher.GetNode<Node2D>("RocketOrigin");
            this.NukeLauncher = GetNode<Node2D>("NukeLauncher");
            this.NukeLauncherSprite = NukeLauncher.GetNode<Sprite2D>("NukeLauncherSprite");
            this.NukeOrigin = NukeLauncher.GetNode<Node2D>("NukeOrigin");
            // The jetpack must be assigned before SetJetpackMode below, which dereferences it.
            this.AvatarJetpack = GetNode<AvatarJetpack>("Jetpack").Init();
            this.TeleDrill = GetNode<Node2D>("TeleDrill");
            this.TeleDrillAnim = TeleDrill.GetNode<AnimatedSprite2D>("DrillAnim");
            this.MorphHammer = GetNode<Node2D>("MorphHammer");
            this.MorphHammerSprite = MorphHammer.GetNode<Sprite2D>("HammerSprite");
            this.Teleporter = GetNode<Node2D>("Teleporter");
            this.MegaCrowbar = GetNode<Node2D>("MegaCrowbar");
            this.MegaCrowbarSprite = MegaCrowbar.GetNode<Sprite2D>("CrowbarSprite");
            this.ParticleAccelerator = GetNode<Node2D>("ParticleAccelerator");
            this.ParticleAcceleratorAnim = ParticleAccelerator.GetNode<AnimatedSprite2D>("ParticleAcceleratorAnim");
            this.ParticleAcceleratorOrigin = ParticleAccelerator.GetNode<Node2D>("ParticleAcceleratorOrigin");
            this.WaterBalloon = GetNode<AvatarToolWaterBalloon>("WaterBalloon");
            this.WaterBalloonSprite = WaterBalloon.GetNode<Sprite2D>("WaterBalloonSprite");
            this.WaterBalloonOrigin = WaterBalloon.GetNode<Node2D>("WaterBalloonOrigin");

            // These calls need the nodes above. RefillAir fills air to 2000, SetHelmetOn uses the
            // helmet, visor and current head, and SetJetpackMode starts in Impulse, which also
            // sets FlightMode.Flying and recomputes gravity.
            RefillAir();
            SetHelmetOn(false);
            SetJetpackMode(JetpackMode.Impulse);

            // The burrower starts hidden; SetBurrowerMode shows it.
            this.Burrower = GetNode<Burrower>("Burrower").Init();
            this.Burrower.Visible = false;
        }

        /// <summary>
        /// Pause and unpause are forwarded only to the jetpack.
        /// </summary>
        public override void OnPaused()
        {
            this.AvatarJetpack.OnPaused();
        }
        public override void OnUnpaused()
        {
            this.AvatarJetpack.OnUnpaused();
        }

        /// <summary>
        /// Moves the avatar to the spaceship's position both on entering and on leaving, and hides
        /// it while the ship is active. Thrust is zeroed on entry.
        /// </summary>
        public void SetSpaceshipMode(bool isActive)
        {
            SpaceshipActive = isActive;

            GlobalPosition = Game.World.Spaceship.GlobalPosition;
            Visible = !SpaceshipActive;

            RefreshGravitySetting();
            RefreshEncumbrance();

            if (SpaceshipActive) {
                jetpack_thrust = Vector2.Zero;
            }
        }
        /// <summary>
        /// The burrower is placed at the avatar's position on every call. Gravity and encumbrance
        /// are recomputed because both depend on BurrowerActive.
        /// </summary>
        public void SetBurrowerMode(bool isActive)
        {
            BurrowerActive = isActive;

            this.Burrower.GlobalPosition = this.GlobalPosition;
            this.Burrower.Visible = BurrowerActive;

            RefreshGravitySetting();
            RefreshEncumbrance();

            if (BurrowerActive) {
                jetpack_thrust = Vector2.Zero;
            }
        }

        /// <summary>
        /// Without a helmet the threshold is 423. With one, the HeatResist level, read with a
        /// fallback of 1, picks 2000, 5000 or 32000 for levels 1 to 3. Level 0, negative levels and
        /// levels above 3 give 423.
        /// </summary>
        public override float AmbientHeatMinimumDamagingTemperature {
            get {
                if (!IsHelmetOn) return 423f;
            
                int heat_resist_level = Utils.GetUpgradeLevelOrDefault("HeatResist", 1);
                if (heat_resist_level < 1) return 423f;

                switch (heat_resist_level) {
                    default: return 423f;
                    case 1: return 2000f;
                    case 2: return 5000f;
                    case 3: return 32000f;
                }
            }
        }
        /// <summary>
        /// SetCurrentCharacter runs first so CurrentBody and CurrentHead resolve to the new type
        /// before they apply the settings. Only those two parts receive the settings, and the
        /// helmet is tinted with HelmetColor.
        /// </summary>
        public void UpdateSettings(AvatarSettings settings)
        {
            this.Settings = settings;
            SetCurrentCharacter(Settings.CharacterTypeIndex);
            CurrentBody.ApplySettings(settings);
            CurrentHead.ApplySettings(settings);
            this.Helmet.Modulate = Settings.HelmetColor;
        }
        /// <summary>
        /// None is ignored, so the head keeps its last facing. Helmet, visor and head all play the
        /// matching eight-way animation.
        /// </summary>
        public void SetHeadFacingDirection(EightWayDirection direction)
        {
            if (direction == EightWayDirection.None) return;
            Utils.PlayEightWayAnim(this.Helmet, direction);
            Utils.PlayEightWayAnim(this.Visor, direction);
            this.CurrentHead.SetFacingDirection(direction);
        }
        /// <summary>
        /// Plays and stops the walk animation toward the chosen side, and mirrors the jetpack by
        /// setting its X scale to -1 for left.
        /// </summary>
        public void SetBodyFacingDirection(LeftOrRight direction)
        {
            if (direction == LeftOrRight.Left) {
                this.CurrentBody.PlayAndStopWalkAnim(isRight: false, DistAlongLateralAccelerationCurve);
                this.AvatarJetpack.Scale = new Vector2(-1f, 1f);
            } else {
                this.CurrentBody.PlayAndStopWalkAnim(isRight: true, DistAlongLateralAccelerationCurve);
                this.AvatarJetpack.Scale = new Vector2(1f, 1f);
            }
        }
        /// <summary>
        /// Upright pose for drifting: the head follows the pressed input, and the limbs follow
        /// jetpack thrust through GetLimbsDirection.
        /// </summary>
        private void PlayFloatingAnimation()
        {
            Rotation = 0f;
            var lookDirection = InputFrame.Direction;
            SetHeadFacingDirection(lookDirection);
            EightWayDirection limbs_direction = GetLimbsDirection();
            CurrentBody.PlayEightWayAnim(limbs_direction);
        }
        /// <summary>
        /// Picks animations in layers, where later steps override earlier ones. With collision
        /// active, pressed input turns the suit and head, then swimming, grounded or airborne
        /// chooses the body animation, then the local avatar's head may turn toward the cursor.
        /// Without collision the floating pose is used. Jetpack hover and the timed message are
        /// handled afterwards in every case.
        /// </summary>
        private void RefreshVisuals(float delta)
        {
            // A dead avatar keeps whatever pose OnDeath left, and its timed message is no longer
            // counted down.
            if (IsDead) return;
            
            if (Game.CollisionActive) {

                Rotation = 0f;
                var pressedDirection = this.InputFrame.Direction;
                if (pressedDirection != EightWayDirection.None) {
                    this.CurrentBody.PlayEightWayAnimOnSpacesuit(pressedDirection);
                    SetHeadFacingDirection(pressedDirection);
                }
    
                if (IsSwimming) {
                    Rotation = 0;
                    var lookDirection = InputFrame.Direction;
                    SetHeadFacingDirection(lookDirection);
                    EightWayDirection limbs_direction = GetLimbsDirection();
                    CurrentBody.PlayEightWayAnim(limbs_direction);
                }
                else if (FramesSinceLastGrounded == 0)
                {
                    if (pressedDirection.HasLeftOrRightDirection()) {
                        bool fromRight = pressedDirection.HasRightDirection();
                        CurrentBody.PlayWalkAnim(fromRight, DistAlongLateralAccelerationCurve);
                    }
                    else if (JustLanded)
                    {
                        if (jetpack_thrust.HasLeftDirection()) {
                            CurrentBody.PlayAndStopWalkAnim(isRight: false, DistAlongLateralAccelerationCurve);
                        } else {
                            CurrentBody.PlayAndStopWalkAnim(isRight: true, DistAlongLateralAccelerationCurve);
                        }
                    }
                    else {
                        CurrentBody.StopWalkAnim();
                    }
                } else {
                    // airborne
                    bool faceRight = (this.FacingDirection == LeftOrRight.Right);
                    // Negative Y points up in Godot, so upward thrust plays the jump pose in the
                    // facing direction; otherwise the avatar floats.
                    if (jetpack_thrust.Y < 0f) {
                        CurrentBody.PlayJumpAnim(faceRight);
                    } else {
                        PlayFloatingAnimation();
                    }
                }
    
                // Runs after the body choice so the cursor overrides the head direction set from
                // input, except while swimming.
                if (!IsSwimming && (this == Avatars.LocalAvatar) && Cursors.ShouldLocalAvatarLookAtCursor) {
                    Vector2 toCursor = Game.World.GetGlobalMousePosition() - GlobalPosition;
                    var lookDirection = Utils.GetEightWayDirection(toCursor);
                    SetHeadFacingDirection(lookDirection);
                }
            } else {
                PlayFloatingAnimation();
            }

            // Jetpack mirroring is reapplied from FacingDirection every frame, then the jetpack is
            // refreshed with this frame's input.
            AvatarJetpack.Scale = new Vector2((this.FacingDirection == LeftOrRight.Left) ? -1f : 1f, 1f);
            this.AvatarJetpack.Refresh(this.InputFrame);

            // update limbs if using jetpack hover
            if (IsJetpackOn) {
                // In hover mode the head and limbs are set once more, overriding the choices
                // above.
                if (this.AvatarJetpack.Mode == JetpackMode.Hover) {
                    var pressedDirection = this.InputFrame.Direction;
                    SetHeadFacingDirection(pressedDirection);
                    EightWayDirection limbs_direction = GetLimbsDirection();
                    CurrentBody.PlayEightWayAnim(limbs_direction);
                }
            }
            
            // timed message handling
            if (this.TimedMessageRemaining > 0f) {
                // Counting stops once the label hides. For example, 2 seconds at a frame delta of
                // 0.5 hides the label on the fourth call.
                this.TimedMessageRemaining -= delta;
                if (this.TimedMessageRemaining <= 0f) {
                    this.TimedMessage = "";
                    this.LabelMessage.Visible = false;
                }
            }
        }

        // has to be this high because content creators need to build up quite high sometimes
        private bool IsInSpace => (GlobalPosition.Y < ProcGen_3.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION);

        /// <summary>
        /// Tile offsets sampled around TilePos for breathable material: the centre plus four
        /// diagonal points 3 tiles out.
        /// </summary>
        private List<Vector2I> BreathingPointOffsets = new List<Vector2I>(){
            new Vector2I(0, 0), // center
            new Vector2I(-3, -3), // outside-upper-left
            new Vector2I(3, -3),  // outside-upper-right
            new Vector2I(-3, 3),  // outside-lower-left
            new Vector2I(3, 3),  // outside-lower-right
        };
        /// <summary>
        /// Checked in order: a helmet always supplies air and space never does. Otherwise a single
        /// breathable tile among the five offsets is enough, and failing that, being near the
        /// spaceship counts.
        /// </summary>
        private bool HasAirSource
        {
            get {
                // has helmet?
                if (IsHelmetOn) return true;

                // in space?
                if (IsInSpace) return false;

                // odd general approach for successful breathing
                bool breathable = false;
                for (int i = 0; i < BreathingPointOffsets.Count; i += 1) {
                    Vector2I offset = BreathingPointOffsets[i];
                    Vector2I checkPos = TilePos + offset;
                    if (Materials.IsBreathable(Simulation.CurrentState.Field.Get(checkPos))) {
                        breathable = true;
                        break;
                    }
                }
                if (breathable) return true;

                return (NearSpaceship);
            }
        }
        /// <summary>
        /// Skipped in creative mode, for the local avatar in the editor, when dead, or for
        /// character types that don't need to breathe. With an air source, air refills to full at
        /// once; without one it drains by 1 per call, or by 10 in space.
        /// </summary>
        private void UpdateBreathing()
        {
            if (Game.IsInCreativeMode) return;
            if (Game.IsInEditor && IsLocalAvatar) return;
            if (IsDead) return;
            if (!CurrentCharacterTypeSettings.NeedsToBreathe) return;

            if (HasAirSource)
            {
                // we have an air source and are regenerating air
                RefillAir();
            }
            else
            {
                // we don't have an air source suitable for breathing;
                // we are losing air
                int airloss = -1;
                int airlossInSpace = -10;
                ApplyAirChange(IsInSpace ? airlossInSpace : airloss);
            }
            CheckIfOutOfAir();
        }
        /// <summary>
        /// Adds MAX_AIR and lets SetAir clamp the result, so any current level becomes full.
        /// </summary>
        private void RefillAir()
        {
            ApplyAirChange(Avatar.MAX_AIR);
        }
        
        /// <summary>
        /// Holds ring-driven and timed effects. Process syncs the ring effects from the item
        /// snapshot and advances the timers; damage, encumbrance and the heat and cold fields read
        /// it.
        /// </summary>
        public StatusEffectState StatusEffectState = new StatusEffectState();

        /// <summary>
        /// Per-frame update, where order matters. Equipment-driven effects are synced first so
        /// movement and damage use this frame's state. Movement runs next, through the burrower or
        /// the base Actor, then radiation, visuals, the selected tool, air and simulation
        /// influence. Finally the frame is recorded and the input cleared.
        /// </summary>
        public override void Process(float elapsed)
        {
            if (!IsInstanceValid(this)) return; // edge case bugfix -- for some reason the NPC was freed on the last loop iteration in the Avatars.LocalAvatar reference index

            if (IsDead) return;

            // Reset every frame and set again only while the boots are worn, so removing them
            // takes effect on the next frame.
            WalkThroughWalls = false;
            SimPlayerSnapshot itemsSnapshot;
            // When no snapshot exists for PlayerId, the ring effects keep their previous values.
            if (Simulation.CurrentState.GetPlayerSnapshot(PlayerId, out itemsSnapshot)) {
                StatusEffectState.SetEffects(StatusEffectEnum.HeatImmunity, itemsSnapshot.IsPlayerWearing(Data.HEAT_RING_EQUIPMENT_ID));
                StatusEffectState.SetEffects(StatusEffectEnum.ColdField, itemsSnapshot.IsPlayerWearing(Data.COLD_RING_EQUIPMENT_ID));
                StatusEffectState.SetEffects(StatusEffectEnum.Peace, itemsSnapshot.IsPlayerWearing(Data.PEACE_RING_EQUIPMENT_ID));
                StatusEffectState.SetEffects(StatusEffectEnum.Light, itemsSnapshot.IsPlayerWearing(Data.LIGHT_RING_EQUIPMENT_ID));
                StatusEffectState.SetEffects(StatusEffectEnum.Antislow, itemsSnapshot.IsPlayerWearing(Data.ANTISLOW_RING_EQUIPMENT_ID));
                StatusEffectState.SetEffects(StatusEffectEnum.WalkThroughWalls, itemsSnapshot.IsPlayerWearing(Data.WALK_THROUGH_WALLS_BOOTS_EQUIPMENT_ID));
                if (itemsSnapshot.IsPlayerWearing(Data.WALK_THROUGH_WALLS_BOOTS_EQUIPMENT_ID)) {
                    WalkThroughWalls = true;
                }
            }
            // For the local avatar, a change in effects refreshes the toolbox and encumbrance,
            // because Antislow removes encumbrance.
            if (IsLocalAvatar && StatusEffectState.UpdateAndCheckForChanges()) {
                ToolboxWindow.Refresh();
                RefreshEncumbrance();
            }

            // While active, the burrower replaces base Actor movement.
            if (BurrowerActive) {
                Burrower.Process(elapsed);
            } else {
                base.Process(elapsed);
            }

            StatusEffectState.Process(elapsed);

            // IsInWater remembers last frame's swimming state, so the enter and exit sounds play
            // once per transition, for the local avatar only.
            if (IsLocalAvatar && IsSwimming && !IsInWater) {
                IsInWater = true;
                Audio.Play(AudioCueTypes.WATER_IN);
            } else if (IsLocalAvatar && !IsSwimming && IsInWater) {
                IsInWater = false;
                Audio.Play(AudioCueTypes.WATER_OUT);
            }

            // handle radiation damage
            if (IsLocalAvatar) {
                // The dose at the avatar's tile is published to Gameplay before any damage is
                // considered.
                var radiationState = Simulation.GetRadiationStateAtPosition(TilePos);
                float current_REMS = radiationState.GetTotalREMS();
                Gameplay.SetCurrentREMS(current_REMS);
                
                // Protection needs both the suit and a RadiationResist level above 0.
                bool wearing_rad_suit = (IsWearingRadSuit && Utils.GetUpgradeLevelOrDefault("RadiationResist", 0) > 0);
                if (!wearing_rad_suit) {
                    // Damage scales with the radiation meter fraction, up to 10 per second, and is
                    // truncated to an integer each frame: a fraction of 0.8 over 0.25 s gives 0.8
                    // × 10 × 0.25 = 2.
                    float current_fraction = RadiationHUD.GetFractionOfMeterFromREMValue(current_REMS);
                    if (current_fraction > 0f) {
                        const float MAX_DMG_PER_SECOND = 10f;
                        float total_dps = current_fraction * MAX_DMG_PER_SECOND;
                        int amount = (int)(total_dps * elapsed);
                        OnDamaged(new DamageEvent(CauseOfHealthChange.Radiation, amount, instigator: null, materialIndex: Data.NULL_MATERIAL_ID));
                    }
                }
            }

            // render gfx
            RefreshVisuals(elapsed);

            // Only the selected tool is ticked.
            if (CurrentAvatarTool != null) {
                CurrentAvatarTool.Process(elapsed);
            }

            // handle air
            ProcessAir(elapsed);

            // mechanical processes in the sim
            ActorInfluenceOnSimulation();
            
            // Only logged-in clients record snapshots, one per frame, holding the current tick,
            // elapsed time, position and input.
            if (Game.IsLoggedInClient) {
                RingBuffer.AddSnapshot(new AvatarState(Game.Tick, elapsed, GlobalPosition, InputFrame));
            }
            // Input is cleared after it has been consumed and recorded, so each InputFrame drives
            // a single frame.
            InputFrame = default;
        }

        /// <summary>
        /// Raises the tile's heat to at least max_temperature and never lowers hotter tiles. Then,
        /// on a roll below 5 drawn from x, y and the simulation tick, it tries to ignite the tile's
        /// material. Empty tiles and ids that map to no material are skipped.
        /// </summary>
        private void FireCharacterEffectOnWorld(int x, int y, SimSnapshot state, int max_temperature)
        {
            if (Simulation.CurrentState.Field.GetHeatmap(x, y) < max_temperature) {
                Simulation.CurrentState.Field.SetHeatmap(x, y, (short)max_temperature);
            }
            int roll = RNG.RollPct(x, y, Simulation.CurrentState.Tick);
            if (roll < 5) {
                short materialTypeId = Simulation.CurrentState.Field.Get(x, y);
                if (materialTypeId == Data.NULL_MATERIAL_ID) return;
                BaseMaterial material = Utils.ToMaterial(materialTypeId);
                if (material == null) return;
                int i = Simulation.CurrentState.Field.Index(x, y);
                material.TryIgnite(i, x, y, Simulation.CurrentState.Field, Simulation.CurrentState.Tick);
            }
        }

        /// <summary>
        /// Lowers the tile's heat to min_temperature when it is hotter; colder tiles are left
        /// alone.
        /// </summary>
        private void SnowmanCharacterEffectOnWorld(int x, int y, SimSnapshot state, int min_temperature)
        {
            if (Simulation.CurrentState.Field.GetHeatmap(x, y) > min_temperature) {
                Simulation.CurrentState.Field.SetHeatmap(x, y, (short)min_temperature);
            }
        }

        /// <summary>
        /// Runs effect on every tile of a radius-8 circular mask centred on the avatar's tile. Mask
        /// row i covers y = centre.Y - 8 + i, and each span gives inclusive X offsets, so StartX -3
        /// and EndX 3 visit seven tiles.
        /// </summary>
        private void ApplyEffectOnSimulation(SimulationPixelEffect effect, int parameter)
        {
            Vector2I tilepos = Utils.GlobalToTileposI(GlobalPosition);
            int radius = 8;
            RowSpan[] spans = CircularMasks.GetMask(radius);
            for (int i = 0; i < spans.Length; i += 1) {
                int y = (tilepos.Y - radius) + i;
                RowSpan span = spans[i];
                for (int x = tilepos.X + span.StartX; x <= tilepos.X + span.EndX; x += 1) {
                    effect.Invoke(x, y, Simulation.CurrentState, parameter);
                }
            }            
        }
        /// <summary>
        /// The effects apply independently and in this order. A Fire character with HeatField first
        /// raises tiles to 1273, and the 373 pass then changes nothing. A Human with both HeatField
        /// and ColdField ends with tiles at 73, because the cold pass runs second.
        /// </summary>
        private void ActorInfluenceOnSimulation()
        {
            if (StatusEffectState.HasEffect(StatusEffectEnum.HeatField)) {
                const int max_temperature = 1273;
                ApplyEffectOnSimulation(FireCharacterEffectOnWorld, max_temperature);
            }

            if (StatusEffectState.HasEffect(StatusEffectEnum.ColdField)) {
                const int min_temperature = 73;
                ApplyEffectOnSimulation(SnowmanCharacterEffectOnWorld, min_temperature);
            }

            if (Settings.CharacterTypeIndex == CharacterTypeIndex.Fire) {
                const int max_temperature = 373;
                ApplyEffectOnSimulation(FireCharacterEffectOnWorld, max_temperature);
            }
            if (Settings.CharacterTypeIndex == CharacterTypeIndex.Snowman) {
                const int min_temperature = 223;
                ApplyEffectOnSimulation(SnowmanCharacterEffectOnWorld, min_temperature);
            }
        }

        /// <summary>
        /// Breathing is skipped while dead or during a cinematic. The beep timer counts down on
        /// every call, even at high air, so the first beep plays as soon as air drops below a
        /// threshold. Below 500 it repeats every 0.4 s, below 1000 every 1.6 s.
        /// </summary>
        private void ProcessAir(float elapsed)
        {
            if (!IsDead && !Client.MidCinematic) {
                UpdateBreathing();
            }

            // warning audio cue for low air (local player)
            {
                AirLevelWarningBeepDelay -= elapsed;
                if (Air < (Avatar.MAX_AIR/4)) {
                    if (AirLevelWarningBeepDelay <= 0f) {
                        Audio.Play(AudioCueTypes.AIR_WARNING_LOW);
                        AirLevelWarningBeepDelay = AIR_LEVEL_BELOW_QUARTER_BEEPDELAY;
                    }
                } else if (Air < (Avatar.MAX_AIR/2)) {
                    if (AirLevelWarningBeepDelay <= 0f) {
                        Audio.Play(AudioCueTypes.AIR_WARNING_MID);
                        AirLevelWarningBeepDelay = AIR_LEVEL_BELOW_HALF_BEEPDELAY;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if the avatar is already clear or was moved to a clear spot, and false if
        /// none was found. Candidates lie on square rings around the current position, where ring r
        /// holds the offsets with max(|dx|, |dy|) = r. The parameter bounds the number of rings
        /// searched.
        /// </summary>
        public bool Unstuck(int maxSearchRadiusPixels = 64)
        {
            // Offsets become positions in steps of 8 units, so ring 2 lies 16 units out along each
            // axis.
            Vector2 CandidateAt(int dx, int dy) => GlobalPosition + new Vector2(dx * 8f, dy * 8f);

            // Only material collisions count; a result without MaterialState means the spot is
            // clear.
            ActorCollisionResult result = CheckCollision(GlobalPosition);
            if (!result.MaterialState.HasValue) {
                /* Current position is already clear. */
                return true;
            }

            List<(int, int)> best_candidates = null;
            int best_dist = -1;

            for (int r = 1; r <= maxSearchRadiusPixels; r++) {
                // once a clear spot has been found, only keep searching
                // the rings that could still hold a closer one
                if (best_candidates != null &&
                    r > Mathf.CeilToInt(best_dist * Mathf.Sqrt(2f))) {
                    // A spot on ring r is at least r steps away, while the first clear ring b
                    // holds spots at most b·√2 away, so rings beyond ceil(b·√2) cannot hold a
                    // closer spot. A first hit on ring 3 still searches rings 4 and 5, then stops
                    // at 6.
                    break;
                }
                for (int dx = -r; dx <= r; dx++) {
                    for (int dy = -r; dy <= r; dy++) {
                        // Interior points were already tested on smaller rings, so only the ring's
                        // border is checked.
                        if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) != r) continue;
                        result = CheckCollision(CandidateAt(dx, dy));
                        if (!result.MaterialState.HasValue) {
                            if (best_candidates == null) best_candidates = new List<(int, int)>();
                            best_candidates.Add((dx, dy));
                            // best_dist keeps the first ring that had a clear spot; later clear
                            // spots are only collected.
                            if (best_dist < 0) best_dist = r;
                        }
                    }
                }
            }

            if (best_candidates == null) {
                /* No clear position found within search radius. */
                if (Game.VERBOSE) GD.Print($"Avatar.Unstuck: no clear position found within {maxSearchRadiusPixels} px");
                return false;
            }

            /* Pick the candidate with the shortest Euclidean distance. */
            var (ox, oy) = best_candidates[0];
            float bestDistSq = (ox * ox) + (oy * oy);
            // Strict less-than keeps the earliest found among equal distances. For example, (0,3)
            // and (3,0) tie at 9, and (0,3) wins because its dx is scanned first.
            foreach (var (cx, cy) in best_candidates) {
                float distSq = (cx * cx) + (cy * cy);
                if (distSq < bestDistSq) {
                    bestDistSq = distSq;
                    ox = cx;
                    oy = cy;
                }
            }

            // Thrust is zeroed so the avatar starts from rest at the new spot.
            GlobalPosition = CandidateAt(ox, oy);
            jetpack_thrust = Vector2.Zero;
            return true;
        }
        /// <summary>
        /// Seconds until the next low-air beep may play. It starts at 0 and keeps going negative
        /// while air is high.
        /// </summary>
        private float AirLevelWarningBeepDelay;
        /// <summary>
        /// Last frame's swimming state, used for the local avatar's water sounds.
        /// </summary>
        private bool IsInWater;
    }
}
