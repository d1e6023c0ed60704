using System;

namespace Atomcraft
{
	[Serializable]
	public class DecaySettings
	{
		/// <summary>
		/// TickModValue and the two material names are read according to Mode.
		/// </summary>
		public NuclearDecayMode Mode;
		public int TickModValue;
		public string MaterialName;
		public string MaterialName2;
	}
}
