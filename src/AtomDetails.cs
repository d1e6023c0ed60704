public class AtomDetails
{
    public int Protons;
    public int Neutrons;
    public int Electrons;

    /// <summary>
    /// Mass number, e.g. 6 protons and 6 neutrons give 12.
    /// </summary>
    public int IsotopeNumber => Protons + Neutrons;
}
