/*
 * Each step this static panel adds 0.05 to the power grid when three things hold: the cell above
 * reads EMPTY or -2, Utils.IsAboveground accepts its row, and Simulation.IsDayTime is true. The
 * base static step runs on every path.
 */
using Godot;

namespace Atomcraft
{
    public class SolarPanelMaterial : StaticMaterial
    {
        public SolarPanelMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            var matAbove = field.Get(posX, posY - 1);
            // Any other material directly above skips generation for this step.
            if (matAbove != -2 && matAbove != Materials.EMPTY)
            {
                return base.Step(posX, posY, field, tick);
            }

            if (Utils.IsAboveground(posY) && Simulation.IsDayTime)
            {
                Simulation.AddElectricityToPowerGrid(0.05f);
            }
            return base.Step(posX, posY, field, tick);
        }
    }
}
