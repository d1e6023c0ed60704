/*
 * Shows a timed pop-up for a newly discovered element, with its icon, its localized name and the
 * discovery count out of 118. Init must run first so the label fields are set. ShowPopUp fills the
 * labels and restarts the timer from transparent. Process, called each frame, fades the pop-up in
 * over the first half second, fades it out over the last 0.2 seconds and hides it once the display
 * time runs out.
 */
using Godot;
using Atomcraft;
using static Consts;

public partial class ElementDiscoveredPopUp : Control
{
    public TextureRect ElementIcon;
    public Label ElementDiscovered;
    public Label Description;
    public Label XofY;
    
    private float displayTime = 3.0f;
    private float timer = 0f;
    private bool isShowing = false;

    public ElementDiscoveredPopUp Init()
    {
        ElementIcon = GetNode<TextureRect>("ElementIcon");
        ElementDiscovered = GetNode<Label>("ElementDiscovered");
        Description = GetNode<Label>("Description");
        XofY = GetNode<Label>("XofY");
        return this;
    }
    
    public void ShowPopUp(short materialTypeId)
    {
        isShowing = true;
        timer = 0f;
        Visible = true;
        
        Modulate = TRANSPARENT_WHITE;

        ElementDiscovered.Text = Tr("ELEMENT_DISCOVERED");
        ElementIcon.Texture = Elements.GetElementIcon(materialTypeId);
        
        // Maps the material's name to an atomic number and back to an element name, whose material
        // supplies the localized text.
        int atomicNumber = Atoms.ElementNameToAtomicNumber[materialTypeId.ToMaterial().Name];
        string elementName = Atoms.AtomicNumberToElementName[atomicNumber];
        Description.Text = Tr(elementName.ToMaterial().GetLocalizedNameWithBackup());
        
        XofY.Text = $"{Game.LocalPlayerSaveData.ElementDiscovery.Count} / 118";
    }

    public void Process(float delta)
    {
        if (Input.IsActionJustPressed("UI_ACCEPT"))
        {
            // Pressing accept jumps the timer to the start of the fade-out, so the pop-up closes
            // about 0.2 seconds later.
            timer = displayTime - 0.2f;
            return;
        }
        if (isShowing)
        {
            timer += delta;
            
            // Fade in & out
            if (timer < 0.5f)
            {
                float alpha = timer / 0.5f;
                Modulate = new Color(1, 1, 1, alpha);
            }
            else if (timer > displayTime - 0.2f)
            {
                float alpha = (displayTime - timer) / 0.2f;
                Modulate = new Color(1, 1, 1, alpha);
            }
            
            // Hide after display time
            if (timer >= displayTime)
            {
                HidePopUp();
            }
        }
    }

    public void HidePopUp()
    {
        isShowing = false;
        Visible = false;
    }
}
