/*
 * Three dispenser variants that differ only in how often OnImpactDispense may act on an impact:
 * every 2nd, 4th or 8th tick respectively. Each impact's coordinates are passed on unchanged.
 */
using Godot;

namespace Atomcraft
{
    public class Dispenser_2_Material : StaticMaterial {
        public Dispenser_2_Material(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public override bool OnImpact(int sourceX, int sourceY, int targetX, int targetY, SimField field, int tick)
        {
            // Interval 2: dispenses on even ticks only.
            return DispenserMaterial.OnImpactDispense(sourceX, sourceY, targetX, targetY, field, tick, 2);
        }
    }
    
    public class Dispenser_3_Material : StaticMaterial {
        public Dispenser_3_Material(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public override bool OnImpact(int impacterPosX, int impacterPosY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            // Interval 4: dispenses on ticks 0, 4, 8 and so on.
            return DispenserMaterial.OnImpactDispense(impacterPosX, impacterPosY, impactPosX, impactPosY, field, tick, 4);
        }
    }
    
    public class Dispenser_4_Material : StaticMaterial {
        public Dispenser_4_Material(short materialIndex, MaterialType materialType) 
            : base(materialIndex, materialType) { }

        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            // Interval 8: dispenses on one tick in eight, such as 0, 8 and 16.
            return DispenserMaterial.OnImpactDispense(posX, posY, impactPosX, impactPosY, field, tick, 8);
    
        }
    }
}
