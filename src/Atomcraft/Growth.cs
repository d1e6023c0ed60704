/*
 * Lets a material spread into a neighbouring tile according to its growth rules. TryGrow runs
 * every rule through TryGrowthRule, which finds the neighbour in the rule's direction. It checks
 * that the neighbour is empty for an Air rule or has the rule's medium type. It then rolls a
 * tick-based chance and writes the grown material into the field.
 */
using System;
using Godot;

namespace Atomcraft;

public static class Growth
{
    public static bool TryGrow(this BaseMaterial baseMaterial, int posX, int posY, SimField field, int tick)
    {
        if (baseMaterial.GrowthRules == null)
            return false;

        bool hasGrown = false;
        foreach (var growthRule in baseMaterial.GrowthRules)
        {
            // |= does not short-circuit, so every rule is tried even after one has grown, and a
            // later rule may overwrite a tile that an earlier rule just set.
            hasGrown |= TryGrowthRule(baseMaterial, growthRule, posX, posY, field, tick);
        }

        return hasGrown;
    }

    public static bool TryGrowthRule(this BaseMaterial baseMaterial, GrowthRule rule, int posX, int posY, SimField field, int tick)
    {
        int offsetX;
        int offsetY;

        // Captures offsetX and offsetY, so it may only be called after GetDirectionOffset has set
        // them.
        bool tryRollToGrow()
        {
            if (!RNG.RollLowerThanChanceOutOf1024_TimeOnly(rule.GrowthRate, tick))
            {
                return false;
            }

            short growthMaterialId = Materials.GetBaseMaterialId(rule.GrowthMaterialName);
            field.Set(posX + offsetX, posY + offsetY, growthMaterialId);
            return true;
        }

        Utils.GetDirectionOffset(rule.Direction, out offsetX, out offsetY);
        short neighbourId = field.Get(posX + offsetX, posY + offsetY);

        // An empty neighbour (id -1) accepts only Air rules. Other rules fall through to the
        // material lookup.
        if (neighbourId == -1 && rule.MediumType == GrowthMediumType.Air)
        {
            return tryRollToGrow();
        }

        BaseMaterial neighbourMaterial = Utils.ToMaterial(neighbourId);

        if (neighbourMaterial == null)
            return false;

        if (neighbourMaterial.GrowthMediumType == rule.MediumType)
        {
            return tryRollToGrow();
        }

        return false;
    }
}

public struct GrowthMediums()
{
    public bool Rock = false;
    public bool Soil = false;
    public bool Water = false;
    public bool Air = false;

    public bool AllowGrowth(short materialTypeId)
    {
        var material = Utils.ToMaterial(materialTypeId);

        return false;
    }
}


[Serializable]
public class GrowthRule()
{
    public EightWayDirection Direction = 0;
    public GrowthMediumType MediumType = 0;
    /// <summary>
    /// This is the chance passed with the tick to RNG.RollLowerThanChanceOutOf1024_TimeOnly each
    /// time the rule is tried.
    /// </summary>
    public int GrowthRate = 0;
    public string GrowthMaterialName;
}
