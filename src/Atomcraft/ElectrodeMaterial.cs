/*
 * Powered electrode. Each step it draws 0.05 from the power grid and switches to ELECTRODE_OFF if
 * the draw fails. Otherwise it queues an electrolysis event toward every in-bounds neighbour and,
 * when spark display is enabled, emits three yellow particles.
 */
using System;
using Godot;

namespace Atomcraft
{
    public class ElectrodeMaterial : StaticMaterial {

        public ElectrodeMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType) {	}
    
        public override bool Step(int posX, int posY, SimField field, int tick) 
        {

            if (!Simulation.TrySpendElectricityFromPowerGrid(0.05f))
            {
                // Not enough power available: switch off.
                field.Set(posX, posY, Materials.ELECTRODE_OFF);
                // The off path returns false without running base.Step.
                return false;
            }
            
            // Create electrolysis explosion. Extend in all directions.
            Span<Vector2I> buf = stackalloc Vector2I[8];
            Utils.GetAdjacent(posX, posY, buf, 0);
            foreach (var a in buf)
            {
                if (Simulation.OutOfBounds(a))
                    continue;
                // Each event runs from the electrode to one neighbour, with PlayerId -1.
                Simulation.AddElectrolysisEvent(new ElectrolysisEvent()
                {
                    StartX = posX,
                    StartY = posY,
                    EndX = a.X,
                    EndY = a.Y,
                    PlayerId = -1
                });
            }
            
            // Spark particles all around edge
            if (Game.DeviceSettings.ShowElectrodeSparks)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Each spark gets a random direction scaled by a random length between 0 and
                    // 50, a zero third vector and a 0.5 lifespan, and starts at the electrode
                    // cell.
                    var dir = new Vector2((float)GD.RandRange(-1.0, 1.0), (float)GD.RandRange(-1.0, 1.0)).Normalized();
                    var len = 50f;
                    dir *= (float)GD.RandRange(0, len);
                    
                    float lifespan = 0.5f;
                    
                    Color color = Colors.Yellow;
			
                    GridFX.AddParticle(new Godot.Vector2I(posX, posY),dir,
                        Vector2.Zero,
                        color, lifespan);
                }
            }

            return base.Step(posX, posY, field, tick);
        }
    }
}
