/*
 * A spaceship navigation page that draws a rotating solar system, lets the player pick a planet,
 * shows that planet's picture and name, reveals its description one character at a time, and gives
 * a fuel cost based on distance before launching. Init caches the child nodes and connects the
 * button signals. It must run before OnOpen, SetSelectedPlanet or Process, because they all use
 * those cached fields. SetSelectedPlanet fills in the details and starts the text reveal. Process
 * then redraws the route line and fuel cost every frame and advances the reveal. A read-out sound
 * plays while the text appears and is stopped when the reveal ends, when a new reveal starts or
 * when the page closes.
 */
using Godot;

namespace Atomcraft;


public partial class SpaceshipNavigation : UIPage
{
    public override PageId ID => PageId.SpaceshipNavigation;

    /// <summary>
    /// A value of -1 means no planet has been picked yet, and OnOpen replaces it with 0 on the
    /// first open. GetSelectedPlanet uses this value directly as an index, so Process needs a
    /// selection to have been made first.
    /// </summary>
    public int SelectedPlanetIndex { get; private set; } = -1;

    private Sun Sun;
    private TextureButton TextureButtonClose;

    private TextureRect Planet;
    private Label LabelPlanetName;
    private Label LabelPlanetDescription;
    private Label LabelPlanetRocketFuelCost;
    private Label LabelPlanetRocketFuelCostNumber;
    private Line2D Line2D;
    private TextureButton TextureButtonBlastOff;
    private Label LabelBlastOff;

    private string PlanetDescriptionText;
    private int PlanetDescriptionTextIndex;
    private const float PLANET_DESCRIPTION_TEXT_SPEED = 0.01f;
    /// <summary>
    /// This starting value is never read, because the reveal flag starts as true and
    /// StartReadingInPlanetDescriptionText resets the timer before any countdown.
    /// </summary>
    private float PlanetDescriptionCharacterTimeRemaining = 0.05f;
    private bool IsPlanetDescriptionTextFinished = true;
    private AudioStreamPlayer2D ReadOutLineAudioPlayer;




    public override UIPage Init()
    {
        Sun = GetNode<Sun>("Sun");
        Sun.Init();


        var planetInfoScreen = GetNode<TextureRect>("PlanetInfoScreen");
        Planet = planetInfoScreen.GetNode<TextureRect>("Planet");





        var planetDetailsScreen = GetNode<TextureRect>("PlanetDetailsScreen");
        LabelPlanetName = planetDetailsScreen.GetNode<Label>("LabelPlanetName");
        LabelPlanetDescription = planetDetailsScreen.GetNode<Label>("LabelPlanetDescription");
        LabelPlanetRocketFuelCost = planetDetailsScreen.GetNode<Label>("LabelPlanetRocketFuelCost");
        LabelPlanetRocketFuelCostNumber = planetDetailsScreen.GetNode<Label>("LabelPlanetRocketFuelCostNumber");

        TextureButtonBlastOff = planetDetailsScreen.GetNode<TextureButton>("TextureButtonBlastOff");
        TextureButtonBlastOff.Connect(TextureButton.SignalName.Pressed, new Callable(this, nameof(OnButtonBlastOffPressed)));
        LabelBlastOff = TextureButtonBlastOff.GetNode<Label>("LabelBlastOff");


        Line2D = GetNode<Line2D>("Line2D");
        // The line stays hidden until Process finds that the selected planet differs from the
        // current one.
        Line2D.Visible = false;



        TextureButtonClose = GetNode<TextureButton>("TextureButtonClose");
        TextureButtonClose.Connect(TextureButton.SignalName.Pressed, new Callable(this, nameof(OnButtonClosePressed)));






        return this;
    }


    public void OnButtonBlastOffPressed()
    {
        // The game is saved before the upcoming planet is set and the page switches to gameplay.
        FileManager.SaveGame(Simulation.CurrentState);

        // Take off.
        Game.UpcomingPlanetID = SelectedPlanetIndex;
        Game.UI.SetUIPage(PageId.Gameplay);
        Game.World.Spaceship.TakeOff();
    }



    public void SetSelectedPlanet(int planetIndex)
    {
        // Picking the same planet again returns early, so the text reveal, the animations and the
        // chime are not restarted.
        if (SelectedPlanetIndex == planetIndex)
        {
            // No change.
            return;
        }

        SelectedPlanetIndex = planetIndex;

        // The same index chooses both the planet's data here and its orbit node in Sun.Planets.
        var planet = PlanetTypes.Get(SelectedPlanetIndex);
        Planet.Texture = planet.SpaceshipScreenTexture;
        LabelPlanetName.Text = planet.SpaceshipScreenText;

        StartReadingInPlanetDescriptionText(planet.SpaceshipScreenDescription);

        LabelPlanetRocketFuelCostNumber.Text = $"{GetRocketFuelCost()}";

        // Start the selection animation.
        for (int i = 0; i < Sun.Planets.Count; i++)
        {
            var planetOrbit = Sun.Planets[i];
            // Only the planet at the selected index gets true, and every other planet gets false.
            planetOrbit.PlaySelectionAnimation(i == SelectedPlanetIndex);
        }

        Audio.Play(AudioCueTypes.UI_CHIME);
    }

    private void StartReadingInPlanetDescriptionText(string text)
    {
        PlanetDescriptionText = text;
        LabelPlanetDescription.Text = "";
        IsPlanetDescriptionTextFinished = false;
        PlanetDescriptionTextIndex = 0;
        // The first character appears after one full interval.
        PlanetDescriptionCharacterTimeRemaining = PLANET_DESCRIPTION_TEXT_SPEED;

        // Any earlier read-out is stopped first, so two read-out sounds never overlap.
        ResetAudioPlayer();
        ReadOutLineAudioPlayer = Audio.Play(AudioCueTypes.READ_OUT_LINE);
    }

    private void ResetAudioPlayer()
    {
        if (ReadOutLineAudioPlayer != null)
        {
            ReadOutLineAudioPlayer.Stop();
            // Clearing the reference makes any repeated call do nothing.
            ReadOutLineAudioPlayer = null;
        }
    }



    public void OnButtonClosePressed()
    {
        Game.UI.SetUIPage(PageId.SpaceshipInterior);
    }


    public override void OnOpen()
    {
        Audio.Play(AudioCueTypes.COMMUNICATION);

        if (SelectedPlanetIndex == -1)
        {
            // Default
            SetSelectedPlanet(0);
        }
    }
    public override void OnClose()
    {
        // This only stops the sound, so an unfinished reveal carries on the next time Process
        // runs.
        ResetAudioPlayer();
    }

    public override void OnLocalizationChanged()
    {

    }



    private int GetRocketFuelCost()
    {
        var currentPlanet = GetCurrentPlanet();
        var selectedPlanet = GetSelectedPlanet();

        var distancePixels = currentPlanet.GlobalPosition.DistanceTo(selectedPlanet.GlobalPosition);
        // The cost is the distance divided by 0.1, rounded up. For example, a distance of 0.25
        // gives 2.5, which rounds up to 3, and a distance of 0 gives 0.
        var numberOfHops = Mathf.CeilToInt(distancePixels / 0.1f); // Hardcoded hop distance.
        return numberOfHops;
    }


    public override void Process(float delta)
    {
        // Sun slowly rotates.
        Sun.Process(delta);

        // Planet Details.
        var currentPlanet = GetCurrentPlanet();
        var selectedPlanet = GetSelectedPlanet();
        // The planets are compared by reference, so the line shows only when they are different
        // node instances.
        if (currentPlanet != selectedPlanet)
        {
            Line2D.SetPointPosition(0, currentPlanet.GlobalPosition);
            Line2D.SetPointPosition(1, selectedPlanet.GlobalPosition);
            Line2D.Visible = true;
            // The cost is worked out again every frame because the rotating sun keeps moving the
            // planets' global positions.
            LabelPlanetRocketFuelCostNumber.Text = $"{GetRocketFuelCost()}";
        }
        else
        {
            // Current planet.
            Line2D.Visible = false;
        }

        // Planet Details Text.
        if (!IsPlanetDescriptionTextFinished)
        {
            PlanetDescriptionCharacterTimeRemaining -= delta;
            // At most one character is added per frame. At 60 frames per second, with a delta of
            // about 0.0167, the reveal runs at the frame rate rather than at the 0.01 interval.
            if (PlanetDescriptionCharacterTimeRemaining <= 0)
            {
                PlanetDescriptionCharacterTimeRemaining = PLANET_DESCRIPTION_TEXT_SPEED;
                ReadNextCharacter();
            }
        }
    }

    private void ReadNextCharacter()
    {
        // The call that comes after the last character marks the reveal finished and stops the
        // read-out.
        if (PlanetDescriptionTextIndex < PlanetDescriptionText.Length)
        {
            LabelPlanetDescription.Text += PlanetDescriptionText[PlanetDescriptionTextIndex];
            PlanetDescriptionTextIndex++;
        }
        else
        {
            IsPlanetDescriptionTextFinished = true;
            ResetAudioPlayer();
        }
    }




    private Planet GetCurrentPlanet()
    {
        var planetID = Game.GetCurrentPlanetID();
        // The planet ID from Game is used directly as an index into Sun.Planets.
        return Sun.Planets[planetID];
    }

    private Planet GetSelectedPlanet()
    {
        var planetID = SelectedPlanetIndex;
        return Sun.Planets[planetID];
    }
}
