/*
 * Lets the player pick up to three ingredient materials, cook a recipe that matches them, and
 * watch a timed animation before the server is asked to grant the result. Init must run first: it
 * resolves the child nodes and builds the three ingredient pixels. ToggleIngredient edits the
 * selection and redraws the label and pixels. OnButtonCookPressed checks inventory room and a
 * recipe match, removes the ingredients locally and starts the cauldron dance. Process, called
 * each frame, chains three countdown phases (dance, result rise, result label), and only when the
 * last one ends does it send the recipe message and clear IsMidCooking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace Atomcraft;

public partial class CurrentRecipePanel : Control
{
    /// <summary>
    /// Caps the selection size and is also the number of InputPixel nodes that Init looks up and
    /// that UpdateIngredientPixels loops over.
    /// </summary>
    private const int MAX_INGREDIENTS = 3;

    private LocalizedLabel                  LabelTitle;
    private LocalizedLabel                  LabelCosts;
    private LocalizedLabel                  LabelButtonCook;
    private CookingFlames                   CookingFlames;
    private Button                          ButtonCook;
    private LocalizedLabel                  LabelCookingResult;
    private Control                         CookingResult;
    /// <summary>
    /// Captured once in Init, so the rise animation offsets from it and the end of the label phase
    /// can restore it.
    /// </summary>
    private Vector2                         CookingResultStartPosition;
    private TextureRect                     CookingResultTextureRect;
    private Control                         CauldronBG;
    private Control                         CauldronFG;

    private List<CookingIngredientPixel>    IngredientPixels;

    private const float                     DANCE_DURATION = 4f;
    /// <summary>
    /// Each remaining-time field doubles as a phase flag: a positive value means Process is running
    /// that phase, and zero or below means it is idle.
    /// </summary>
    private float                           CauldronDanceTimeRemaining;
    private RecipeType                      RecipeTypeInCauldron;
    private ToolType                        ResultToolType;
    /// <summary>
    /// True from the moment cooking starts until the label phase ends, so a second press anywhere
    /// in that window is refused.
    /// </summary>
    public  bool                            IsMidCooking        { get; private set; }

    private const float                     RESULT_RISE_DURATION = 1f;
    private float                           CookingResultRiseTimeRemaining;

    private const float                     RESULT_LABEL_DURATION = 2f;
    private float                           CookingResultLabelTimeRemaining;

    public int                              CurrentIngredientCount      => CurrentIngredientMaterialTypeIds.Count;
    /// <summary>
    /// Order matters, because entry i is drawn by IngredientPixels[i] and the list is passed as is
    /// to Recipes.GetMatch.
    /// </summary>
    public List<short>                      CurrentIngredientMaterialTypeIds { get; private set; }

    public CurrentRecipePanel Init()
    {
        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("COOKING_CURRENT_RECIPE");
        LabelCookingResult = GetNode<LocalizedLabel>("LabelCookingResult");
        LabelCookingResult.Hide();
        LabelCosts = GetNode<LocalizedLabel>("LabelCosts");

        CurrentIngredientMaterialTypeIds = new List<short>();
        Control ingredientNodes = GetNode<Control>("Ingredients");
        IngredientPixels = new List<CookingIngredientPixel>();
        // The scene nodes are numbered from 1, so i runs from 1 to 3 while the list indices run
        // from 0 to 2.
        for (int i = 1; i <= MAX_INGREDIENTS; i++)
        {
            IngredientPixels.Add(ingredientNodes.GetNode<CookingIngredientPixel>($"InputPixel{i}").Init());
        }

        CookingResult = GetNode<Control>("CookingResult");
        CookingResult.Hide();
        CookingResultTextureRect = CookingResult.GetNode<TextureRect>("CookingResultTextureRect");
        CookingResultStartPosition = CookingResult.Position;
        CookingFlames = GetNode<CookingFlames>("CookingFlames").Init();

        CauldronBG = GetNode<Control>("CauldronBG");
        CauldronFG = GetNode<Control>("CauldronFG");

        ButtonCook = GetNode<Button>("ButtonCook");
        ButtonCook.Pressed += OnButtonCookPressed;
        LabelButtonCook = ButtonCook.GetNode<LocalizedLabel>("Label").Init("COOKING_BUTTON");
        // With the selection still empty, this blanks the cost label and hides every pixel.
        Refresh();

        return this;
    }

    private void OnButtonCookPressed()
    {
        if (IsMidCooking)
        {
            GD.Print("Already cooking, can't start another cooking action");
            return;
        }

        // Checked before anything is consumed, so a full inventory leaves both the materials and
        // the selection untouched.
        if (!Game.LocalPlayerSnapshot.IsThereRoomForEquipment())
        {
            // Can't add tool result to inventory
            return;
        }

        if (CurrentIngredientMaterialTypeIds.Count == 0)
        {
            return;
        }
        
        // A null result means no recipe fits, and the selection is kept so the player can adjust
        // it.
        RecipeType recipe = Recipes.GetMatch(CurrentIngredientMaterialTypeIds);
        if (recipe == null)
        {
            return;
        }

        IsMidCooking = true;
        // Takes one of each selected material from the local snapshot. The selection cannot hold
        // duplicates, because ToggleIngredient removes an id that is already present.
        foreach (short i in CurrentIngredientMaterialTypeIds)
        {
            Game.LocalPlayerSnapshot.Remove(i, 1);
        }
        CookingFlames.TurnOnFlamesStaggered();
        CurrentIngredientMaterialTypeIds.Clear();
        UpdateIngredientListLabel();
        UpdateIngredientPixels();

        StartCauldronDance(recipe);
    }

    // Animates the cauldron dancing to show we're cooking
    private void StartCauldronDance(RecipeType recipe)
    {
        RecipeTypeInCauldron = recipe;
        // Resolved now and kept in ResultToolType for the rise and label phases that follow the
        // dance.
        ResultToolType = Data.ToolTypes.Get(recipe.EquipmentTypeId);
        CauldronDanceTimeRemaining = DANCE_DURATION;
    }

    // Animates the tool being pulled from the cauldron with the ToolType serving as the result
    public void StartCookingResultRise(ToolType resultToolType)
    {
        CookingResultTextureRect.Texture = resultToolType.ToolbarIcon;
        CookingResult.Show();
        CookingResultRiseTimeRemaining = RESULT_RISE_DURATION;
    }

    // Animates the tool result label displaying the name of the result
    public void StartCookingResultLabel()
    {
        // The translation key is the tool's LocId in upper case.
        LabelCookingResult.Text = Tr(ResultToolType.LocId.ToUpper());
        LabelCookingResult.Scale = Vector2.One;
        LabelCookingResult.Show();
        CookingResultLabelTimeRemaining = RESULT_LABEL_DURATION;
    }

    // Returns true if successfully toggled, false otherwise
    public bool ToggleIngredient(short materialTypeId)
    {
        // A full selection can still drop one of its members; only adding a fourth, new id is
        // refused.
        if (CurrentIngredientMaterialTypeIds.Count >= MAX_INGREDIENTS && !CurrentIngredientMaterialTypeIds.Contains(materialTypeId))
        {
            return false;
        }

        if (CurrentIngredientMaterialTypeIds.Contains(materialTypeId))
        {
            CurrentIngredientMaterialTypeIds.Remove(materialTypeId);
        }
        else
        {
            CurrentIngredientMaterialTypeIds.Add(materialTypeId);
        }
        UpdateIngredientListLabel();
        UpdateIngredientPixels();
        
        return true;
    }
    
    // Updates the ingredient pixels that show up in the cauldron via showing a material or pulsing
    // Also will move pixels to stay centered depending on amount of them 
    private void UpdateIngredientPixels()
    {
        for (int i = 0; i < MAX_INGREDIENTS; i++)
        {
            // -1 marks an empty slot. Slots past the count are hidden, and only filled ones get a
            // material shown.
            short materialTypeId = i < CurrentIngredientMaterialTypeIds.Count ? CurrentIngredientMaterialTypeIds[i] : (short)-1;
            IngredientPixels[i].Visible = i < CurrentIngredientMaterialTypeIds.Count;
            if (materialTypeId != -1)
            {
                IngredientPixels[i].Show(materialTypeId);
            }
        }
        // Pixels are spaced 80 units apart and centred on x = 0: three sit at -80, 0 and 80, two
        // at -40 and 40, and one at 0. Y keeps each pixel's current value. With zero ingredients
        // no target changes; the pixels are only hidden.
        if (CurrentIngredientMaterialTypeIds.Count == 3)
        {
            IngredientPixels[0].SetTargetPosition(new Vector2(-80f, IngredientPixels[0].Position.Y));
            IngredientPixels[1].SetTargetPosition(new Vector2(0f, IngredientPixels[1].Position.Y));
            IngredientPixels[2].SetTargetPosition(new Vector2(80f, IngredientPixels[2].Position.Y));
        }
        else if (CurrentIngredientMaterialTypeIds.Count == 2)
        {
            IngredientPixels[0].SetTargetPosition(new Vector2(-40f, IngredientPixels[0].Position.Y));
            IngredientPixels[1].SetTargetPosition(new Vector2(40f, IngredientPixels[1].Position.Y));
        }
        else if (CurrentIngredientMaterialTypeIds.Count == 1)
        {
            IngredientPixels[0].SetTargetPosition(new Vector2(0f, IngredientPixels[0].Position.Y));
        }
    }

    // Updates the label that shows the ingredient names in the cauldron in a newline separated list
    private void UpdateIngredientListLabel()
    {
        LabelCosts.Text = String.Join("\n", CurrentIngredientMaterialTypeIds.ConvertAll(id => id.ToMaterial().GetLocalizedNameWithBackup()));
    }

    public void OnOpen()
    {
    }

    /// <summary>
    /// Forwards the change to each label so its text is translated again.
    /// </summary>
    public void OnLocalizationChanged()
    {
        LabelTitle.OnLocalizationChanged();
        LabelCosts.OnLocalizationChanged();
        LabelButtonCook.OnLocalizationChanged();
        LabelCookingResult.OnLocalizationChanged();
    }

    // Refreshes the ingredient list and pixels
    public void Refresh()
    {
        UpdateIngredientListLabel();
        UpdateIngredientPixels();
    }

    /// <summary>
    /// Drives every animation here; delta is the frame time, which the durations treat as seconds.
    /// </summary>
    public void Process(float delta)
    {
        CookingFlames.Process(delta);
        if (CauldronDanceTimeRemaining > 0f)
        {
            CauldronDanceTimeRemaining -= delta;
            // Elapsed fraction × 10π gives five full sine cycles over the 4 seconds, with an
            // amplitude of 0.2 radians. For example, at 0.4 s elapsed the fraction is 0.1, sin(π)
            // = 0, and the cauldron is upright.
            float rotation = Mathf.Sin((DANCE_DURATION - CauldronDanceTimeRemaining) / DANCE_DURATION * Mathf.Pi * 10f) * 0.2f;
            CauldronBG.Rotation = rotation;
            CauldronFG.Rotation = rotation;
            // The last frame's sine value is generally not zero, so both layers are reset to
            // upright before the result starts rising.
            if (CauldronDanceTimeRemaining <= 0f)
            {
                CauldronBG.Rotation = 0f;
                CauldronFG.Rotation = 0f;
                CookingFlames.TurnOffAllFlames();
                StartCookingResultRise(ResultToolType);
            }
        }
        // Pixels are updated every frame, whatever the phase, so their moves toward their target
        // positions keep running.
        foreach (CookingIngredientPixel pixel in IngredientPixels)
        {
            pixel.Process(delta);
        }
        if (CookingResultRiseTimeRemaining > 0f)
        {
            CookingResultRiseTimeRemaining -= delta;
            // An ease-out: the sine of progress × π/2 goes from 0 to 1, fast at first and then
            // slowing, over a total rise of 200 units upward. With 0.5 s remaining, t = sin(π/4) ≈
            // 0.707, or about 141 units.
            float t = Mathf.Sin((1f - CookingResultRiseTimeRemaining / RESULT_RISE_DURATION) * Mathf.Pi * 0.5f);
            CookingResult.Position = new Vector2(CookingResultStartPosition.X, CookingResultStartPosition.Y - t * 200f);
            if (CookingResultRiseTimeRemaining <= 0f)
            {
                // Time to show the name of the result after rising in animation is finished
                CookingResultRiseTimeRemaining = 0f;
                StartCookingResultLabel();
            }
        }
        if (CookingResultLabelTimeRemaining > 0f)
        {
            CookingResultLabelTimeRemaining -= delta;
            // Progress runs from 0 to 1 over 2 s, giving one full sine cycle, so the scale pulses
            // between 0.9 and 1.1 and ends at 1.
            float t = 1f - (CookingResultLabelTimeRemaining / RESULT_LABEL_DURATION);
            float scale = 1f + Mathf.Sin(t * Mathf.Pi * 2f) * 0.1f;
            LabelCookingResult.Scale = new Vector2(scale, scale);
            if (CookingResultLabelTimeRemaining <= 0f)
            {
                // Time to end the result animation after the period after the lifting in animation is finished. Hide labels and move parts back to default position
                CookingResultLabelTimeRemaining = 0f;
                LabelCookingResult.Hide();
                LabelCookingResult.Scale = Vector2.One;
                CookingResult.Position = CookingResultStartPosition;
                CookingResult.Hide();
                
                // Tell server to add the tool equipped to inventory
                ClientMsg_Recipe.SendMessage(RecipeTypeInCauldron.Name, Avatars.LocalAvatar.PlayerId, Simulation.CurrentState.Tick);
                
                // Clear up some stale data
                RecipeTypeInCauldron = null;
                // Both fields were set in StartCauldronDance and are only read during a cooking
                // sequence.
                ResultToolType = null;
                // Cleared last, after the message is sent, so a new cook cannot begin while this
                // result is still pending.
                IsMidCooking = false;
            }
        }
    }
}
