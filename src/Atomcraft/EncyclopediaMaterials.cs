/*
 * An encyclopedia page that lists planet types and materials in fixed slots. Init gathers the four
 * planet nodes, the 32 material nodes and the labels, and must run before OnOpen, which uses those
 * lists. OnOpen marks the current planet, places the material selector and fills both slot grids;
 * SetPlanetEntries and SetMaterialEntries show id i in slot i and hide the rest.
 * OnMaterialSelected stores the chosen id, which RefreshMaterialSelector reads to move the
 * highlight, and shows that material's text.
 */
using System.Collections.Generic;
using Godot;


namespace Atomcraft;

public partial class EncyclopediaMaterials : EncyclopediaPage
{
    /// <summary>
    /// Defaults to the Solids page; SetEncyclopediaPageId can reassign it.
    /// </summary>
    public override EncyclopediaPageId ID { get; set; } = EncyclopediaPageId.Solids;
    private List<EncyclopediaPlanetType> PlanetEntries;

    public void SetEncyclopediaPageId(EncyclopediaPageId encyclopediaPageId)
    {
        ID = encyclopediaPageId;
    }
    
    public MaterialState MaterialState { get; private set; }
    private List<EncyclopediaMaterialType> MaterialEntries;
    /// <summary>
    /// -1 means nothing chosen yet; RefreshMaterialSelector then parks the highlight on the first
    /// slot.
    /// </summary>
    public int MaterialTypeID { get; private set; } = -1;

    ColorRect PlanetSelector;
    ColorRect MaterialSelector;
    Label LabelFormula;
    Label LabelName;
    Label LabelDescription;

    public void SetMaterialState(MaterialState materialState)
    {
        MaterialState = materialState;
    }

    private List<string> GetMaterialsForCurrentPlanet()
    {
        var _ = MaterialState;

        return new List<string>();
    }

    public void SetMaterialTypeID(int materialTypeID)
    {
        MaterialTypeID = materialTypeID;;
    }
    
    public override EncyclopediaPage Init()
    {
        PlanetEntries = new List<EncyclopediaPlanetType>();
        int planetEntriesCount = 4;
        for (int i = 0; i < planetEntriesCount; i++)
        {
            EncyclopediaPlanetType entry = GetNode<EncyclopediaPlanetType>($"PlanetType_{i}");
            entry.Init();
            PlanetEntries.Add(entry);
        }
        
        MaterialEntries = new List<EncyclopediaMaterialType>();
        // Node names run MaterialType_1 to MaterialType_32, so node n lands at list index n-1.
        for (int i = 1; i <= 32; i++)
        {
            EncyclopediaMaterialType entry = GetNode<EncyclopediaMaterialType>($"MaterialType_{i}");
            entry.Init();
            MaterialEntries.Add(entry);
        }
        
        PlanetSelector = GetNode<ColorRect>("PlanetSelector");
        MaterialSelector = GetNode<ColorRect>("MaterialSelector");
        LabelFormula = GetNode<Label>("PortraitScreen/LabelFormula");
        LabelName = GetNode<Label>("DetailsScreen/LabelName");
        LabelDescription = GetNode<Label>("DetailsScreen/LabelDescription");
        
        // Returns the page itself, letting the caller chain or store it.
        return this;
    }

    public override void OnOpen()
    {
        // Each planet slot i holds planet type i, so the loop below matches the slot index to
        // Encyclopedia.PlanetTypeID; an id outside 0..3 leaves the selector where it was.
        int[] vanillaPlanetTypes = { 0, 1, 2, 3 };
        
        for (int i = 0; i < vanillaPlanetTypes.Length; i++)
        {
            int currentPlanetType = vanillaPlanetTypes[i];
            // The -4,-4 offset puts the frame 4 px up and left of the entry, e.g. an entry at
            // (100,50) gives (96,46).
            if(currentPlanetType == Encyclopedia.PlanetTypeID) PlanetSelector.Position = PlanetEntries[i].Position + new Vector2(-4, -4);
        }
        
        RefreshMaterialSelector();
        SetPlanetEntries(vanillaPlanetTypes);
        RefreshMaterialEntries();
       
    }
    
    public override void OnClose()
    {
        
    }

    public void OnMaterialSelected(short materialTypeID)
    {
        BaseMaterial materialType = Materials.TryGetBaseMaterial(materialTypeID);
        
        // An unknown id is logged and leaves the stored selection and labels untouched.
        if(materialType is null)
        {
            GD.PrintErr($"{nameof(EncyclopediaMaterials)}->OnMaterialSelected: material with id {materialTypeID} does not exist");
            return;
        }

        SetMaterialTypeID(materialTypeID);
        RefreshMaterialSelector();

        LabelFormula.Text = materialType.Formula.ReplaceDigitsWithSubscript();
        LabelName.Text = materialType.Name;
        LabelDescription.Text = materialType.Description;
    }

    void RefreshMaterialSelector()
    {
        // With a selection, the highlight moves to every matching slot in turn, so the last match
        // wins and no match leaves it in place.
        for(int i = 0; i < MaterialEntries.Count; i++)
        {
            if (MaterialTypeID == -1)
            {
                MaterialSelector.Position = MaterialEntries[0].Position + new Vector2(-4, -4);
                return;
            }
                
            
            if (MaterialEntries[i].MaterialTypeID == MaterialTypeID)
            {
                MaterialSelector.Position = MaterialEntries[i].Position + new Vector2(-4, -4);
            }
        }
    }

    public void RefreshMaterialEntries()
    {
        List<short> materialTypeIDsToShow = new List<short>();
        var materialsInPlayerLocation = GetMaterialsForCurrentPlanet();
        foreach (var materialName in materialsInPlayerLocation)
        {
            short materialTypeId = Materials.ToMaterialTypeId(materialName);
            
            // Names with no material are logged and skipped, so the slots fill from the valid
            // names in order.
            if(Materials.Get(materialName) is null)
            {
                GD.PrintErr($"EncyclopediaSolids->OnOpen: materialType with id {materialName} does not exist");
                continue;
            }
            
            materialTypeIDsToShow.Add(materialTypeId);
        }
        SetMaterialEntries(materialTypeIDsToShow.ToArray());
    }

    public void SetPlanetEntries(int[] planetTypeIDs)
    {
        int count = PlanetEntries.Count;
        int planetTypeIDsLength = planetTypeIDs.Length;
        
        // Slots past the end of the id array or with an unknown planet type are hidden; e.g. ids
        // {0,1} leave slots 2 and 3 hidden.
        for (int i = 0; i < count; i++)
        {
            var entry = PlanetEntries[i];
            if (i >= planetTypeIDsLength)
            {
                entry.Visible = false;
                continue;
            }

            int planetTypeID = planetTypeIDs[i];
            var planetType = PlanetTypes.Get(planetTypeID);
            if(planetType is null)
            {
                GD.PrintErr($"EncyclopediaSolids->SetPlanetEntries: planetType with id {planetTypeIDs[i]} does not exist");
                entry.Visible = false;
                continue;
            }
            
            entry.SetPlanetType(planetTypeID);
            entry.Visible = true;
        }
    }
    
    public void SetMaterialEntries(short[] materialTypeIDs)
    {
        int count = MaterialEntries.Count;
        int materialTypeIDsLength = materialTypeIDs.Length;
        
        // Same slot rule as SetPlanetEntries: 5 ids fill slots 0 to 4 and hide the other 27, and
        // any unknown id hides its own slot.
        for (int i = 0; i < count; i++)
        {
            var entry = MaterialEntries[i];
            if (i >= materialTypeIDsLength)
            {
                entry.Visible = false;
                continue;
            }

            short materialTypeID = materialTypeIDs[i];
            if(Materials.TryGetBaseMaterial(materialTypeID) is null)
            {
                GD.PrintErr($"EncyclopediaSolids->SetMaterialEntries: materialType with id {materialTypeID} does not exist");
                entry.Visible = false;
                continue;
            }
            
            entry.SetMaterialType(materialTypeID);
            entry.Visible = true;
        }
    }

    public void Refresh()
    {
   
    }
    
    public override void Process(float delta)
    {
  
    }
}
