/*
 * Holds a fixed table of 118 element records and three lookup dictionaries that link atomic
 * numbers to element names and to wider sets of material names. The record list is built only when
 * Init runs. The dictionaries are filled by static field initializers when the class is first
 * touched, so the two kinds of data become ready at different moments. Callers reach records by
 * zero-based position through Get and Count, and reach names through the dictionaries keyed by
 * atomic number or by name. Records are added in order of proton count from 1 to 118, so position
 * n - 1 lines up with dictionary key n.
 */
using System.Collections.Generic;
using Godot;

/// <summary>
/// Being static, every field here is shared by the whole program: there is one list and one copy of
/// each dictionary, and every caller reads and writes the same ones.
/// </summary>
public static class Atoms
{
    /// <summary>
    /// Stays null until Init assigns it. Count and Get both read through it, so Init must run
    /// before either is used. Each call to Init swaps in a fresh list, but objects already handed
    /// out by Get keep pointing at the old records.
    /// </summary>
    private static List<AtomDetails> AtomTypes;
    /// <summary>
    /// Reports the live list size, which is 118 once Init has run with the entries below. Valid
    /// positions for Get therefore run from 0 through Count - 1, and a loop from 0 while below
    /// Count visits each record once.
    /// </summary>
    public static int Count { get { return AtomTypes.Count; } }
    /// <summary>
    /// Looks up a record by zero-based position, not by atomic number: Get(0) yields the record
    /// with 1 proton and Get(117) the one with 118. To go from an atomic number n taken from one of
    /// the dictionaries, pass n - 1. For example, key 26 in AtomicNumberToElementName pairs with
    /// Get(25), whose record has 26 protons.
    /// </summary>
    public static AtomDetails Get(int index)
    {
        // Both bounds are tested before indexing, because the list indexer would otherwise throw
        // ArgumentOutOfRangeException. With 118 entries, -1 and 118 take this branch while 0 and
        // 117 pass through.
        if (index < 0 || index >= AtomTypes.Count)
        {
            // Writes the rejected index to Godot's error output, for example "index 200 is out of
            // range", and carries on; nothing is thrown.
            GD.PrintErr($"Atoms->GetAtomType: index {index} is out of range");
            // A bad position yields null instead of an exception, so any caller that reads members
            // of the result needs its own null check.
            return null;
        }
        // Reached only for positions from 0 up to Count - 1. It returns the element at that
        // position, in the insertion order that Init laid down.
        return AtomTypes[index];
    }

    /// <summary>
    /// Builds the record table from scratch and then checks it. Nothing else in this class calls
    /// it, so startup code must call it before Count or Get. Running it again rebuilds an identical
    /// list of 118 new objects.
    /// </summary>
    public static void Init()
    {
        // A new list is allocated on every call rather than clearing the old one, so repeated
        // calls never append duplicate records; the previous list is simply replaced.
        AtomTypes = new List<AtomDetails>();
        // Insertion order is the index contract: each line adds the next proton count, so this
        // first entry sits at position 0 and the Nth line at position N - 1. Inserting, removing
        // or reordering a line shifts every later position and breaks the n - 1 link with the
        // dictionaries' atomic-number keys. Each entry sets Electrons equal to Protons, which the
        // check after the list expects.
        AtomTypes.Add(new AtomDetails { Protons = 1, Neutrons = 0, Electrons = 1}); // H
        AtomTypes.Add(new AtomDetails { Protons = 2, Neutrons = 2, Electrons = 2}); // He
        AtomTypes.Add(new AtomDetails { Protons = 3, Neutrons = 4, Electrons = 3}); // Li
        AtomTypes.Add(new AtomDetails { Protons = 4, Neutrons = 5, Electrons = 4}); // Be
        AtomTypes.Add(new AtomDetails { Protons = 5, Neutrons = 6, Electrons = 5}); // B
        AtomTypes.Add(new AtomDetails { Protons = 6, Neutrons = 6, Electrons = 6}); // C
        AtomTypes.Add(new AtomDetails { Protons = 7, Neutrons = 7, Electrons = 7}); // N
        AtomTypes.Add(new AtomDetails { Protons = 8, Neutrons = 8, Electrons = 8}); // O
        AtomTypes.Add(new AtomDetails { Protons = 9, Neutrons = 10, Electrons = 9}); // F
        AtomTypes.Add(new AtomDetails { Protons = 10, Neutrons = 10, Electrons = 10}); // Ne
        AtomTypes.Add(new AtomDetails { Protons = 11, Neutrons = 12, Electrons = 11}); // Na
        AtomTypes.Add(new AtomDetails { Protons = 12, Neutrons = 12, Electrons = 12}); // Mg
        AtomTypes.Add(new AtomDetails { Protons = 13, Neutrons = 14, Electrons = 13}); // Al
        AtomTypes.Add(new AtomDetails { Protons = 14, Neutrons = 14, Electrons = 14}); // Si
        AtomTypes.Add(new AtomDetails { Protons = 15, Neutrons = 16, Electrons = 15}); // P
        AtomTypes.Add(new AtomDetails { Protons = 16, Neutrons = 16, Electrons = 16}); // S
        AtomTypes.Add(new AtomDetails { Protons = 17, Neutrons = 18, Electrons = 17}); // Cl
        AtomTypes.Add(new AtomDetails { Protons = 18, Neutrons = 22, Electrons = 18}); // Ar
        AtomTypes.Add(new AtomDetails { Protons = 19, Neutrons = 20, Electrons = 19}); // K
        AtomTypes.Add(new AtomDetails { Protons = 20, Neutrons = 20, Electrons = 20}); // Ca
        AtomTypes.Add(new AtomDetails { Protons = 21, Neutrons = 24, Electrons = 21}); // Sc
        AtomTypes.Add(new AtomDetails { Protons = 22, Neutrons = 26, Electrons = 22}); // Ti
        AtomTypes.Add(new AtomDetails { Protons = 23, Neutrons = 28, Electrons = 23}); // V
        AtomTypes.Add(new AtomDetails { Protons = 24, Neutrons = 28, Electrons = 24}); // Cr
        AtomTypes.Add(new AtomDetails { Protons = 25, Neutrons = 30, Electrons = 25}); // Mn 
        AtomTypes.Add(new AtomDetails { Protons = 26, Neutrons = 30, Electrons = 26}); // Fe
        AtomTypes.Add(new AtomDetails { Protons = 27, Neutrons = 32, Electrons = 27}); // Co
        AtomTypes.Add(new AtomDetails { Protons = 28, Neutrons = 30, Electrons = 28}); // Ni
        AtomTypes.Add(new AtomDetails { Protons = 29, Neutrons = 34, Electrons = 29}); // Cu
        AtomTypes.Add(new AtomDetails { Protons = 30, Neutrons = 34, Electrons = 30}); // Zn
        AtomTypes.Add(new AtomDetails { Protons = 31, Neutrons = 38, Electrons = 31}); // Ga
        AtomTypes.Add(new AtomDetails { Protons = 32, Neutrons = 42, Electrons = 32}); // Ge
        AtomTypes.Add(new AtomDetails { Protons = 33, Neutrons = 42, Electrons = 33}); // As
        AtomTypes.Add(new AtomDetails { Protons = 34, Neutrons = 46, Electrons = 34}); // Se
        AtomTypes.Add(new AtomDetails { Protons = 35, Neutrons = 44, Electrons = 35}); // Br
        AtomTypes.Add(new AtomDetails { Protons = 36, Neutrons = 48, Electrons = 36}); // Kr
        AtomTypes.Add(new AtomDetails { Protons = 37, Neutrons = 48, Electrons = 37}); // Rb
        AtomTypes.Add(new AtomDetails { Protons = 38, Neutrons = 50, Electrons = 38}); // Sr
        AtomTypes.Add(new AtomDetails { Protons = 39, Neutrons = 50, Electrons = 39}); // Y
        AtomTypes.Add(new AtomDetails { Protons = 40, Neutrons = 50, Electrons = 40}); // Zr
        AtomTypes.Add(new AtomDetails { Protons = 41, Neutrons = 52, Electrons = 41}); // Nb
        AtomTypes.Add(new AtomDetails { Protons = 42, Neutrons = 56, Electrons = 42}); // Mo
        AtomTypes.Add(new AtomDetails { Protons = 43, Neutrons = 55, Electrons = 43}); // Tc
        AtomTypes.Add(new AtomDetails { Protons = 44, Neutrons = 58, Electrons = 44}); // Ru
        AtomTypes.Add(new AtomDetails { Protons = 45, Neutrons = 58, Electrons = 45});// Rh
        AtomTypes.Add(new AtomDetails { Protons = 46, Neutrons = 60, Electrons = 46}); // Pd
        AtomTypes.Add(new AtomDetails { Protons = 47, Neutrons = 60, Electrons = 47}); // Ag
        AtomTypes.Add(new AtomDetails { Protons = 48, Neutrons = 66, Electrons = 48}); // Cd
        AtomTypes.Add(new AtomDetails { Protons = 49, Neutrons = 66, Electrons = 49}); // In
        AtomTypes.Add(new AtomDetails { Protons = 50, Neutrons = 70, Electrons = 50}); // Sn
        AtomTypes.Add(new AtomDetails { Protons = 51, Neutrons = 70, Electrons = 51}); // Sb
        AtomTypes.Add(new AtomDetails { Protons = 52, Neutrons = 78, Electrons = 52}); // Te
        AtomTypes.Add(new AtomDetails { Protons = 53, Neutrons = 74, Electrons = 53}); // I
        AtomTypes.Add(new AtomDetails { Protons = 54, Neutrons = 78, Electrons = 54}); // Xe
        AtomTypes.Add(new AtomDetails { Protons = 55, Neutrons = 78, Electrons = 55}); // Cs
        AtomTypes.Add(new AtomDetails { Protons = 56, Neutrons = 82, Electrons = 56}); // Ba
        AtomTypes.Add(new AtomDetails { Protons = 57, Neutrons = 82, Electrons = 57}); // La
        AtomTypes.Add(new AtomDetails { Protons = 58, Neutrons = 82, Electrons = 58}); // Ce
        AtomTypes.Add(new AtomDetails { Protons = 59, Neutrons = 82, Electrons = 59}); // Pr
        AtomTypes.Add(new AtomDetails { Protons = 60, Neutrons = 82, Electrons = 60}); // Nd
        AtomTypes.Add(new AtomDetails { Protons = 61, Neutrons = 84, Electrons = 61}); // Pm
        AtomTypes.Add(new AtomDetails { Protons = 62, Neutrons = 90, Electrons = 62}); // Sm
        AtomTypes.Add(new AtomDetails { Protons = 63, Neutrons = 90, Electrons = 63}); // Eu
        AtomTypes.Add(new AtomDetails { Protons = 64, Neutrons = 94, Electrons = 64}); // Gd
        AtomTypes.Add(new AtomDetails { Protons = 65, Neutrons = 94, Electrons = 65}); // Tb
        AtomTypes.Add(new AtomDetails { Protons = 66, Neutrons = 98, Electrons = 66}); // Dy
        AtomTypes.Add(new AtomDetails { Protons = 67, Neutrons = 98, Electrons = 67}); // Ho
        AtomTypes.Add(new AtomDetails { Protons = 68, Neutrons = 98, Electrons = 68}); // Er
        AtomTypes.Add(new AtomDetails { Protons = 69, Neutrons = 100, Electrons = 69}); // Tm
        AtomTypes.Add(new AtomDetails { Protons = 70, Neutrons = 104, Electrons = 70}); // Yb
        AtomTypes.Add(new AtomDetails { Protons = 71, Neutrons = 104, Electrons = 71}); // Lu
        AtomTypes.Add(new AtomDetails { Protons = 72, Neutrons = 108, Electrons = 72}); // Hf
        AtomTypes.Add(new AtomDetails { Protons = 73, Neutrons = 108, Electrons = 73}); // Ta
        AtomTypes.Add(new AtomDetails { Protons = 74, Neutrons = 110, Electrons = 74}); // W
        AtomTypes.Add(new AtomDetails { Protons = 75, Neutrons = 112, Electrons = 75}); // Re
        AtomTypes.Add(new AtomDetails { Protons = 76, Neutrons = 116, Electrons = 76}); // Os
        AtomTypes.Add(new AtomDetails { Protons = 77, Neutrons = 116, Electrons = 77}); // Ir
        AtomTypes.Add(new AtomDetails { Protons = 78, Neutrons = 117, Electrons = 78}); // Pt
        AtomTypes.Add(new AtomDetails { Protons = 79, Neutrons = 118, Electrons = 79}); // Au
        AtomTypes.Add(new AtomDetails { Protons = 80, Neutrons = 122, Electrons = 80}); // Hg
        AtomTypes.Add(new AtomDetails { Protons = 81, Neutrons = 124, Electrons = 81}); // Tl
        AtomTypes.Add(new AtomDetails { Protons = 82, Neutrons = 126, Electrons = 82}); // Pb
        AtomTypes.Add(new AtomDetails { Protons = 83, Neutrons = 126, Electrons = 83}); // Bi
        AtomTypes.Add(new AtomDetails { Protons = 84, Neutrons = 125, Electrons = 84}); // Po
        AtomTypes.Add(new AtomDetails { Protons = 85, Neutrons = 125, Electrons = 85}); // At
        AtomTypes.Add(new AtomDetails { Protons = 86, Neutrons = 136, Electrons = 86}); // Rn
        AtomTypes.Add(new AtomDetails { Protons = 87, Neutrons = 136, Electrons = 87}); // Fr
        AtomTypes.Add(new AtomDetails { Protons = 88, Neutrons = 138, Electrons = 88}); // Ra
        AtomTypes.Add(new AtomDetails { Protons = 89, Neutrons = 138, Electrons = 89}); // Ac
        AtomTypes.Add(new AtomDetails { Protons = 90, Neutrons = 142, Electrons = 90}); // Th
        AtomTypes.Add(new AtomDetails { Protons = 91, Neutrons = 140, Electrons = 91}); // Pa
        AtomTypes.Add(new AtomDetails { Protons = 92, Neutrons = 146, Electrons = 92}); // U
        AtomTypes.Add(new AtomDetails { Protons = 93, Neutrons = 144, Electrons = 93}); // Np
        AtomTypes.Add(new AtomDetails { Protons = 94, Neutrons = 150, Electrons = 94}); // Pu
        AtomTypes.Add(new AtomDetails { Protons = 95, Neutrons = 148, Electrons = 95}); // Am
        AtomTypes.Add(new AtomDetails { Protons = 96, Neutrons = 151, Electrons = 96}); // Cm
        AtomTypes.Add(new AtomDetails { Protons = 97, Neutrons = 150, Electrons = 97}); // Bk
        AtomTypes.Add(new AtomDetails { Protons = 98, Neutrons = 153, Electrons = 98}); // Cf
        AtomTypes.Add(new AtomDetails { Protons = 99, Neutrons = 153, Electrons = 99}); // Es
        AtomTypes.Add(new AtomDetails { Protons = 100, Neutrons = 157, Electrons = 100}); // Fm
        AtomTypes.Add(new AtomDetails { Protons = 101, Neutrons = 157, Electrons = 101}); // Md
        AtomTypes.Add(new AtomDetails { Protons = 102, Neutrons = 157, Electrons = 102}); // No
        AtomTypes.Add(new AtomDetails { Protons = 103, Neutrons = 159, Electrons = 103}); // Lr
        AtomTypes.Add(new AtomDetails { Protons = 104, Neutrons = 163, Electrons = 104}); // Rf
        AtomTypes.Add(new AtomDetails { Protons = 105, Neutrons = 165, Electrons = 105}); // Db
        AtomTypes.Add(new AtomDetails { Protons = 106, Neutrons = 165, Electrons = 106}); // Sg
        AtomTypes.Add(new AtomDetails { Protons = 107, Neutrons = 167, Electrons = 107}); // Bh
        AtomTypes.Add(new AtomDetails { Protons = 108, Neutrons = 169, Electrons = 108}); // Hs
        AtomTypes.Add(new AtomDetails { Protons = 109, Neutrons = 169, Electrons = 109}); // Mt
        AtomTypes.Add(new AtomDetails { Protons = 110, Neutrons = 171, Electrons = 110}); // Ds
        AtomTypes.Add(new AtomDetails { Protons = 111, Neutrons = 171, Electrons = 111}); // Rg
        AtomTypes.Add(new AtomDetails { Protons = 112, Neutrons = 173, Electrons = 112}); // Cn
        AtomTypes.Add(new AtomDetails { Protons = 113, Neutrons = 173, Electrons = 113}); // Nh
        AtomTypes.Add(new AtomDetails { Protons = 114, Neutrons = 175, Electrons = 114}); // Fl
        AtomTypes.Add(new AtomDetails { Protons = 115, Neutrons = 175, Electrons = 115}); // Mc
        AtomTypes.Add(new AtomDetails { Protons = 116, Neutrons = 177, Electrons = 116}); // Lv
        AtomTypes.Add(new AtomDetails { Protons = 117, Neutrons = 177, Electrons = 117}); // Ts
        // Last entry, at position 117. It brings Count to 118, matching the highest key in
        // AtomicNumberToElementName and AtomicNumberToMaterialNames.
        AtomTypes.Add(new AtomDetails { Protons = 118, Neutrons = 176, Electrons = 118}); // Og


        // Runs after the whole list is built, so each record is checked once. With the entries as
        // written, every record has equal proton and electron counts, so this loop prints nothing.
        // A mismatch is only reported; the record is neither corrected nor removed and stays in
        // the list.
        foreach (AtomDetails a in AtomTypes)
        {
            // Only protons and electrons are compared; neutron counts are not examined by this
            // check.
            if (a.Protons != a.Electrons)
            {
                // The message names the atom by its proton count. A record with 8 protons and 9
                // electrons would print "Atom 8 has mismatched protons and electrons: 8 protons, 9
                // electrons".
                GD.PrintErr($"Atom {a.Protons} has mismatched protons and electrons: {a.Protons} protons, {a.Electrons} electrons");
            }
        }
    }

    /// <summary>
    /// Maps each atomic number from 1 to 118 to one plain element name, with exactly one entry per
    /// key. It is filled by a static field initializer, so it can be read even if Init has never
    /// run. The collection initializer calls Add for each pair, so a repeated key would throw while
    /// the class initializes and make every member of Atoms fail from then on. Reading a number
    /// outside 1 to 118 through the indexer throws KeyNotFoundException; TryGetValue avoids that.
    /// </summary>
    public static Dictionary<int, string> AtomicNumberToElementName = new()
    {
        {1, "Hydrogen"}, {2, "Helium"}, {3, "Lithium"}, {4, "Beryllium"}, {5, "Boron"}, {6, "Carbon"}, {7, "Nitrogen"}, {8, "Oxygen"}, {9, "Fluorine"}, {10, "Neon"}, {11, "Sodium"}, {12, "Magnesium"}, {13, "Aluminum"}, {14, "Silicon"}, {15, "Phosphorus"}, {16, "Sulfur"}, {17, "Chlorine"}, {18, "Argon"}, {19, "Potassium"}, {20, "Calcium"}, {21, "Scandium"}, {22, "Titanium"}, {23, "Vanadium"}, {24, "Chromium"}, {25, "Manganese"}, {26, "Iron"}, {27, "Cobalt"}, {28, "Nickel"}, {29, "Copper"}, {30, "Zinc"}, {31, "Gallium"}, {32, "Germanium"}, {33, "Arsenic"}, {34, "Selenium"}, {35, "Bromine"}, {36, "Krypton"}, {37, "Rubidium"}, {38, "Strontium"}, {39, "Yttrium"}, {40, "Zirconium"}, {41, "Niobium"}, {42, "Molybdenum"}, {43, "Technetium"}, {44, "Ruthenium"}, {45, "Rhodium"}, {46, "Palladium"}, {47, "Silver"}, {48, "Cadmium"}, {49, "Indium"}, {50, "Tin"}, {51, "Antimony"}, {52, "Tellurium"}, {53, "Iodine"}, {54, "Xenon"}, {55, "Cesium"}, {56, "Barium"}, {57, "Lanthanum"}, {58, "Cerium"}, {59, "Praseodymium"}, {60, "Neodymium"}, {61, "Promethium"}, {62, "Samarium"}, {63, "Europium"}, {64, "Gadolinium"}, {65, "Terbium"}, {66, "Dysprosium"}, {67, "Holmium"}, {68, "Erbium"}, {69, "Thulium"}, {70, "Ytterbium"}, {71, "Lutetium"}, {72, "Hafnium"}, {73, "Tantalum"}, {74, "Tungsten"}, {75, "Rhenium"}, {76, "Osmium"}, {77, "Iridium"}, {78, "Platinum"}, {79, "Gold"}, {80, "Mercury"}, {81, "Thallium"}, {82, "Lead"}, {83, "Bismuth"}, {84, "Polonium"}, {85, "Astatine"}, {86, "Radon"}, {87, "Francium"}, {88, "Radium"}, {89, "Actinium"}, {90, "Thorium"}, {91, "Protactinium"}, {92, "Uranium"}, {93, "Neptunium"}, {94, "Plutonium"}, {95, "Americium"}, {96, "Curium"}, {97, "Berkelium"}, {98, "Californium"}, {99, "Einsteinium"}, {100, "Fermium"}, {101, "Mendelevium"}, {102, "Nobelium"}, {103, "Lawrencium"}, {104, "Rutherfordium"}, {105, "Dubnium"}, {106, "Seaborgium"}, {107, "Bohrium"}, {108, "Hassium"}, {109, "Meitnerium"}, {110, "Darmstadtium"}, {111, "Roentgenium"}, {112, "Copernicium"}, {113, "Nihonium"}, {114, "Flerovium"}, {115, "Moscovium"}, {116, "Livermorium"}, {117, "Tennessine"}, {118, "Oganesson"},
    }; 

    /// <summary>
    /// Name-to-number lookup that covers more than the reverse of AtomicNumberToElementName.
    /// Besides each plain name it accepts state-qualified forms such as "Liquid Nitrogen", and for
    /// 95 through 117 hyphenated suffixed forms such as "Curium-244", all mapping to the same
    /// number. Many names share one value: "Iodine", "Iodine Gas", "Liquid Iodine" and "Solid
    /// Iodine" all give 53. The default string comparer makes matching case-sensitive, so "liquid
    /// nitrogen" is not found. Any new name must be unique across the whole dictionary, or
    /// initialization throws.
    /// </summary>
    public static Dictionary<string, int> ElementNameToAtomicNumber = new()
    {
        {"Hydrogen", 1}, {"Hydrogen Gas", 1}, {"Liquid Hydrogen", 1}, {"Helium", 2}, {"Helium Gas", 2}, {"Liquid Helium", 2}, {"Lithium", 3}, {"Beryllium", 4}, {"Boron", 5}, {"Carbon", 6}, {"Nitrogen", 7}, {"Nitrogen Gas", 7}, {"Liquid Nitrogen", 7}, {"Oxygen", 8}, {"Oxygen Gas", 8}, {"Liquid Oxygen", 8}, {"Fluorine", 9}, {"Fluorine Gas", 9}, {"Neon", 10}, {"Sodium", 11}, {"Magnesium", 12}, {"Aluminum", 13}, {"Silicon", 14}, {"Phosphorus", 15}, {"White Phosphorus", 15}, {"White Phosphorus Gas", 15}, {"Sulfur", 16}, {"Chlorine", 17}, {"Chlorine Gas", 17}, {"Liquid Chlorine", 17}, {"Solid Chlorine", 17}, {"Argon", 18}, {"Potassium", 19}, {"Calcium", 20}, {"Scandium", 21}, {"Titanium", 22}, {"Vanadium", 23}, {"Chromium", 24}, {"Manganese", 25}, {"Iron", 26}, {"Cobalt", 27}, {"Nickel", 28}, {"Copper", 29}, {"Zinc", 30}, {"Gallium", 31}, {"Germanium", 32}, {"Arsenic", 33}, {"Selenium", 34}, {"Bromine", 35}, {"Bromine Gas", 35}, {"Liquid Bromine", 35}, {"Krypton", 36}, {"Rubidium", 37}, {"Strontium", 38}, {"Yttrium", 39}, {"Zirconium", 40}, {"Niobium", 41}, {"Molybdenum", 42}, {"Technetium", 43}, {"Ruthenium", 44}, {"Rhodium", 45}, {"Palladium", 46}, {"Silver", 47}, {"Cadmium", 48}, {"Indium", 49}, {"Tin", 50}, {"Antimony", 51}, {"Tellurium", 52}, {"Iodine", 53}, {"Iodine Gas", 53}, {"Liquid Iodine", 53}, {"Solid Iodine", 53}, {"Xenon", 54}, {"Cesium", 55}, {"Barium", 56}, {"Lanthanum", 57}, {"Cerium", 58}, {"Praseodymium", 59}, {"Neodymium", 60}, {"Promethium", 61}, {"Samarium", 62}, {"Europium", 63}, {"Gadolinium", 64}, {"Terbium", 65}, {"Dysprosium", 66}, {"Holmium", 67}, {"Erbium", 68}, {"Thulium", 69}, {"Ytterbium", 70}, {"Lutetium", 71}, {"Hafnium", 72}, {"Tantalum", 73}, {"Tungsten", 74}, {"Rhenium", 75}, {"Osmium", 76}, {"Iridium", 77}, {"Platinum", 78}, {"Gold", 79}, {"Mercury", 80}, {"Thallium", 81}, {"Lead", 82}, {"Bismuth", 83}, {"Polonium", 84}, {"Astatine", 85}, {"Radon", 86}, {"Francium", 87}, {"Radium", 88}, {"Actinium", 89}, {"Thorium", 90}, {"Protactinium", 91}, {"Uranium", 92}, {"Neptunium", 93}, {"Plutonium", 94},
        {"Americium", 95}, {"Americium-223", 95}, {"Americium-229", 95}, {"Americium-230", 95}, {"Americium-232", 95}, {"Americium-233", 95}, {"Americium-234", 95}, {"Americium-235", 95}, {"Americium-236", 95}, {"Americium-237", 95}, {"Americium-238", 95}, {"Americium-239", 95}, {"Americium-240", 95}, {"Americium-241", 95}, {"Americium-242", 95}, {"Americium-244", 95}, {"Americium-245", 95}, {"Americium-246", 95}, {"Americium-247", 95}, {"Americium-248", 95}, {"Americium-249", 95},
        {"Curium", 96}, {"Curium-233", 96}, {"Curium-234", 96}, {"Curium-235", 96}, {"Curium-236", 96}, {"Curium-237", 96}, {"Curium-238", 96}, {"Curium-239", 96}, {"Curium-240", 96}, {"Curium-241", 96}, {"Curium-242", 96}, {"Curium-243", 96}, {"Curium-244", 96}, {"Curium-245", 96}, {"Curium-246", 96}, {"Curium-248", 96}, {"Curium-249", 96}, {"Curium-250", 96}, {"Curium-251", 96},
        {"Berkelium", 97}, {"Berkelium-233", 97}, {"Berkelium-234", 97}, {"Berkelium-236", 97}, {"Berkelium-238", 97}, {"Berkelium-239", 97}, {"Berkelium-240", 97}, {"Berkelium-241", 97}, {"Berkelium-242", 97}, {"Berkelium-243", 97}, {"Berkelium-244", 97}, {"Berkelium-245", 97}, {"Berkelium-246", 97}, {"Berkelium-248", 97}, {"Berkelium-249", 97}, {"Berkelium-250", 97}, {"Berkelium-251", 97}, {"Berkelium-253", 97},
        {"Californium", 98}, {"Californium-236", 98}, {"Californium-237", 98}, {"Californium-238", 98}, {"Californium-239", 98}, {"Californium-240", 98}, {"Californium-241", 98}, {"Californium-242", 98}, {"Californium-243", 98}, {"Californium-244", 98}, {"Californium-245", 98}, {"Californium-246", 98}, {"Californium-248", 98}, {"Californium-249", 98}, {"Californium-250", 98}, {"Californium-252", 98}, {"Californium-253", 98}, {"Californium-254", 98}, {"Californium-255", 98}, {"Californium-256", 98},
        {"Einsteinium", 99}, {"Einsteinium-240", 99}, {"Einsteinium-241", 99}, {"Einsteinium-242", 99}, {"Einsteinium-243", 99}, {"Einsteinium-244", 99}, {"Einsteinium-245", 99}, {"Einsteinium-246", 99}, {"Einsteinium-247", 99}, {"Einsteinium-248", 99}, {"Einsteinium-249", 99}, {"Einsteinium-250", 99}, {"Einsteinium-251", 99}, {"Einsteinium-252", 99}, {"Einsteinium-253", 99}, {"Einsteinium-254", 99}, {"Einsteinium-255", 99}, {"Einsteinium-257", 99},
        {"Fermium", 100}, {"Fermium-241", 100}, {"Fermium-242", 100}, {"Fermium-243", 100}, {"Fermium-244", 100}, {"Fermium-245", 100}, {"Fermium-246", 100}, {"Fermium-247", 100}, {"Fermium-248", 100}, {"Fermium-249", 100}, {"Fermium-250", 100}, {"Fermium-251", 100}, {"Fermium-252", 100}, {"Fermium-253", 100}, {"Fermium-254", 100}, {"Fermium-255", 100}, {"Fermium-256", 100}, {"Fermium-258", 100}, {"Fermium-259", 100},
        {"Mendelevium", 101}, {"Mendelevium-244", 101}, {"Mendelevium-245", 101}, {"Mendelevium-246", 101}, {"Mendelevium-247", 101}, {"Mendelevium-248", 101}, {"Mendelevium-249", 101}, {"Mendelevium-250", 101}, {"Mendelevium-251", 101}, {"Mendelevium-252", 101}, {"Mendelevium-253", 101}, {"Mendelevium-254", 101}, {"Mendelevium-255", 101}, {"Mendelevium-256", 101}, {"Mendelevium-257", 101}, {"Mendelevium-259", 101}, {"Mendelevium-260", 101},
        {"Nobelium", 102}, {"Nobelium-248", 102}, {"Nobelium-249", 102}, {"Nobelium-250", 102}, {"Nobelium-251", 102}, {"Nobelium-252", 102}, {"Nobelium-253", 102}, {"Nobelium-254", 102}, {"Nobelium-255", 102}, {"Nobelium-256", 102}, {"Nobelium-257", 102}, {"Nobelium-258", 102}, {"Nobelium-260", 102}, {"Nobelium-262", 102},
        {"Lawrencium", 103}, {"Lawrencium-251", 103}, {"Lawrencium-252", 103}, {"Lawrencium-253", 103}, {"Lawrencium-254", 103}, {"Lawrencium-255", 103}, {"Lawrencium-256", 103}, {"Lawrencium-257", 103}, {"Lawrencium-258", 103}, {"Lawrencium-259", 103}, {"Lawrencium-260", 103}, {"Lawrencium-261", 103}, {"Lawrencium-264", 103}, {"Lawrencium-266", 103},
        {"Rutherfordium", 104}, {"Rutherfordium-253", 104}, {"Rutherfordium-254", 104}, {"Rutherfordium-255", 104}, {"Rutherfordium-256", 104}, {"Rutherfordium-257", 104}, {"Rutherfordium-258", 104}, {"Rutherfordium-259", 104}, {"Rutherfordium-260", 104}, {"Rutherfordium-261", 104}, {"Rutherfordium-262", 104}, {"Rutherfordium-263", 104}, {"Rutherfordium-265", 104},
        {"Dubnium", 105}, {"Dubnium-255", 105}, {"Dubnium-256", 105}, {"Dubnium-257", 105}, {"Dubnium-258", 105}, {"Dubnium-259", 105}, {"Dubnium-260", 105}, {"Dubnium-261", 105}, {"Dubnium-262", 105}, {"Dubnium-263", 105}, {"Dubnium-266", 105}, {"Dubnium-267", 105}, {"Dubnium-270", 105},
        {"Seaborgium", 106}, {"Seaborgium-258", 106}, {"Seaborgium-259", 106}, {"Seaborgium-260", 106}, {"Seaborgium-261", 106}, {"Seaborgium-262", 106}, {"Seaborgium-263", 106}, {"Seaborgium-264", 106}, {"Seaborgium-265", 106}, {"Seaborgium-266", 106}, {"Seaborgium-267", 106}, {"Seaborgium-269", 106},
        {"Bohrium", 107}, {"Bohrium-260", 107}, {"Bohrium-261", 107}, {"Bohrium-262", 107}, {"Bohrium-263", 107}, {"Bohrium-264", 107}, {"Bohrium-265", 107}, {"Bohrium-266", 107}, {"Bohrium-267", 107}, {"Bohrium-268", 107}, {"Bohrium-269", 107}, {"Bohrium-271", 107}, {"Bohrium-272", 107}, {"Bohrium-274", 107}, {"Bohrium-278", 107},
        {"Hassium", 108}, {"Hassium-263", 108}, {"Hassium-264", 108}, {"Hassium-265", 108}, {"Hassium-266", 108}, {"Hassium-267", 108}, {"Hassium-268", 108}, {"Hassium-269", 108}, {"Hassium-270", 108}, {"Hassium-271", 108}, {"Hassium-273", 108}, {"Hassium-275", 108}, {"Hassium-278", 108},
        {"Meitnerium", 109}, {"Meitnerium-266", 109}, {"Meitnerium-268", 109}, {"Meitnerium-270", 109}, {"Meitnerium-274", 109}, {"Meitnerium-275", 109}, {"Meitnerium-276", 109}, {"Meitnerium-277", 109}, {"Meitnerium-282", 109},
        {"Darmstadtium", 110}, {"Darmstadtium-267", 110}, {"Darmstadtium-269", 110}, {"Darmstadtium-270", 110}, {"Darmstadtium-271", 110}, {"Darmstadtium-273", 110}, {"Darmstadtium-277", 110}, {"Darmstadtium-278", 110}, {"Darmstadtium-279", 110}, {"Darmstadtium-280", 110}, {"Darmstadtium-282", 110},
        {"Roentgenium", 111}, {"Roentgenium-272", 111}, {"Roentgenium-274", 111}, {"Roentgenium-278", 111}, {"Roentgenium-279", 111}, {"Roentgenium-280", 111}, {"Roentgenium-281", 111}, {"Roentgenium-286", 111},
        {"Copernicium", 112}, {"Copernicium-277", 112}, {"Copernicium-281", 112}, {"Copernicium-282", 112}, {"Copernicium-283", 112}, {"Copernicium-284", 112}, {"Copernicium-286", 112},
        {"Nihonium", 113}, {"Nihonium-278", 113}, {"Nihonium-282", 113}, {"Nihonium-283", 113}, {"Nihonium-284", 113}, {"Nihonium-285", 113}, {"Nihonium-290", 113},
        {"Flerovium", 114}, {"Flerovium-284", 114}, {"Flerovium-285", 114}, {"Flerovium-286", 114}, {"Flerovium-287", 114}, {"Flerovium-288", 114}, {"Flerovium-290", 114},
        {"Moscovium", 115}, {"Moscovium-287", 115}, {"Moscovium-288", 115}, {"Moscovium-289", 115},
        {"Livermorium", 116}, {"Livermorium-290", 116}, {"Livermorium-291", 116}, {"Livermorium-292", 116}, {"Livermorium-294", 116},
        {"Tennessine", 117}, {"Tennessine-293", 117},
        {"Oganesson", 118},
    };

    
    /// <summary>
    /// For each atomic number, lists the names that stand for it. The first item in every array is
    /// the plain element name, followed by any state or suffixed variants. For example, key 17
    /// gives "Chlorine", "Chlorine Gas", "Liquid Chlorine" and "Solid Chlorine", and each of these
    /// maps back to 17 in ElementNameToAtomicNumber. The two dictionaries are separate literals, so
    /// a name added to one must be added to the other by hand. Lookups hand back the array itself,
    /// so writing into it changes what every later reader sees.
    /// </summary>
    public static Dictionary<int, string[]> AtomicNumberToMaterialNames = new Dictionary<int, string[]>()
    {
        {1, new[]{"Hydrogen", "Hydrogen Gas", "Liquid Hydrogen"}}, {2, new[]{"Helium", "Helium Gas", "Liquid Helium"}}, {3, new[]{"Lithium"}}, {4, new[]{"Beryllium"}}, {5, new[]{"Boron"}}, {6, new[]{"Carbon"}}, {7, new[]{"Nitrogen", "Nitrogen Gas", "Liquid Nitrogen"}}, {8, new[]{"Oxygen", "Oxygen Gas", "Liquid Oxygen" }}, {9, new[]{"Fluorine","Fluorine Gas"}}, {10, new[]{"Neon"}}, {11, new[]{"Sodium"}}, {12, new[]{"Magnesium"}}, {13, new[]{"Aluminum"}}, {14, new[]{"Silicon"}}, {15, new[]{"Phosphorus", "White Phosphorus", "White Phosphorus Gas"}}, {16, new[]{"Sulfur"}}, {17, new[]{"Chlorine", "Chlorine Gas", "Liquid Chlorine", "Solid Chlorine"}}, {18, new[]{"Argon"}}, {19, new[]{"Potassium"}}, {20, new[]{"Calcium"}}, {21, new[]{"Scandium"}}, {22, new[]{"Titanium"}}, {23, new[]{"Vanadium"}}, {24, new[]{"Chromium"}}, {25, new[]{"Manganese"}}, {26, new[]{"Iron"}}, {27, new[]{"Cobalt"}}, {28, new[]{"Nickel"}}, {29, new[]{"Copper"}}, {30, new[]{"Zinc"}}, {31, new[]{"Gallium"}}, {32, new[]{"Germanium"}}, {33, new[]{"Arsenic"}}, {34, new[]{"Selenium"}}, {35, new[]{"Bromine", "Bromine Gas", "Liquid Bromine"}}, {36, new[]{"Krypton"}}, {37, new[]{"Rubidium"}}, {38, new[]{"Strontium"}}, {39, new[]{"Yttrium"}}, {40, new[]{"Zirconium"}}, {41, new[]{"Niobium"}}, {42, new[]{"Molybdenum"}}, {43, new[]{"Technetium"}}, {44, new[]{"Ruthenium"}}, {45, new[]{"Rhodium"}}, {46, new[]{"Palladium"}}, {47, new[]{"Silver"}}, {48, new[]{"Cadmium"}}, {49, new[]{"Indium"}}, {50, new[]{"Tin"}}, {51, new[]{"Antimony"}}, {52, new[]{"Tellurium"}}, {53, new[]{"Iodine", "Iodine Gas", "Liquid Iodine", "Solid Iodine"}}, {54, new[]{"Xenon"}}, {55, new[]{"Cesium"}}, {56, new[]{"Barium"}}, {57, new[]{"Lanthanum"}}, {58, new[]{"Cerium"}}, {59, new[]{"Praseodymium"}}, {60, new[]{"Neodymium"}}, {61, new[]{"Promethium"}}, {62, new[]{"Samarium"}}, {63, new[]{"Europium"}}, {64, new[]{"Gadolinium"}}, {65, new[]{"Terbium"}}, {66, new[]{"Dysprosium"}}, {67, new[]{"Holmium"}}, {68, new[]{"Erbium"}}, {69, new[]{"Thulium"}}, {70, new[]{"Ytterbium"}}, {71, new[]{"Lutetium"}}, {72, new[]{"Hafnium"}}, {73, new[]{"Tantalum"}}, {74, new[]{"Tungsten"}}, {75, new[]{"Rhenium"}}, {76, new[]{"Osmium"}}, {77, new[]{"Iridium"}}, {78, new[]{"Platinum"}}, {79, new[]{"Gold"}}, {80, new[]{"Mercury"}}, {81, new[]{"Thallium"}}, {82, new[]{"Lead"}}, {83, new[]{"Bismuth"}}, {84, new[]{"Polonium"}}, {85, new[]{"Astatine"}}, {86, new[]{"Radon"}}, {87, new[]{"Francium"}}, {88, new[]{"Radium"}}, {89, new[]{"Actinium"}}, {90, new[]{"Thorium"}}, {91, new[]{"Protactinium"}}, {92, new[]{"Uranium"}}, {93, new[]{"Neptunium"}}, {94, new[]{"Plutonium"}}, {95, new[]{"Americium", "Americium-223", "Americium-229", "Americium-230", "Americium-232", "Americium-233", "Americium-234", "Americium-235", "Americium-236", "Americium-237", "Americium-238", "Americium-239", "Americium-240", "Americium-241", "Americium-242", "Americium-244", "Americium-245", "Americium-246", "Americium-247", "Americium-248", "Americium-249"}}, {96, new[]{"Curium", "Curium-233", "Curium-234", "Curium-235", "Curium-236", "Curium-237", "Curium-238", "Curium-239", "Curium-240", "Curium-241", "Curium-242", "Curium-243", "Curium-244", "Curium-245", "Curium-246", "Curium-248", "Curium-249", "Curium-250", "Curium-251"}}, {97, new[]{"Berkelium", "Berkelium-233", "Berkelium-234", "Berkelium-236", "Berkelium-238", "Berkelium-239", "Berkelium-240", "Berkelium-241", "Berkelium-242", "Berkelium-243", "Berkelium-244", "Berkelium-245", "Berkelium-246", "Berkelium-248", "Berkelium-249", "Berkelium-250", "Berkelium-251", "Berkelium-253"}}, {98, new[]{"Californium", "Californium-236", "Californium-237", "Californium-238", "Californium-239", "Californium-240", "Californium-241", "Californium-242", "Californium-243", "Californium-244", "Californium-245", "Californium-246", "Californium-248", "Californium-249", "Californium-250", "Californium-252", "Californium-253", "Californium-254", "Californium-255", "Californium-256"}}, {99, new[]{"Einsteinium", "Einsteinium-240", "Einsteinium-241", "Einsteinium-242", "Einsteinium-243", "Einsteinium-244", "Einsteinium-245", "Einsteinium-246", "Einsteinium-247", "Einsteinium-248", "Einsteinium-249", "Einsteinium-250", "Einsteinium-251", "Einsteinium-252", "Einsteinium-253", "Einsteinium-254", "Einsteinium-255", "Einsteinium-257"}}, {100, new[]{"Fermium", "Fermium-241", "Fermium-242", "Fermium-243", "Fermium-244", "Fermium-245", "Fermium-246", "Fermium-247", "Fermium-248", "Fermium-249", "Fermium-250", "Fermium-251", "Fermium-252", "Fermium-253", "Fermium-254", "Fermium-255", "Fermium-256", "Fermium-258", "Fermium-259"}}, {101, new[]{"Mendelevium", "Mendelevium-244", "Mendelevium-245", "Mendelevium-246", "Mendelevium-247", "Mendelevium-248", "Mendelevium-249", "Mendelevium-250", "Mendelevium-251", "Mendelevium-252", "Mendelevium-253", "Mendelevium-254", "Mendelevium-255", "Mendelevium-256", "Mendelevium-257", "Mendelevium-259", "Mendelevium-260"}}, {102, new[]{"Nobelium", "Nobelium-248", "Nobelium-249", "Nobelium-250", "Nobelium-251", "Nobelium-252", "Nobelium-253", "Nobelium-254", "Nobelium-255", "Nobelium-256", "Nobelium-257", "Nobelium-258", "Nobelium-260", "Nobelium-262"}}, {103, new[]{"Lawrencium", "Lawrencium-251", "Lawrencium-252", "Lawrencium-253", "Lawrencium-254", "Lawrencium-255", "Lawrencium-256", "Lawrencium-257", "Lawrencium-258", "Lawrencium-259", "Lawrencium-260", "Lawrencium-261", "Lawrencium-264", "Lawrencium-266"}}, {104, new[]{"Rutherfordium", "Rutherfordium-253", "Rutherfordium-254", "Rutherfordium-255", "Rutherfordium-256", "Rutherfordium-257", "Rutherfordium-258", "Rutherfordium-259", "Rutherfordium-260", "Rutherfordium-261", "Rutherfordium-262", "Rutherfordium-263", "Rutherfordium-265" }}, {105, new[]{"Dubnium", "Dubnium-255", "Dubnium-256", "Dubnium-257", "Dubnium-258", "Dubnium-259", "Dubnium-260", "Dubnium-261", "Dubnium-262", "Dubnium-263", "Dubnium-266", "Dubnium-267", "Dubnium-270"}}, {106, new[]{"Seaborgium", "Seaborgium-258", "Seaborgium-259", "Seaborgium-260", "Seaborgium-261", "Seaborgium-262", "Seaborgium-263", "Seaborgium-264", "Seaborgium-265", "Seaborgium-266", "Seaborgium-267", "Seaborgium-269"}}, {107, new[]{"Bohrium", "Bohrium-260", "Bohrium-261", "Bohrium-262", "Bohrium-263", "Bohrium-264", "Bohrium-265", "Bohrium-266", "Bohrium-267", "Bohrium-268", "Bohrium-269", "Bohrium-271", "Bohrium-272", "Bohrium-274", "Bohrium-278"}}, {108, new[]{"Hassium", "Hassium-263", "Hassium-264", "Hassium-265", "Hassium-266", "Hassium-267", "Hassium-268", "Hassium-269", "Hassium-270", "Hassium-271", "Hassium-273", "Hassium-275", "Hassium-278"}}, {109, new[]{"Meitnerium", "Meitnerium-266", "Meitnerium-268", "Meitnerium-270", "Meitnerium-274", "Meitnerium-275", "Meitnerium-276", "Meitnerium-277", "Meitnerium-282"}}, {110, new[]{"Darmstadtium", "Darmstadtium-267", "Darmstadtium-269", "Darmstadtium-270", "Darmstadtium-271", "Darmstadtium-273", "Darmstadtium-277", "Darmstadtium-278", "Darmstadtium-279", "Darmstadtium-280", "Darmstadtium-282"}}, {111, new[]{"Roentgenium", "Roentgenium-272", "Roentgenium-274", "Roentgenium-278", "Roentgenium-279", "Roentgenium-280", "Roentgenium-281", "Roentgenium-286"}}, {112, new[]{"Copernicium", "Copernicium-277", "Copernicium-281", "Copernicium-282", "Copernicium-283", "Copernicium-284", "Copernicium-286"}}, {113, new[]{"Nihonium", "Nihonium-278", "Nihonium-282", "Nihonium-283", "Nihonium-284", "Nihonium-285", "Nihonium-290"}}, {114, new[]{"Flerovium", "Flerovium-284", "Flerovium-285", "Flerovium-286", "Flerovium-287", "Flerovium-288", "Flerovium-290"}}, {115, new[]{"Moscovium", "Moscovium-287", "Moscovium-288", "Moscovium-289"}}, {116, new[]{"Livermorium", "Livermorium-290", "Livermorium-291", "Livermorium-292", "Livermorium-294"}}, {117, new[]{"Tennessine", "Tennessine-293"}}, {118, new[]{"Oganesson"}}, 
    };
}
