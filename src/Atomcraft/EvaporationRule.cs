#region Using Directives
using Godot;
using Steamworks;
using System;
using System.Linq.Expressions;
using System.Runtime;
using System.Security;

#endregion

namespace Atomcraft
{
	/// <summary>
	/// Runtime form of EvaporationSaveData, holding a material type id instead of the name kept in
	/// save data.
	/// </summary>
	public class EvaporationRule {
		public short TargetMaterialTypeId;
        public int Temperature;
        public int Amount;
		public int Probability;

		public EvaporationRule(EvaporationSaveData saveData) {
			// A missing target name becomes -1, so code reading this rule has to treat -1 as
			// having no target material.
			this.TargetMaterialTypeId = saveData.TargetMaterialName != null ? Materials.ToMaterialTypeId(saveData.TargetMaterialName, false) : (short)-1;
            this.Temperature = saveData.Temperature;
            this.Amount = saveData.Amount;
			this.Probability = saveData.Probability;
		}
	}

	/// <summary>
	/// Keeps the material as a name rather than an id, so the id is looked up only when an
	/// EvaporationRule is built.
	/// </summary>
	[Serializable]
    public class EvaporationSaveData {
        public string TargetMaterialName;
        public int Temperature;
        public int Amount;
        public int Probability;

		public EvaporationSaveData(string targetMaterialName, int temperature, int amount, int probability) {
            TargetMaterialName = targetMaterialName;
            Temperature = temperature;
            Amount = amount;
            this.Probability = probability;
		}
	}

} // end of Atomcraft
