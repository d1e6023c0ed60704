/*
 * The on state of a switch, mirroring SWITCH_OFF. Interacting with it, or being struck by a
 * striker that Materials.IsSolid accepts, turns it into SWITCH_OFF, flags the cell and counts a
 * SWITCH audio cue. Each step it calls TryConductSignal with true, then runs the base static step.
 */
using Godot;

namespace Atomcraft 
{
    public class SwitchOnMaterial : StaticMaterial
    {
        public SwitchOnMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
        {
        }

        public override bool OnInteract(Vector2I pos, SimField field, int tick)
        {
            field.Set(pos.X, pos.Y, Materials.SWITCH_OFF);
            field.SetUpdatedWithinCurrentTick(pos.X, pos.Y);
            SimulationAudioCounters.IncrementAudioCue(AudioCueTypes.SWITCH);
            return true;
        }
        
        public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
        {
            // The impact position is the switch cell. If that cell already changed this tick, it
            // does not flip again; for example, one that just turned on is not turned back off by
            // a second impact in the same tick.
            if (field.GetUpdatedWithinCurrentTick(impactPosX, impactPosY))
            {
                return false;
            }
            
            // A striker that Materials.IsSolid rejects does not flip the switch.
            if (!Materials.IsSolid(field.Get(posX, posY)))
            {
                return false;
            }
                
            field.Set(impactPosX, impactPosY, Materials.SWITCH_OFF);
            field.SetUpdatedWithinCurrentTick(impactPosX, impactPosY);
            SimulationAudioCounters.IncrementAudioCue(AudioCueTypes.SWITCH);
            return true;
        }

        public override bool Step(int posX, int posY, SimField field, int tick)
        {
            // The conduct result is ignored, so the base step runs on every tick.
            TryConductSignal(true, posX, posY, field, tick);
            return base.Step(posX, posY, field, tick);
        }
    }
}
