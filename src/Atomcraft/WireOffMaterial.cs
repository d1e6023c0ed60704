/*
 * Off-state wire with no behaviour beyond what StaticMaterial provides.
 */
using Godot;

namespace Atomcraft;

public class WireOffMaterial(short materialIndex, MaterialType materialType) : StaticMaterial(materialIndex, materialType)
{
}
