/*
 * Moves a game actor through a grid of simulated material cells, 8 world units per cell, and
 * tracks its health, damage and interaction hooks. Each frame `Process` checks despawning,
 * grounding, liquid immersion, input-driven acceleration (editor flight, swimming, jumping,
 * jetpack) and momentum clamping. It then moves the actor, either through `DoCollision`, which
 * probes the cell field with `CheckCollision` and related feet checks, or freely when collision is
 * off. Afterwards it applies bounds, friction, fall tracking, heat, acid and regeneration effects.
 * `Init` must run first, because `Settings`, `HP` and the half-size fields used by every probe are
 * only set there. `Momentum` is the single velocity shared by all these steps.
 */
using System;
using System.Drawing;
using System.Linq;
using Godot;
using Array = Godot.Collections.Array;
using Dictionary = Godot.Collections.Dictionary;

namespace Atomcraft;

public partial class Actor : Entity
{
    /// <summary>
    /// Downward acceleration in world units per second squared; Godot's Y axis points down, so a
    /// positive Y pulls the actor down.
    /// </summary>
    private static readonly Vector2 Gravity = new(0, 1500f);
    /// <summary>
    /// Upward push applied while swimming; it is added per second and capped by the maximum swim
    /// speed.
    /// </summary>
    private static readonly Vector2 Buoyancy = new(0, -100f);
    /// <summary>
    /// One cell expressed in world units, used to step the actor up or down by exactly one cell
    /// row.
    /// </summary>
    private static readonly Vector2 ONE_PIXEL_HEIGHT = new(0, 8f);

    public ActorType Type { get; protected set; }

    public ActorSettings Settings { get; private set; }

    /// <summary>
    /// Multiplier on the speed limits and on jetpack thrust; subclasses override it, and 1.0 leaves
    /// the settings unchanged.
    /// </summary>
    protected virtual float JetpackAccelerationModifier { get; } = 1.0f;

    /// <summary>
    /// Velocity in world units per second; position advances by Momentum * elapsed each frame.
    /// </summary>
    protected Vector2 Momentum = Vector2.Zero;

    /// <summary>
    /// Collision box size in cells; when left at 0, `Init` replaces it with a default.
    /// </summary>
    [Export] public int PixelWidth;

    [Export] public int PixelHeight;

    /// <summary>
    /// Half the box in cells, kept as a float so odd sizes give .5 values (7 gives 3.5); the probes
    /// multiply it by 8 to get world offsets from the centre.
    /// </summary>
    private float HalfWidth;

    private float HalfHeight;

    public bool OverrideGravity { get; set; }

    public void SetOverrideGravity(bool overrideGravity)
    {
        OverrideGravity = overrideGravity;
    }

    /// <summary>
    /// Gravity is skipped when overridden, when the actor is swimming and buoyant, or when the type
    /// disables it; a sinking actor still falls while swimming.
    /// </summary>
    private bool ShouldApplyGravity =>
        !OverrideGravity && !(IsSwimming && !SinksToBottomOfLiquid) && !Type.Settings.NoGravity;

    public LeftOrRight FacingDirection { get; protected set; } = LeftOrRight.Right;

    /// <summary>
    /// Seconds spent pressing one horizontal direction, capped at 1.8 s; it resets on a turn or on
    /// release and drives the lateral acceleration curve.
    /// </summary>
    protected float DurationAcceleratingInDirection = 0f;

    protected float DistAlongLateralAccelerationCurve = 0f;

    protected float DurationHoldingJump = 0f;

    protected float DistAlongJumpAccelerationCurve = 0f;

    /// <summary>
    /// Maximum seconds a held jump keeps adding upward impulse.
    /// </summary>
    private const float LENGTH_OF_JUMP_ACCELERATION_CURVE = 0.375f;

    private bool IsJumping = false;

    /// <summary>
    /// World units fallen since the actor last rose or landed; it grows only while Momentum.Y is
    /// positive.
    /// </summary>
    private float FallDistance = 0f;

    /// <summary>
    /// True only on the first frame the actor is grounded after being airborne; it is cleared at
    /// the start of every Process call.
    /// </summary>
    protected bool JustLanded = false;

    /// <summary>
    /// Zero while grounded; each airborne frame adds one. Friction and the airborne drift in
    /// ProcessFlying both read it.
    /// </summary>
    public int FramesSinceLastGrounded { get; private set; } = 0;

    /// <summary>
    /// When set, StandingOnCollision reports zero friction, so grounded friction stops slowing the
    /// actor.
    /// </summary>
    public bool IsSlippery = false;

    private bool IsHoveringWithJetpack = false;

    public void SetIsHoveringWithJetpack(bool isHovering)
    {
        IsHoveringWithJetpack = isHovering;
    }

    public bool IsSwimming { get; private set; } = false;

    /// <summary>
    /// Number of fully liquid rows counted from the bottom by GetImmersionLevelInLiquid, from 0 to
    /// 8.
    /// </summary>
    private int ImmersionLevel = 0;

    /// <summary>
    /// Compares the immersion depth with the type's drown threshold.
    /// </summary>
    protected bool IsFullyImmersed => ImmersionLevel >= Settings.DrownImmersionLevel;

    /// <summary>
    /// A sinking actor ignores buoyancy, swim controls and the swimming exemption from gravity.
    /// </summary>
    public bool SinksToBottomOfLiquid = false;

    public FlightMode FlightMode { get; protected set; } = FlightMode.None;

    public bool WalkThroughWalls { get; protected set; } = false;

    /// <summary>
    /// Seconds left before damage is accepted again; OnDamaged sets it and Process counts it down,
    /// past zero.
    /// </summary>
    protected float InvulnerabilityTimeRemaining = 0f;
    private const float DAMAGE_FLASH_DURATION = 1f;
    protected float DamageFlashTimeRemaining = 0f;
    private const float HEALING_FLASH_DURATION = 1f;
    protected float HealingFlashTimeRemaining = 0f;

    /// <summary>
    /// Tick of the last input frame given to the actor, or -1 before any was set.
    /// </summary>
    public int MostRecentInputTick { get; private set; } = -1;
    public InputFrame InputFrame;

    /// <summary>
    /// Stores the input Process reads on its next call, and records that input's tick.
    /// </summary>
    public void SetInputFrame(InputFrame inputFrame)
    {
        InputFrame = inputFrame;
        MostRecentInputTick = InputFrame.Tick;
    }

    /// <summary>
    /// Encumbrance ratio at or above which the actor counts as overencumbered and the 0.1 speed
    /// factor applies.
    /// </summary>
    public const float START_OF_OVERENCUMBRANCE = 1.0f;

    /// <summary>
    /// Encumbrance ratio at which speed begins to drop below full.
    /// </summary>
    public const float START_OF_SLOWING_FROM_ENCUMBRANCE = 0.66f;

    private const float SLOWING_FROM_ENCUMBRANCE_MODIFIER = 0.25f;

    private const float OVERENCUMBRANCE_MODIFIER = 0.1f;

    /// <summary>
    /// True from a ratio of 0.66 upward, which is also where EncumbranceModifier falls below 1.
    /// </summary>
    public bool IsSlowed => EncumbranceRatio >= START_OF_SLOWING_FROM_ENCUMBRANCE;

    public bool IsOverEncumbered { get; protected set; } = false;

    public float EncumbranceRatio { get; protected set; } = 0f;

    /// <summary>
    /// Speed factor for acceleration and thrust: 1 below 0.66, a linear fall from 1 to 0.25 between
    /// 0.66 and 1, and 0.1 at 1 or above. For example, a ratio of 0.83 gives t = 0.17 / 0.34 = 0.5
    /// and a factor of 0.625.
    /// </summary>
    private float EncumbranceModifier
    {
        get
        {
            if (EncumbranceRatio >= 1.0f)
            {
                return OVERENCUMBRANCE_MODIFIER;
            }
            else if (EncumbranceRatio >= START_OF_SLOWING_FROM_ENCUMBRANCE)
            {
                // Maps the ratio range 0.66 to 1 onto t in 0 to 1.
                var t = (EncumbranceRatio - START_OF_SLOWING_FROM_ENCUMBRANCE) / (1 - START_OF_SLOWING_FROM_ENCUMBRANCE);
                return Mathf.Lerp(1.0f, SLOWING_FROM_ENCUMBRANCE_MODIFIER, t);
            }
            else
            {
                return 1.0f;
            }
        }
    }

    /// <summary>
    /// Collision result of the current frame; Process resets it before moving, so the heat check
    /// later in the frame reads a default result when collision is off.
    /// </summary>
    protected ActorCollisionResult CollisionFrame;

    public Vector2I TilePos => Utils.GlobalToTileposI(GlobalPosition);

    protected Vector2I PrevTilePos = new(-1, -1);

    protected int DistBeforePrevTilePosUpdate = 8;

    public bool HasMovedThisFrame { get; private set; } = false;

    public bool PreserveExistence { get; private set; } = false;

    public void SetPreserveExistence(bool preserve)
    {
        PreserveExistence = preserve;
    }

    /// <summary>
    /// Seconds the actor may stay unseen before it is freed; only used when the type sets a
    /// positive despawn time.
    /// </summary>
    private float DespawnTimer = 0f;
    private int COYOTE_TIME = 6;

    /// <summary>
    /// Position at the previous Process call, used to set HasMoved.
    /// </summary>
    private Vector2 PreviousGlobalPosition;

    public void PlayPositionalSound(int audioCueTypeId)
    {
        Audio.Play(audioCueTypeId, GlobalPosition, true);
    }

    // INTERACTION
    public ActorIsInteractableDelegate IsInteractableDelegate;

    public ActorInteractDelegate OnInteracted;

    /// <summary>
    /// Without an interactability delegate, the actor is never interactable.
    /// </summary>
    public bool IsInteractable(Player player)
    {
        return IsInteractableDelegate?.Invoke(player) ?? false;
    }

    /// <summary>
    /// OnInteracted runs only when the interactability check passes for that player.
    /// </summary>
    public void TryInteract(Player player)
    {
        if (IsInteractable(player))
        {
            OnInteracted?.Invoke(player);
        }
    }

    /// <summary>
    /// Depends only on the type's settings; the player argument is not consulted.
    /// </summary>
    public bool CanBePickedUp(Player player)
    {
        return Settings.CanBePickedUp;
    }


    /// <summary>
    /// Sets up the actor from its type. It must run before Process, because Settings, HP and the
    /// half sizes that every collision probe uses are only set here.
    /// </summary>
    public virtual void Init(
    ActorType type
    )
    {
        Name = "Actor (" + type.Name + ")";

        Type = type;

        Settings = type.Settings;

        MaxHP = Settings.MaxHP;
        HP = MaxHP;

        // The collision box the actor scenes set (scenes are not in the repository): 7 by 9 cells,
        // the box the fixed immersion scan (28 and 36 units from the centre) is for.
        if (PixelWidth == 0)
        {
            PixelWidth = 7;
            PixelHeight = 9;
        }

        // Derived after the default size is applied, so a zero size never reaches the probes.
        HalfWidth = PixelWidth / 2f;
        HalfHeight = PixelHeight / 2f;

        // Converts cells to world units at 8 per cell; 7 by 9 cells gives 56 by 72.
        Size = new SizeF(PixelWidth * 8f, PixelHeight * 8f);

        // Starts the despawn countdown only for types with a positive unseen-despawn time.
        if (Settings.DespawnTimeWhenUnseen > 0f)
        {
            DespawnTimer = Settings.DespawnTimeWhenUnseen;
        }
    }

    /// <summary>
    /// True when this actor is the avatar controlled on this machine; this gates the HUD, sounds,
    /// cheats and editor flight.
    /// </summary>
    public bool IsLocalAvatar => Avatars.LocalAvatar == this;

    public virtual void OnPaused() { }

    public virtual void OnUnpaused() { }

    public int HP = 0;

    public int MaxHP = 0;

    public bool IsAlive => HP > 0;

    public bool IsDead => HP <= 0;

    /// <summary>
    /// Every change of health goes through here. The value is clamped to 0..MaxHP, and OnDeath runs
    /// whenever the clamped value is 0, including when the actor was already at 0.
    /// </summary>
    public void SetHP(
        int hp,
        CauseOfHealthChange cause = CauseOfHealthChange.None,
        short materialIndex = -1
    )
    {
        // An overheal such as HP 90 + 30 with MaxHP 100 stores 100, and a negative value stores 0.
        HP = Mathf.Clamp(hp, 0, MaxHP);

        if (IsLocalAvatar)
        {
            HealthHUD.UpdateHealth(HP, MaxHP);
        }

        if (HP <= 0)
        {
            if (Game.VERBOSE)
            {
                GD.Print("You died!");
            }
            OnDeath(cause, materialIndex);
        }
    }

    /// <summary>
    /// Applies a fixed 100-point shot through OnDamaged, so the usual damage gates such as
    /// invulnerability and creative mode still apply.
    /// </summary>
    public void OnHitByPlasmaBullet()
    {
        if (Game.VERBOSE)
        {
            GD.Print("Actor: OnHitByPlasmaBullet");
        }
        OnDamaged(new()
        {
            Cause = CauseOfHealthChange.Shot,
            Amount = 100,
            Instigator = null,
            MaterialIndex = Materials.PLASMA_BULLET_DOWN
        });
    }

    /// <summary>
    /// Starts the green flash and adds the healed amount through SetHP, which caps the result at
    /// MaxHP. The editor's local avatar ignores healing.
    /// </summary>
    public virtual void OnHealed(HealingEvent healingEvent)
    {
        if (Game.IsInEditor && IsLocalAvatar)
        {
            return;
        }

        HealingFlashTimeRemaining = HEALING_FLASH_DURATION;

        int hp = HP + healingEvent.Amount;

        SetHP(
            hp,
            healingEvent.Cause,
            healingEvent.MaterialIndex
        );
    }

    /// <summary>
    /// Checks the exemptions in order: creative mode, the god cheat or the editor for the local
    /// avatar, active invulnerability, and being already dead. Any one of them blocks damage.
    /// </summary>
    public virtual bool CanTakeDamage()
    {
        if (Game.IsInCreativeMode)
        {
            return false;
        }

        if (Cheats.God && IsLocalAvatar)
        {
            return false;
        }

        if (Game.IsInEditor && IsLocalAvatar)
        {
            return false;
        }

        if (InvulnerabilityTimeRemaining > 0)
        {
            return false;
        }

        if (IsDead)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Subtracts the absolute amount, so a negative damage amount still lowers health. It then
    /// starts the red flash and the invulnerability window before SetHP, which may trigger death.
    /// </summary>
    public virtual void OnDamaged(DamageEvent damageEvent)
    {
        if (!CanTakeDamage()) return;

        GD.Print("Actor: OnDamaged, damageEvent.Amount: " + damageEvent.Amount);

        // This local shadows the HP field; this.HP is the current health. HP 30 taking 50 clamps
        // to 0.
        int HP = Mathf.Clamp(this.HP - Mathf.Abs(damageEvent.Amount), 0, MaxHP);

        DamageFlashTimeRemaining = DAMAGE_FLASH_DURATION;

        // Blocks further damage for the type's duration, which also limits how often the per-frame
        // heat and acid checks can land.
        InvulnerabilityTimeRemaining = Settings.InvulnerabilityDuration;

        SetHP(
            HP,
            damageEvent.Cause,
            damageEvent.MaterialIndex
        );
    }

    /// <summary>
    /// The base version only resets the tint so a death does not leave a damage flash; subclasses
    /// override it for further behaviour.
    /// </summary>
    public virtual void OnDeath(
        CauseOfHealthChange cause,
        short materialIndex = -1
    )
    {
        Modulate = Colors.White;
    }

    /// <summary>
    /// Returns how many consecutive fully liquid 8-cell rows lie at the actor's lower body,
    /// counting upward from the lowest row, from 0 to 8.
    /// </summary>
    protected int GetImmersionLevelInLiquid(Vector2 globalPosition)
    {
        // Moves the probe origin left and down from the centre, to the left edge of the bottom
        // scan row.
        globalPosition -= new Vector2(28f, -36f);

        var tilepos = Utils.GlobalToTilepos(globalPosition);

        var left = (int)tilepos.X;
        var top = (int)tilepos.Y;

        var immersionLevel = 0;

        // dy counts down because rows above have smaller Y values; at most 8 rows are checked.
        for (int dy = 0; dy > -8; dy--)
        {
            var isWholeRow = true;

            for (int dx = 0; dx < 8; dx++)
            {
                var pixelPos = new Vector2I(left + dx, top + dy);

                var ptr = Simulation.CurrentState.Field.Get(pixelPos);

                if (!Materials.IsLiquid(ptr))
                {
                    isWholeRow = false;
                }
            }

            // Counting stops at the first row with any non-liquid cell, so liquid above a gap does
            // not add depth.
            if (!isWholeRow) break;

            immersionLevel++;
        }

        return immersionLevel;
    }

    /// <summary>
    /// Based on the left, middle, and right feet positions, check whether the character is touching the ground. If so, return a state object
    /// that describes the ground beneath them
    /// </summary>
    protected ActorGroundedState StandingOnCollision(
        Vector2 globalPosition
    )
    {
        // Grounding, friction and conveyor push are all read from the single cell row directly
        // under the box.
        var isGrounded = false;

        var groundMomentum = new Vector2(0, 0);

        var friction = 0.0f;

        int numConveyorLeft = 0;
        int numConveyorRight = 0;

        // Moves to the left edge and to the row just below the bottom of the box: x minus half the
        // width and y plus half the height, in world units.
        globalPosition -= new Vector2(HalfWidth * 8f, -HalfHeight * 8f);

        var tilepos = Utils.GlobalToTilepos(globalPosition);

        var left = (int)tilepos.X;
        var y = (int)tilepos.Y;

        // Scans PixelWidth + 1 cells, one past the right edge so that an odd width covers both
        // ends; a width of 7 checks 8 cells.
        for (int dx = 0; dx < PixelWidth + 1; dx++)
        {

            var pixelPos = new Vector2I(left + dx, y);

            var ptr = Simulation.CurrentState.Field.Get(pixelPos.X, pixelPos.Y);

            var pixel = Utils.ToMaterial(ptr);

            if (pixel == null) continue;

            // With WalkThroughWalls, built cells are not ground, although they still count toward
            // conveyors.
            var isPixelBuilt = pixel.IsBuilt && WalkThroughWalls;

            if (pixel.ActorsCollide && !isPixelBuilt)
            {
                isGrounded = true;
                friction = Mathf.Max(friction, pixel.ActorFriction);
            }


            // Moving surfaces
            if (ptr == Materials.CONVEYOR_LEFT || ptr == Materials.REVERSIBLE_CONVEYOR_LEFT)
            {
                numConveyorLeft++;
            }
            else if (ptr == Materials.CONVEYOR_RIGHT || ptr == Materials.REVERSIBLE_CONVEYOR_RIGHT)
            {
                numConveyorRight++;
            }
        }

        // Equal counts cancel, so no push is given; otherwise both directions are summed, leaving
        // the net difference.
        if (numConveyorLeft != numConveyorRight)
        {
            // With a width of 7 each conveyor cell adds about 71.4, so 5 left and 2 right cells
            // give a net push of about 214 to the left, applied per second by Process.
            var CONVEYOR_FORCE = 500f / PixelWidth; // So a full-width conveyor always imparts the same force regardless of character width

            for (int i = 0; i < numConveyorLeft; i++)
            {
                groundMomentum += Vector2.Left * CONVEYOR_FORCE;
            }

            for (int i = 0; i < numConveyorRight; i++)
            {
                groundMomentum += Vector2.Right * CONVEYOR_FORCE;
            }
        }

        // Slipperiness overrides any ground friction after the scan.
        if (IsSlippery)
        {
            friction = 0;
        }

        return new()
        {
            IsGrounded = isGrounded,
            GroundMomentum = groundMomentum,
            Friction = friction
        };
    }

    /// <summary>
    /// If the actor overlaps with a static or solid pixel, return true
    /// </summary>
    protected bool FeetOverlapSolidOrStaticPixel(Vector2 globalPosition)
    {
        // Uses the row one cell above the ground row, which is the lowest row inside the box.
        globalPosition -= new Vector2(HalfWidth * 8f, -(HalfHeight - 1) * 8f);

        var tilepos = Utils.GlobalToTilepos(globalPosition);

        var left = (int)tilepos.X;
        var y = (int)tilepos.Y;

        // Skips the first and last columns, so a wall touching only the box edge does not count as
        // the feet sinking into ground.
        for (int dx = 1; dx < PixelWidth; dx++)
        {
            var pixelPos = new Vector2I(left + dx, y);

            var material = Utils.ToMaterial(Simulation.CurrentState.Field.Get(pixelPos.X, pixelPos.Y));

            if (material == null) continue;

            if (!material.ActorsCollide) continue;

            if (material.IsBuilt && WalkThroughWalls) continue;

            // Liquids and gases that collide are ignored; only solid or static cells count.
            if (material.State == MaterialState.Solid || material.State == MaterialState.Static)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// If only the actor's feet overlap with a static or solid pixel, return true. This is used for determining
    /// when someone has just walked over a ledge, and needs to maintain footing. If their full body rectangle overlaps with a
    /// solid or static pixel, then that state is maintained and no adjustment is needed.
    /// </summary>
    protected bool OnlyFeetOverlapSolidPixel(Vector2 globalPosition)
    {
        // A ledge step-up is allowed only when the bottom row overlaps terrain and no row above it
        // does.
        var feetOverlap = false;
        var nothingAboveFeetOverlaps = true;

        // Starts at the box's bottom inner row, like FeetOverlapSolidOrStaticPixel.
        globalPosition -= new Vector2(HalfWidth * 8f, -(HalfHeight - 1) * 8f);

        var tilepos = Utils.GlobalToTilepos(globalPosition);

        var left = (int)tilepos.X;
        var top = (int)tilepos.Y;


        // Scans upward from the feet row; the row count is taken from PixelWidth, so a width of 7
        // checks 8 rows.
        for (int dy = 0; dy > -(PixelWidth + 1); dy--)
        {
            for (int dx = 0; dx < PixelWidth + 1; dx++)
            {
                var pixelPos = new Vector2I(left + dx, top + dy);

                var ptr = Simulation.CurrentState.Field.Get(pixelPos.X, pixelPos.Y);

                var doesCollide = Materials.DoActorsCollide(ptr);

                if (doesCollide == false) continue;

                if (Materials.IsBuiltMaterial(ptr) && WalkThroughWalls) continue;

                var isOverlap = Materials.IsSolid(ptr) || Materials.IsStatic(ptr);

                // Row 0 is the feet row; every other row counts as the body above the feet.
                if (dy == 0 && isOverlap)
                {
                    feetOverlap = true;
                }

                if (dy != 0 && isOverlap)
                {
                    nothingAboveFeetOverlaps = false;
                }
            }
        }

        // True only for a low obstacle at foot level with clear space above, the case DoCollision
        // lifts the actor over by one cell.
        return feetOverlap && nothingAboveFeetOverlaps;
    }

    /// <summary>
    /// Probes the box at a proposed position and summarises what it overlaps: the most restrictive
    /// state, which sides touch static cells, averaged bounciness per side, summed acid damage and
    /// the hottest liquid contact. It reads only and changes nothing.
    /// </summary>
    public ActorCollisionResult CheckCollision(Vector2 newGlobalPosition)
    {
        var momentum = Momentum; // Defaults to 0, 0 unless a bounce is encountered

        // Moves to the top-left corner: left by half the width and up by (half height - 1) cells.
        newGlobalPosition -= new Vector2(HalfWidth * 8f, (HalfHeight - 1) * 8f);

        var tilepos = Utils.GlobalToTilepos(newGlobalPosition);

        var left = (int)tilepos.X;
        var y = (int)tilepos.Y;

        // Remains null unless a colliding solid or static cell is found; once it is Static, solids
        // can no longer replace it, so static outranks solid.
        MaterialState? mostConstrainedMaterialState = null;
        var isStaticPixelLeft = false;
        var isStaticPixelRight = false;
        var isStaticPixelTop = false;
        var isStaticPixelBottom = false;
        var isStaticPixelInterior = false;

        var isBouncyPixelLeft = false;
        var isBouncyPixelRight = false;
        var isBouncyPixelTop = false;
        var isBouncyPixelBottom = false;

        var bouncinessLeft = 0f;
        var bouncinessRight = 0f;
        var bouncinessTop = 0f;
        var bouncinessBottom = 0f;

        int acidDamage = 0;
        short acidMaterialTypeId = -1;
        short maxContactHeat = -1;

        // With a 7 by 9 box this scans 8 columns and 8 rows, stopping above the feet row that the
        // grounding probes use.
        var maxX = PixelWidth + 1;
        var maxY = PixelHeight - 1;

        for (int dx = 0; dx < maxX; dx++)
        {
            for (int dy = 0; dy < maxY; dy++)
            {
                var pixelPos = new Vector2I(left + dx, y + dy);

                var ptr = Simulation.CurrentState.Field.Get(pixelPos.X, pixelPos.Y);

                var material = Utils.ToMaterial(ptr);

                if (material == null) continue;

                // Acid damage from all overlapped cells is summed, while only the last acid
                // material found is kept for the damage event.
                if (material.AcidDamage != 0)
                {
                    acidDamage += material.AcidDamage;
                    acidMaterialTypeId = ptr;
                }

                // Only liquid cells supply contact heat; the result stays -1 when none are
                // overlapped.
                if (material.State == MaterialState.Liquid)
                {
                    var heat = Simulation.CurrentState.Field.GetHeatmap(pixelPos.X, pixelPos.Y);

                    if (heat > maxContactHeat)
                    {
                        maxContactHeat = heat;
                    }
                }

                if (material.ActorsCollide)
                {
                    // Solid is recorded only while no static cell has been seen yet.
                    if (mostConstrainedMaterialState != MaterialState.Static)
                    {
                        if (material.State == MaterialState.Static)
                        {
                            mostConstrainedMaterialState = MaterialState.Static;
                        }
                        if (material.State == MaterialState.Solid)
                        {
                            mostConstrainedMaterialState = MaterialState.Solid;
                        }
                    }

                    if (material.State == MaterialState.Static)
                    {
                        var isPixelBuilt = material.IsBuilt && WalkThroughWalls;

                        if (!isPixelBuilt)
                        {
                            // Side bands overlap at the middle: with HalfWidth 3.5, columns 0 to 3
                            // are left and 4 to 7 are right, and only rows 1 to PixelHeight - 3
                            // count, so the corner rows are excluded.
                            if (dx <= HalfWidth && dy > 0 && dy < PixelHeight - 2)
                            {
                                isStaticPixelLeft = true;

                                if (material.Bounciness > 0)
                                {
                                    isBouncyPixelLeft = true;
                                    bouncinessLeft += material.Bounciness;
                                }
                            }
                            // For an even width, the centre column counts for both left and right.
                            if (dx >= HalfWidth && dy > 0 && dy < PixelHeight - 2)
                            {
                                isStaticPixelRight = true;

                                if (material.Bounciness > 0)
                                {
                                    isBouncyPixelRight = true;
                                    bouncinessRight += material.Bounciness;
                                }
                            }
                            // Rows with dy up to the half height count as top (0 to 4 for a height
                            // of 9), and only inner columns 1 to PixelWidth - 1 count.
                            if (dy <= HalfHeight && dx > 0 && dx < PixelWidth)
                            {
                                isStaticPixelTop = true;

                                if (material.Bounciness > 0)
                                {
                                    isBouncyPixelTop = true;
                                    bouncinessTop += material.Bounciness;
                                }
                            }
                            // Rows from the half height down count as bottom (5 to 7 for a height
                            // of 9).
                            if (dy >= HalfHeight && dx > 0 && dx < PixelWidth)
                            {
                                isStaticPixelBottom = true;

                                if (material.Bounciness > 0)
                                {
                                    isBouncyPixelBottom = true;
                                    bouncinessBottom += material.Bounciness;
                                }
                            }
                            // Interior means a static cell strictly inside the side bands, not
                            // only along an edge.
                            if (dx > 0 && dx < PixelWidth && dy > 0 && dy < PixelHeight - 2)
                            {
                                isStaticPixelInterior = true;
                            }
                        }
                    }
                }
            }
        }

        // Bounciness sums are averaged over the band length; for example, three left cells of
        // bounciness 1 give 3 / 8 = 0.375 when maxY is 8.
        return new ActorCollisionResult
        {
            MaterialState = mostConstrainedMaterialState,

            IsStaticPixelLeft = isStaticPixelLeft,
            IsStaticPixelRight = isStaticPixelRight,
            IsStaticPixelTop = isStaticPixelTop,
            IsStaticPixelBottom = isStaticPixelBottom,
            IsStaticPixelInterior = isStaticPixelInterior,

            IsBouncyPixelLeft = isBouncyPixelLeft,
            IsBouncyPixelRight = isBouncyPixelRight,
            IsBouncyPixelTop = isBouncyPixelTop,
            IsBouncyPixelBottom = isBouncyPixelBottom,
            BouncinessLeft = bouncinessLeft / maxY,
            BouncinessRight = bouncinessRight / maxY,
            BouncinessTop = bouncinessTop / maxX,
            BouncinessBottom = bouncinessBottom / maxX,

            AcidDamage = acidDamage,
            AcidMaterialTypeId = acidMaterialTypeId,
            MaxContactHeat = maxContactHeat,

            Momentum = momentum
        };
    }

    /// <summary>
    /// Moves the actor for one frame against the cell field: step-up, gravity, buoyancy, a
    /// collision probe at the target, bounce or ledge handling, one retry after adjusting momentum,
    /// and finally an acid check at the final position.
    /// </summary>
    private void DoCollision(float elapsed)
    {
        // If the feet are sunk into terrain and the space one cell up is free, the actor is lifted
        // a cell before moving, which keeps it from settling into the ground.
        if (FeetOverlapSolidOrStaticPixel(GlobalPosition))
        {
            var upCollisionResult = CheckCollision(GlobalPosition - ONE_PIXEL_HEIGHT);
            var isClear = !upCollisionResult.IsStaticPixel;
            if (isClear)
            {
                GlobalPosition -= ONE_PIXEL_HEIGHT;
            }
        }

        // The target position uses the momentum from before this frame's gravity and buoyancy are
        // added; later branches recompute it with the updated momentum.
        var postMomentumPosition = GlobalPosition + Momentum * elapsed;

        // Gravity is added per second of elapsed time, so at 60 frames per second about 25 units
        // per second are added each frame.
        if (ShouldApplyGravity)
        {
            Momentum += Gravity * elapsed;
        }

        if (IsSwimming && !SinksToBottomOfLiquid && !IsHoveringWithJetpack)
        {
            Momentum = Utils.AddMomentumWithClamp(Momentum, Buoyancy * elapsed, Settings.MaxSwimSpeed);
        }

        // Stored so that Process can read the contact heat of this move later in the frame.
        CollisionFrame = CheckCollision(postMomentumPosition);

        if (CollisionFrame.MaterialState == MaterialState.Static)
        {
            // A bounce changes momentum and position before the other static handling runs on the
            // same frame.
            if (CollisionFrame.IsBouncyPixel)
            {
                var didBounce = DoBounce(CollisionFrame, elapsed);
                if (IsLocalAvatar && didBounce)
                {
                    Audio.Play(AudioCueTypes.IMPACT_RUBBER, true);
                }
            }

            // A ledge at foot level: downward motion is removed, then the move is retried, and the
            // actor may step up one cell if clear.
            if (OnlyFeetOverlapSolidPixel(postMomentumPosition))
            {
                Momentum = Utils.StopDownwardMomentum(Momentum);
                postMomentumPosition = GlobalPosition + Momentum * elapsed;

                // Probed before the second feet check so the fallback branches can use it.
                var retryCollision = CheckCollision(postMomentumPosition);

                // If the feet still overlap only at the ledge, the actor moves and steps up a row
                // when the cell above is clear, and otherwise stays level.
                if (OnlyFeetOverlapSolidPixel(postMomentumPosition))
                {
                    var moveUpResult = CheckCollision(postMomentumPosition - ONE_PIXEL_HEIGHT);
                    if (!moveUpResult.IsStaticPixel)
                    {
                        GlobalPosition = postMomentumPosition - ONE_PIXEL_HEIGHT;
                    }
                    else
                    {
                        GlobalPosition = postMomentumPosition;
                    }
                }
                else if (retryCollision.MaterialState == MaterialState.Static)
                {
                    Momentum = retryCollision.Apply(Momentum);
                    GlobalPosition += Momentum * elapsed;
                }
                else if (retryCollision.MaterialState == MaterialState.Solid)
                {
                    Momentum = Utils.StopDownwardMomentum(Momentum);
                    GlobalPosition += Momentum * elapsed;
                }
                else
                {
                    GlobalPosition = postMomentumPosition;
                }
            }
            else
            {
                // A general static hit: the result adjusts momentum, and the adjusted move is
                // probed once more before it is committed.
                Momentum = CollisionFrame.Apply(Momentum);
                postMomentumPosition = GlobalPosition + Momentum * elapsed;

                var retryCollision = CheckCollision(postMomentumPosition);

                // The retry result is applied to momentum in the same way, with no further
                // probing.
                if (retryCollision.MaterialState == MaterialState.Static)
                {
                    Momentum = retryCollision.Apply(Momentum);
                    GlobalPosition += Momentum * elapsed;
                }
                else if (retryCollision.MaterialState == MaterialState.Solid)
                {
                    Momentum = Utils.StopDownwardMomentum(Momentum);
                    GlobalPosition += Momentum * elapsed;
                }
                else
                {
                    GlobalPosition = postMomentumPosition;
                }
            }
        }
        else if (CollisionFrame.MaterialState == MaterialState.Solid)
        {
            // Solid cells such as loose granular matter only stop downward motion, so the actor
            // rests on top while still moving sideways.
            Momentum = Utils.StopDownwardMomentum(Momentum);
            GlobalPosition += Momentum * elapsed;
        }
        else
        {
            // Nothing blocking: the actor takes the full proposed move.
            GlobalPosition = postMomentumPosition;
        }

        // Acid is checked at the position after movement, so the damage reflects where the actor
        // ended up.
        var bouncyPixelCheck = CheckCollision(GlobalPosition);

        if (bouncyPixelCheck.AcidDamage > 0)
        {
            OnDamaged(new()
            {
                Cause = CauseOfHealthChange.Acid,
                Amount = bouncyPixelCheck.AcidDamage,
                MaterialIndex = bouncyPixelCheck.AcidMaterialTypeId,
            });
        }
    }

    /// We've collided with a bouncy material on one side, so the mass bounces away from it.
    /// We return true if a bounce needs to be performed on the given momentum.
    private bool DoBounce(ActorCollisionResult collisionResult, float elapsed)
    {
        // Only the first matching side bounces, checked in the order left, right, top, bottom; the
        // side must be one the actor is moving toward, such as a left wall when X is negative.
        if (Momentum.X < 0)
        {
            if (collisionResult.BouncinessLeft > 0)
            {
                Momentum = Utils.BouncedFromLeft(Momentum, collisionResult.BouncinessLeft);
                GlobalPosition += Momentum * elapsed;
                return true;
            }
        }

        if (Momentum.X > 0)
        {
            if (collisionResult.BouncinessRight > 0)
            {
                Momentum = Utils.BouncedFromRight(Momentum, collisionResult.BouncinessRight);
                GlobalPosition += Momentum * elapsed;
                return true;
            }
        }

        if (Momentum.Y < 0)
        {
            if (collisionResult.BouncinessTop > 0)
            {
                Momentum = Utils.BouncedFromTop(Momentum, collisionResult.BouncinessTop);
                GlobalPosition += Momentum * elapsed;
                return true;
            }
        }

        if (Momentum.Y > 0)
        {
            if (collisionResult.BouncinessBottom > 0)
            {
                Momentum = Utils.BouncedFromBottom(Momentum, collisionResult.BouncinessBottom);
                GlobalPosition += Momentum * elapsed;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// False once the Godot instance is freed or HP has reached 0; Process stops at either.
    /// </summary>
    public bool IsAliveAndValid()
    {
        if (!IsInstanceValid(this)) return false;
        if (IsDead) return false;

        return true;
    }

    /// <summary>
    /// Advances the actor by one frame: despawn, grounding, swimming, input acceleration, clamping,
    /// movement, bounds, damping, friction, heat and acid damage, regeneration, flash tint, then
    /// the timers.
    /// </summary>
    public override void Process(float elapsed)
    {
        if (!IsAliveAndValid()) return;

        // The countdown resets while the actor's tile is seen and the actor is freed after staying
        // unseen for the full time; PreserveExistence prevents this.
        if (!PreserveExistence && Settings.DespawnTimeWhenUnseen > 0)
        {
            if (Utils.IsTilePosSeen(TilePos))
            {
                DespawnTimer = Settings.DespawnTimeWhenUnseen;
            }
            else
            {
                DespawnTimer -= elapsed;

                if (DespawnTimer <= 0)
                {
                    GD.Print($"Despawning actor {Id} due to timeout.");
                    QueueFree();
                    return;
                }
            }
        }

        // Cleared first so JustLanded is true only on the frame grounding begins.
        JustLanded = false;

        // Compares with the previous frame's position, before this frame moves the actor.
        HasMoved = GlobalPosition != PreviousGlobalPosition;
        PreviousGlobalPosition = GlobalPosition;

        var groundedState = StandingOnCollision(GlobalPosition);

        // A rising actor (negative Y) is not treated as grounded even when the ground probe hits,
        // which keeps the take-off frame from counting as a landing.
        if (groundedState.IsGrounded && Momentum.Y >= 0)
        {
            if (FramesSinceLastGrounded > 0)
            {
                JustLanded = true;
                FallDistance = 0;
            }

            FramesSinceLastGrounded = 0;
        }
        else
        {
            FramesSinceLastGrounded++;
        }

        // The conveyor push is a per-second force, so it is scaled by elapsed.
        if (groundedState.GroundMomentum != Vector2.Zero)
        {
            Momentum += groundedState.GroundMomentum * elapsed;
        }

        // Swimming is refreshed each frame from immersion depth; the flags used later this frame
        // depend on it.
        ImmersionLevel = GetImmersionLevelInLiquid(GlobalPosition);
        IsSwimming = ImmersionLevel >= Settings.SwimImmersionLevel;

        // Turning around resets the lateral acceleration time, so the new direction starts at the
        // bottom of the curve; releasing both directions resets it too.
        if (InputFrame.Right)
        {
            if (FacingDirection == LeftOrRight.Left)
            {
                DurationAcceleratingInDirection = 0;
            }

            FacingDirection = LeftOrRight.Right;
        }
        else if (InputFrame.Left)
        {
            if (FacingDirection == LeftOrRight.Right)
            {
                DurationAcceleratingInDirection = 0;
            }

            FacingDirection = LeftOrRight.Left;
        }
        else
        {
            DurationAcceleratingInDirection = 0;
        }

        // The editor flight uses this scaled acceleration; the other modes scale their own values.
        var ACCELERATION = Settings.Acceleration * EncumbranceModifier;

        // Editor flight for the local avatar adds double acceleration in any pressed direction,
        // and the momentum clamp below is skipped for it.
        if (Game.IsInEditor && IsLocalAvatar)
        {
            if (InputFrame.Up)
            {
                Momentum += Vector2.Up * 2 * ACCELERATION;
            }
            if (InputFrame.Down)
            {
                Momentum += Vector2.Down * 2 * ACCELERATION;
            }
            if (InputFrame.Left)
            {
                Momentum += Vector2.Left * 2 * ACCELERATION;
            }
            if (InputFrame.Right)
            {
                Momentum += Vector2.Right * 2 * ACCELERATION;
            }
        }
        else if (IsSwimming && !SinksToBottomOfLiquid && !IsHoveringWithJetpack)
        {
            // Swimming upward is not capped here, while the other directions go through the swim
            // speed clamp.
            if (InputFrame.Up)
            {
                Momentum += Vector2.Up * Settings.SwimAcceleration;
            }
            if (InputFrame.Down)
            {
                Momentum = Utils.AddMomentumWithClamp(Momentum, Vector2.Down * Settings.SwimAcceleration, Settings.MaxSwimSpeed);
            }
            if (InputFrame.Left)
            {
                Momentum = Utils.AddMomentumWithClamp(Momentum, Vector2.Left * Settings.SwimAcceleration, Settings.MaxSwimSpeed);
            }
            if (InputFrame.Right)
            {
                Momentum = Utils.AddMomentumWithClamp(Momentum, Vector2.Right * Settings.SwimAcceleration, Settings.MaxSwimSpeed);
            }
        }
        else
        {
            // Out of liquid, the flight mode chooses between a normal jump, jetpack thrust and
            // eight-way hover.
            switch (FlightMode)
            {
                case FlightMode.None:
                    ProcessJump(elapsed);
                    break;
                case FlightMode.Flying:
                    ProcessFlying(elapsed);
                    break;
                case FlightMode.Hovering:
                    ProcessHovering(elapsed);
                    break;
            }

            // Lateral acceleration follows a curve over the time spent pressing a direction.
            if (InputFrame.LeftOrRight)
            {
                var LEFT_RIGHT_MULTIPLIER = FacingDirection == LeftOrRight.Left ? Vector2.Left : Vector2.Right;

                DurationAcceleratingInDirection += elapsed;

                // The curve covers 1.8 s, after which the acceleration stays at the curve's end
                // value.
                if (DurationAcceleratingInDirection > 1.8f)
                {
                    DurationAcceleratingInDirection = 1.8f;
                }

                // Normalises the time to 0..1 for sampling; 0.9 s held samples the curve at 0.5.
                DistAlongLateralAccelerationCurve = DurationAcceleratingInDirection / 1.8f;

                var T = Curves.AvatarLateralAcceleration.Sample(DistAlongLateralAccelerationCurve);

                // The sampled value scales the type's peak lateral acceleration and is reduced by
                // encumbrance; it is added per frame, not per second.
                var INTEGRATED_ACCELERATION = Settings.MaxLeftRightAcceleration * T * EncumbranceModifier;

                Momentum += LEFT_RIGHT_MULTIPLIER * INTEGRATED_ACCELERATION;
            }
        }

        // The editor's local avatar is exempt from speed limits.
        if (!Game.IsInEditor || !IsLocalAvatar)
        {
            Momentum = ClampMomentum(Momentum);
        }

        // Reset before moving, so a frame without collision carries no stale contact heat or
        // flags.
        CollisionFrame = new ActorCollisionResult();

        if (Game.CollisionActive)
        {
            DoCollision(elapsed);
        }
        else
        {
            GlobalPosition += Momentum * elapsed;
        }

        // Out of bounds, the velocity component pushing outward is removed and the position is
        // clamped back inside.
        if (Boundaries.IsOutOfBounds(GlobalPosition))
        {
            if (GlobalPosition.Y < Boundaries.Min_Y) Momentum = Utils.StopUpwardMomentum(Momentum);
            if (GlobalPosition.Y > Boundaries.Max_Y) Momentum = Utils.StopDownwardMomentum(Momentum);
            if (GlobalPosition.X < Boundaries.Min_X) Momentum = Utils.StopLeftMomentum(Momentum);
            if (GlobalPosition.X > Boundaries.Max_X) Momentum = Utils.StopRightMomentum(Momentum);

            GlobalPosition = Boundaries.Clamp(GlobalPosition);
        }

        // With collision off nothing else slows the actor, so momentum shrinks by 2.5% toward zero
        // each frame.
        if (!Game.CollisionActive && Momentum.Length() > 0)
        {
            Momentum = Momentum.Lerp(Vector2.Zero, 0.025f);
        }

        // Ground friction applies only on frames when the actor was found grounded.
        if (Momentum.X != 0 && FramesSinceLastGrounded == 0)
        {
            // Scales the ground's friction to a per-frame factor; a friction of 1 gives 0.075.
            var r = groundedState.Friction * 0.075f;

            Momentum = Utils.ApplyFriction(Momentum, r);
        }

        // Only downward speed adds to the fall distance; any upward or zero vertical speed resets
        // it.
        if (Momentum.Y > 0)
        {
            FallDistance += Momentum.Y * elapsed;
        }
        else if (Momentum.Y <= 0 && FallDistance > 0)
        {
            FallDistance = 0;
        }

        // Environmental damage
        if (CollisionFrame.MaxContactHeat >= ContactHeatMinimumDamagingTemperature && CollisionFrame.MaterialState != MaterialState.Gas)
        {
            // The full per-second setting is applied per call, not multiplied by elapsed; the
            // invulnerability window limits how often it lands.
            var damage = Settings.ContactHeatMaxDamagePerSecond;

            OnDamaged(new()
            {
                Cause = CauseOfHealthChange.HeatContact,
                Amount = (int)damage,
            });
        }

        // Ambient heat at the actor's tile is checked separately from contact with hot liquid.
        ProcessEnvironmentalDamage(elapsed);

        // Regenerate health
        if (IsAlive)
        {
            // Each frame adds the upgrade level as whole HP, capped by SetHP.
            if (HP < MaxHP && Utils.HasUpgrade("HealthRegen"))
            {
                var regenAmount = Utils.GetUpgradeLevelOrDefault("HealthRegen", 0);
                SetHP(HP + (int)regenAmount);
            }

            if (DamageFlashTimeRemaining > 0)
            {
                // Eases from red to white: with 1 s remaining, sin(0) = 0 gives full red, and at
                // 0.5 s, sin(π/4) ≈ 0.71 gives mostly white. The damage flash takes priority over
                // the healing flash.
                Modulate = Colors.Red.Lerp(Colors.White, Mathf.Sin((1 - DamageFlashTimeRemaining / DAMAGE_FLASH_DURATION) * Mathf.Pi * 0.5f));
            }
            else if (HealingFlashTimeRemaining > 0)
            {
                Modulate = Colors.Green.Lerp(Colors.White, Mathf.Sin((1 - HealingFlashTimeRemaining / HEALING_FLASH_DURATION) * Mathf.Pi * 0.5f));
            }
            else
            {
                Modulate = Colors.White;
            }
        }

        // The timers fall below zero freely; the checks above only test for positive values.
        InvulnerabilityTimeRemaining -= elapsed;
        DamageFlashTimeRemaining -= elapsed;
        HealingFlashTimeRemaining -= elapsed;
    }

    /// <summary>
    /// With collision on, rising, falling and lateral speed are limited separately; with collision
    /// off, the whole vector is limited to the lateral maximum. Every limit is scaled by
    /// JetpackAccelerationModifier.
    /// </summary>
    private Vector2 ClampMomentum(Vector2 momentum)
    {
        var maxLateralSpeed = Settings.MaxLateralSpeed * JetpackAccelerationModifier;
        var maxRiseSpeed = Settings.MaxRiseSpeed * JetpackAccelerationModifier;
        var maxFallSpeed = Settings.MaxFallSpeed * JetpackAccelerationModifier;

        // Rise and fall limits differ because gravity accelerates only downward.
        if (Game.CollisionActive)
        {
            // Rise
            if (momentum.Y < 0)
            {
                var y = Mathf.Max(momentum.Y, -maxRiseSpeed);
                momentum = new(momentum.X, y);
            }

            // Lateral
            if (momentum.X < -maxLateralSpeed)
            {
                momentum = new(-maxLateralSpeed, momentum.Y);
            }
            else if (momentum.X > maxLateralSpeed)
            {
                momentum = new(maxLateralSpeed, momentum.Y);
            }

            // Fall
            if (momentum.Y > maxFallSpeed)
            {
                momentum = new(momentum.X, maxFallSpeed);
            }
        }


        else if (momentum.Length() > maxLateralSpeed)
        {
            // Keeps the direction of free movement while capping its speed.
            momentum = momentum.Normalized() * maxLateralSpeed;
        }

        return momentum;
    }

    /// <summary>
    /// Heat-map value at the actor's tile from which ambient heat damage begins.
    /// </summary>
    public virtual float AmbientHeatMinimumDamagingTemperature => 423f; // 150 C/300 F

    protected float AmbientHeatMaximumDamagingTemperature => AmbientHeatMinimumDamagingTemperature + 100;

    /// <summary>
    /// Heat of overlapped liquid from which contact damage begins.
    /// </summary>
    public virtual float ContactHeatMinimumDamagingTemperature => 400;

    protected float ContactHeatMaximumDamagingTemperature => ContactHeatMinimumDamagingTemperature + 100;

    /// <summary>
    /// Warns 25 below the ambient threshold, which is 398 with the base value.
    /// </summary>
    public bool NearDamagingTemperature => Simulation.CurrentState.Field.GetHeatmap(TilePos) >= AmbientHeatMinimumDamagingTemperature - 25;

    /// <summary>
    /// Applies the type's full ambient heat damage in each frame the tile is at or above the
    /// threshold; invulnerability limits how often it lands.
    /// </summary>
    private void ProcessEnvironmentalDamage(float elapsed)
    {
        if (Simulation.CurrentState.Field.GetHeatmap(TilePos) >= AmbientHeatMinimumDamagingTemperature)
        {
            var damage = Settings.AmbientHeatMaxDamagePerSecond;

            OnDamaged(new()
            {
                Cause = CauseOfHealthChange.Heat,
                Amount = (int)damage
            });
        }
    }

    /// <summary>
    /// A jump starts only on a fresh press while grounded, and holding jump extends the upward
    /// impulse for up to 0.375 s. Releasing jump, or reaching the cap, ends it.
    /// </summary>
    private void ProcessJump(float elapsed)
    {
        var prevDurationHoldingJump = DurationHoldingJump;

        // Grounding is probed again here rather than taken from Process, so it reflects the
        // position before this frame's movement.
        var groundedState = StandingOnCollision(GlobalPosition);

        // Starting a jump resets the hold time to zero.
        if (InputFrame.JumpJustPressed && groundedState.IsGrounded)
        {
            if (IsLocalAvatar)
            {
                Audio.Play(AudioCueTypes.JUMP_GRASS, true);
            }

            IsJumping = true;
            DurationHoldingJump = 0;
        }
        else if (InputFrame.JumpHeld && IsJumping)
        {
            // The hold time is capped at the curve length.
            DurationHoldingJump += elapsed;

            if (DurationHoldingJump > LENGTH_OF_JUMP_ACCELERATION_CURVE)
            {
                DurationHoldingJump = LENGTH_OF_JUMP_ACCELERATION_CURVE;
            }

            // The frame that reaches the cap ends the jump, so no impulse is added on that frame.
            if (DurationHoldingJump == LENGTH_OF_JUMP_ACCELERATION_CURVE)
            {
                IsJumping = false;
            }
        }
        else
        {
            IsJumping = false;
        }

        // The impulse is the curve's integrated acceleration between the previous and current hold
        // times, scaled by the type's jump acceleration and 35.
        if (IsJumping)
        {
            var INTEGRATED_ACCELERATION = Curves.GetIntegratedAcceleration(prevDurationHoldingJump, DurationHoldingJump);

            Momentum += Vector2.Up * Settings.MaxJumpAcceleration * INTEGRATED_ACCELERATION * 35f;
        }
    }

    /// <summary>
    /// Press jump to activate jet pack (limited lateral movement)
    /// </summary>
    private void ProcessFlying(float elapsed)
    {
        // In the air, horizontal speed decays by 2% per frame.
        if (FramesSinceLastGrounded > 0)
        {
            Momentum.X *= 0.98f;
        }

        if (InputFrame.JumpHeld)
        {
            // Holding jump adds upward thrust each frame, scaled by the jetpack and encumbrance
            // factors.
            var INTEGRATED_ACCELERATION = Settings.MaxJumpAcceleration * JetpackAccelerationModifier * EncumbranceModifier;

            Momentum += Vector2.Up * INTEGRATED_ACCELERATION * 0.385f;
        }
    }

    /// <summary>
    /// Hover with the jet pack, moving in eight directions
    /// </summary>
    private void ProcessHovering(float elapsed)
    {
        // Gradually slow to a stop
        Momentum *= 0.9f;

        // Jump or up both count as up; the input becomes one of eight unit directions, or none.
        var direction = Utils.ToNormalizedVector2(Utils.ToEightWayDirection(
            InputFrame.JumpHeld || InputFrame.Up,
            InputFrame.Down,
            InputFrame.Left,
            InputFrame.Right
        ));

        // Hover thrust uses the same factors as flight, but in the chosen direction, against the
        // 10% decay applied each frame.
        var INTEGRATED_ACCELERATION = Settings.MaxJumpAcceleration * JetpackAccelerationModifier * EncumbranceModifier;

        Momentum += direction * INTEGRATED_ACCELERATION * 0.385f;
    }

    public virtual string GetDisplayString() => "";

    public virtual void Destroy() { }
}
