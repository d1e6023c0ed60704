/*
 * Data that actors pass around. ActorCollisionResult gathers what a collision probe found on each
 * side: static and bouncy contacts, bounciness, heat, acid and momentum. ActorSettings holds
 * per-type tuning, and ActorSpawnSaveData records an actor type name and tile for saved spawns.
 * Apply is the only logic here; it cancels momentum that pushes into static contacts.
 */
using Godot;
namespace Atomcraft;
public struct ActorCollisionResult
{
    public MaterialState? MaterialState;

    public bool IsStaticPixelLeft;
    public bool IsStaticPixelRight;
    public bool IsStaticPixelTop;
    public bool IsStaticPixelBottom;
    public bool IsStaticPixelInterior;

    public bool IsBouncyPixelLeft;
    public bool IsBouncyPixelRight;
    public bool IsBouncyPixelTop;
    public bool IsBouncyPixelBottom;

    public float BouncinessLeft;
    public float BouncinessRight;
    public float BouncinessTop;
    public float BouncinessBottom;

    public int MaxContactHeat;
    public int AcidDamage;
    //MaterialType_Index
    public short AcidMaterialTypeId;

    public Vector2 Momentum;

    /// <summary>
    /// Interior contact counts as static, but there is no interior flag for bounciness.
    /// </summary>
    public bool IsStaticPixel => IsStaticPixelLeft || IsStaticPixelRight || IsStaticPixelTop || IsStaticPixelBottom || IsStaticPixelInterior;
    public bool IsBouncyPixel => IsBouncyPixelLeft || IsBouncyPixelRight || IsBouncyPixelTop || IsBouncyPixelBottom;

    public Vector2 Apply(Vector2 momentum)
    {
        // A null MaterialState is read as the enum's default value before being compared with
        // Static.
        if (MaterialState.GetValueOrDefault() == global::MaterialState.Static)
        {
            // Each side is handled on its own; touching bottom and right stops only the downward
            // and rightward parts, leaving upward and leftward motion untouched.
            if (IsStaticPixelBottom)
            {
                momentum = Utils.StopDownwardMomentum(momentum);
            }
            if (IsStaticPixelTop)
            {
                momentum = Utils.StopUpwardMomentum(momentum);
            }
            if (IsStaticPixelLeft)
            {
                momentum = Utils.StopLeftMomentum(momentum);
            }
            if (IsStaticPixelRight)
            {
                momentum = Utils.StopRightMomentum(momentum);
            }
        }

        return momentum;
    }
}

public class ActorSettings
{
    public int MaxHP;
    public float InvulnerabilityDuration;
    //Air
    public bool NeedsOxygen;
    //Lateral velocity
    public float Acceleration;
    //Don't set to 0, jitters a LOT
    public float MaxLeftRightAcceleration;

    //Jumping
    public float MaxJumpAcceleration;
    public float SwimAcceleration;

    public float MaxJetpackSpeed;
    public float MaxLateralSpeed;
    public float MaxRiseSpeed;
    public float MaxFallSpeed;
    public float MaxSwimSpeed;

    //Air resistance (bigger is faster deceleration)
    //Don't set lower than 0.9
    public float AirBrakeRate;

    //Swim layer starts here
    public int SwimImmersionLevel;
    //Drown layer starts here
    public int DrownImmersionLevel;

    public int ContactDamageToPlayer;
    public CauseOfHealthChange ContactDamageCause;

    public int AmbientHeatMaxDamagePerSecond;
    public int ContactHeatMaxDamagePerSecond;

    public bool SleepsAtNight;

    /// <summary>
    /// A delay before an actor that no player sees is removed.
    /// </summary>
    public float DespawnTimeWhenUnseen;
    public bool NoGravity;

    public bool CanBePickedUp;
}

public class ActorSpawnSaveData
{
    public string ActorTypeName;
    public Vector2I TilePosition;
}
