/*
 * A runtime ignition rule built from its save-data form. The constructor turns the target
 * material's name into a numeric type id and copies the remaining fields unchanged.
 */
namespace Atomcraft;

public class IgnitionRule
{
	public short TargetMaterialTypeId;
	public int? Temperature;
	public bool RequiresSpark;
	public bool Explodes;
	
	public IgnitionRule(IgnitionSaveData saveData)
	{
		TargetMaterialTypeId = Materials.ToMaterialTypeId(saveData.TargetMaterialName);
		Temperature = saveData.Temperature;
		RequiresSpark = saveData.RequiresSpark;
		Explodes = saveData.Explodes;
	}
}

public class IgnitionSaveData
{
	public string TargetMaterialName;
	public int? Temperature;
	public bool RequiresSpark;
	public bool Explodes;
}
