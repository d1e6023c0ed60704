/*
 * Bundles an actor kind's name, localisation id, scene prefab, ActorSettings and a
 * PreserveExistence flag.
 */
using Godot;
namespace Atomcraft;
public class ActorType
{
    public string Name;
    public string LocId;
    public PackedScene Prefab;

    public ActorSettings Settings;
    public bool PreserveExistence;
}
