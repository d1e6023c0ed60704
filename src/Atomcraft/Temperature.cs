/*
 * Holds a temperature as whole kelvins and formats it in the unit chosen in the device settings.
 */
namespace Atomcraft;

public struct Temperature
{
	public int Kelvin;

	public int Celsius => Kelvin - 273;

	/// <summary>
	/// Integer maths truncates at each step: 300 K gives 27 °C, then 27 * 9 / 5 = 48, plus 32 gives
	/// 80 °F.
	/// </summary>
	public int Fahrenheit => Celsius * 9 / 5 + 32;

	public short HeatmapValue => (short)Kelvin;

	public Temperature(int kelvin)
	{
		Kelvin = kelvin;
	}

	private string GetTemperatureString(TemperatureUnits scale)
	{
		return scale switch
		{
			TemperatureUnits.Kelvin => $"{Kelvin} K", 
			TemperatureUnits.Celsius => $"{Celsius} °C", 
			TemperatureUnits.Fahrenheit => $"{Fahrenheit} °F", 
			_ => $"{Kelvin}K", 
		};
	}

	public override string ToString()
	{
		return GetTemperatureString(Game.DeviceSettings.TemperatureUnits);
	}
}
