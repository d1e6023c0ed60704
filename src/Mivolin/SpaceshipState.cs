/*
 * Lists the phases of the spaceship. Idle is 0, so a default value means idle.
 */
using Steamworks;

namespace Atomcraft;

public enum SpaceshipState
{
    Idle,
    TakingOff,
    Landing,
    LocalFlying
}
