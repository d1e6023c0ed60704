/*
 * Turns saved fire settings, which name materials by string, into a runtime rule holding material
 * type ids and Godot colors. The constructor copies the numbers across, resolves names through
 * Materials, fills in spark colors when the saved ones are absent, and clamps the combustion
 * probability.
 */
using Godot;

namespace Atomcraft
{
    public class FireRule
    {
        public short ExtinguishTargetMaterialTypeId;
        public short[] CombustionTargetMaterialTypeIds;
        public short HeatOutput;
        public int PercentChanceToSpread;
        public Color FlameColor;
        public Color FlameSparkA;
        public Color FlameSparkB;
        public int ProbabilityToCombust;

        public FireRule(FireSaveData saveData)
        {
            ExtinguishTargetMaterialTypeId = Materials.ToMaterialTypeId(saveData.ExtinguishTargetMaterialName, false);

            CombustionTargetMaterialTypeIds = Materials.ToMaterialTypeIds(saveData.CombustionTargetMaterialNames);

            HeatOutput = saveData.HeatOutput;

            PercentChanceToSpread = saveData.PercentChanceToSpread;
            
            FlameColor = saveData.FlameColor.ToColor();
            
            // Used for FlameSparkB when it is missing: red with zero alpha.
            var defaultColor = new Color(1, 0, 0, 0);
            FlameSparkA = saveData.FlameSparkA != null ? saveData.FlameSparkA.ToColor() : Colors.Yellow;
            FlameSparkB = saveData.FlameSparkB != null ? saveData.FlameSparkB.ToColor() : defaultColor;
            
            int probabilityToCombust = saveData.ProbabilityToCombust; 
            
            // Clamped to 1..127, so 0 or -5 becomes 1 and 200 becomes 127.
            if(probabilityToCombust <= 0)
                probabilityToCombust = 1;
            else if (probabilityToCombust > 127)
                probabilityToCombust = 127;
            
            ProbabilityToCombust = probabilityToCombust;
        }
    }

    /// <summary>
    /// Serialized form read by the FireRule constructor; the spark colors may be null, and the rule
    /// supplies defaults for them.
    /// </summary>
    public class FireSaveData
    {
        public string ExtinguishTargetMaterialName;
        public string[] CombustionTargetMaterialNames;
        public short HeatOutput;
        public int PercentChanceToSpread;
        public ColorSerializable FlameColor;
        public ColorSerializable FlameSparkA;
        public ColorSerializable FlameSparkB;
        public int ProbabilityToCombust;
    }
}
