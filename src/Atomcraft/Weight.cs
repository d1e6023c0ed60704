/*
 * Wraps an integer mass in daltons and converts it to display units, reading the unit from the
 * device settings each time it is turned into a string.
 */
using Godot;

namespace Atomcraft
{
    public struct Weight
    {
        public int Daltons;

        private const float WEIGHT_MODIFIER = 0.004f;
        private const float GRAMS_PER_DALTON = 1.6f; // Just for visual flavour, honestly.

        /// <summary>
        /// Scales by 1.6 × 0.004 = 0.0064, so 1,000,000 Da gives 6400 g, which Kilograms truncates
        /// to 6 and Pounds to 14.
        /// </summary>
        public float Grams => Daltons * GRAMS_PER_DALTON * WEIGHT_MODIFIER;
        public int Kilograms => (int)(Grams / 1000);
        public int Pounds => (int)(Grams / 453.592f);

        public Weight(int daltons)
        {
            this.Daltons = daltons;
        }

        private string GetWeightString(WeightUnits scale)
        {
            switch (scale)
            {
                case WeightUnits.Kilograms:
                    return $"{this.Kilograms} kg";
                case WeightUnits.Pounds:
                    return $"{this.Pounds} lbs";
            }

            // Report in daltons otherwise.
            return $"{this.Daltons}Da";
        }

        public override string ToString()
        {
            return GetWeightString(Game.DeviceSettings.WeightUnits);
        }
    }
}
