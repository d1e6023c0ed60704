/*
 * Plays the spaceship screen shown between planets, in one of two modes chosen when the page
 * opens. With an ending active it pauses the game server and runs a timed finale: one-shot Godot
 * timers started from the page bring in friendly ships (in two of the endings), the asteroid
 * strikes and a decision point, which then starts one of three ending scenes picked from how many
 * NPC ships were repaired. Otherwise a chain of timers steps State through growing the incoming
 * planet, typing out its description, holding it, and growing it past the screen under a flash to
 * white before landing and loading the planet. Process must run every frame for any of this to
 * animate. Init must run first, because it fills the static fields that the static fade setters
 * use.
 */
using Godot;

namespace Atomcraft
{
    public partial class InterplanetaryTravel : UIPage
    {
        // Constants
        private static readonly float FLASH_TO_WHITE_DURATION = 0.25f;

        /// <summary>
        /// Scale of the planet texture when it first appears; the planet grows to the middle scale
        /// over PLANET_SCALE_TO_MIDDLE_TIME, then to the end scale over PLANET_SCALE_TO_END_TIME.
        /// </summary>
        private static readonly Vector2 PLANET_STARTING_SCALE = new Vector2(0.01f, 0.01f);
        private static readonly Vector2 PLANET_MIDDLE_SCALE = new Vector2(3f, 3f);
        private static readonly Vector2 PLANET_END_SCALE = new Vector2(30f, 30f);

        public override PageId ID { get; } = PageId.InterplanetaryTravel;

        private TextureRect Background;
        private TextureRect Background_CrashLanding;
        private TextureRect IncomingPlanet;
        private TextCrawlWithSizeFitter TextCrawl;
        private Label LabelPlanetName;
        /// <summary>
        /// Static so the static SetFadeInDuration and SetFadeOutDuration can reach it; it is null
        /// until Init has run.
        /// </summary>
        private static Dimmer Dimmer;
        private TextureRect Flash;

        private EndingAsteroids Asteroids;
        private Ending_CrashLanding Ending_CrashLanding;
        private Ending_Space Ending_Space;
        private Ending_Party Ending_Party;
        /// <summary>
        /// Set in Init and exposed statically with private setters, so other code can read the
        /// ending actors without holding this page.
        /// </summary>
        public static EndingShip Spaceship { get; private set; }
        public static EndingFriendlyShips FriendlyShips { get; private set; }
        public static EndingElectricityHUD EndingElectricityHUD;
        public static EndingLaserOverlay EndingLaserOverlay;

        /// <summary>
        /// Drives the planet-approach switch in Process; None means no scaling or title work is
        /// done, which stays the case throughout the asteroid-field finale.
        /// </summary>
        private InterplanetaryTravelState State = InterplanetaryTravelState.None;

        /// <summary>
        /// Counts down from the current phase's length; Process turns it into the lerp weight for
        /// the planet's scale.
        /// </summary>
        private float PlanetScaleDurationRemaining = 0f;
        private string PlanetName = "";
        private string PlanetDescriptionText;
        private AudioStreamPlayer2D ReadOutLineAudioPlayer;
        private const float PLANET_DESCRIPTION_TIME_PER_CHARACTER = 0.075f;
        private float PlanetDescriptionTimeRemaining;
        /// <summary>
        /// True while no flash is running; OnFlashToWhiteTimerTimeout clears it and Process sets it
        /// again once the fade has run out.
        /// </summary>
        private bool IsFlashToWhiteFinished = true;
        private float FlashToWhiteDurationRemaining;
        /// <summary>
        /// Where the ship stood when the page opened; the decision point starts the crash
        /// trajectory from here, so it must be captured before the ship moves.
        /// </summary>
        private static Vector2 SpaceshipHomeGlobalPosition;

        private const float PLANET_SCALE_TO_MIDDLE_TIME = 2f;
        /// <summary>
        /// Length of the typing phase, PLANET_DESCRIPTION_TIME_PER_CHARACTER per character, set by
        /// StartReadingInPlanetDescriptionText and reused as the read-out timer's wait.
        /// </summary>
        private float PlanetReadOutTitleTime;
        private const float PLANET_SHOW_TITLE_TIME = 1f;
        private const float PLANET_SCALE_TO_END_TIME = 0.5f;

        /// <summary>
        /// Kept from GoToPlanet until OnPlanetScaleToEndTimerTimeout, which saves its BaseName for
        /// the planet about to load.
        /// </summary>
        private static PlanetType PlanetType;
        private Timer FriendlyShipsArriveTimer;
        private Timer AsteroidAttackTimer;
        private Timer DecisionPointTimer;
        public static EndingType EndingType { get; private set; }
        /// <summary>
        /// When set, replaces the ending that DetermineEndingType would pick from the save; null
        /// means the save decides.
        /// </summary>
        private static EndingType? OverrideEndingType = null;

        /// <summary>
        /// Looks up each child node by path, initializes it and stores it, mostly in static fields;
        /// the electricity HUD is found under the Spaceship node, so the ship must be fetched
        /// first. Returns this so the call can be chained.
        /// </summary>
        public override UIPage Init()
        {
            Background = GetNode<TextureRect>("Background");
            IncomingPlanet = GetNode<TextureRect>("IncomingPlanet");
            LabelPlanetName = GetNode<Label>("LabelPlanetName");
            Dimmer = GetNode<Dimmer>("Dimmer").Init();
            Flash = GetNode<TextureRect>("Flash");
            TextCrawl = GetNode<TextCrawlWithSizeFitter>("TextCrawl").Init();

            Spaceship = GetNode<EndingShip>("Spaceship");
            Spaceship.Init(0);

            FriendlyShips = GetNode<EndingFriendlyShips>("FriendlyShips");
            FriendlyShips.Init();

            Asteroids = GetNode<EndingAsteroids>("Asteroids");
            Asteroids.Init();

            Ending_CrashLanding = GetNode<Ending_CrashLanding>("Background_CrashLanding");
            Ending_CrashLanding.Init();

            Ending_Space = GetNode<Ending_Space>("Background_Space");
            Ending_Space.Init();

            Ending_Party = GetNode<Ending_Party>("Background_Party");
            Ending_Party.Init();

            EndingElectricityHUD = Spaceship.GetNode<EndingElectricityHUD>("EndingElectricityHUD").Init();
            EndingLaserOverlay = GetNode<EndingLaserOverlay>("LaserOverlay").Init();

            return this;
        }

        /// <summary>
        /// A triggered ending flies into the asteroid field; otherwise the ship travels to the
        /// chosen planet.
        /// </summary>
        public void OnOpen(int upcomingPlanetID)
        {
            if (EndingManager.IsEndingActive)
            {
                AsteroidField();
            }
            else
            {
                GoToPlanet(upcomingPlanetID);
            }
        }

        /// <summary>
        /// Calls the static Dimmer, so it works only after Init has run on some instance.
        /// </summary>
        public static void SetFadeInDuration(float duration)
        {
            Dimmer.FadeIn(duration);
        }

        public static void SetFadeOutDuration(float duration)
        {
            Dimmer.FadeOut(duration);
        }

        /// <summary>
        /// Read by AsteroidField, so it has to be set before the page opens to take effect; passing
        /// null goes back to the save-based choice.
        /// </summary>
        public static void SetOverrideEndingType(EndingType? endingType)
        {
            OverrideEndingType = endingType;
        }

        /// <summary>
        /// Sets up the whole finale at once: the ending is fixed, every actor is reset and the
        /// ending scenes hidden, and three one-shot timers start whose delays count from this call:
        /// 12 s for the friends (only for the two friendly endings), 24 s for the first asteroid
        /// and 36 s for the decision point.
        /// </summary>
        private void AsteroidField()
        {
            Dimmer.FadeIn(1f);
            Game.Server.SetPaused(true);
            // Fixed once here; every later callback branches on this stored value, so a change to
            // the save during the finale doesn't change the ending.
            EndingType = OverrideEndingType ?? DetermineEndingType();

            Asteroids.Reset();
            Spaceship.Reset();
            FriendlyShips.Reset();
            EndingElectricityHUD.Reset();

            Ending_CrashLanding.Hide();
            Ending_Space.Hide();
            Ending_Party.Hide();

            SpaceshipHomeGlobalPosition = Spaceship.GlobalPosition;
            var startingPos = SpaceshipHomeGlobalPosition;
            // Godot's Y axis points down, so this is 400 pixels below the home position; it is
            // passed first and home second, the reverse order from the crash trajectory at the
            // decision point.
            var endingPos = new Vector2(startingPos.X, startingPos.Y + 400);

            Spaceship.SetTrajectory(endingPos, startingPos, 6f);

            Flash.Visible = false;
            IncomingPlanet.Visible = false;
            LabelPlanetName.Text = "";

            Audio.StopMusic();
            Audio.Play(AudioCueTypes.MUSIC_ENDTHEME_PART1);

            TextCrawl.StartReadingInCrawlText(Tr("ENDING_ASTEROID_FIELD_INTRO"), 0.04f);

            // party & friendly ship finale
            if (EndingType == EndingType.EscapeWithFriends || EndingType == EndingType.Party)
            {
                FriendlyShipsArriveTimer = new Timer
                {
                    OneShot = true,
                    WaitTime = 12f
                };
                FriendlyShipsArriveTimer.Connect("timeout", new Callable(this, nameof(OnTimeForFriendlyShipsToJoin)));
                // A Godot timer only counts down once it is in the scene tree, so each timer is
                // added as a child before Start.
                AddChild(FriendlyShipsArriveTimer);
                FriendlyShipsArriveTimer.Start();
            }

            // set a timer to trigger the first asteroid strike
            AsteroidAttackTimer = new Timer
            {
                OneShot = true,
                WaitTime = 24f
            };
            AsteroidAttackTimer.Connect("timeout", new Callable(this, nameof(OnTimeForAsteroidAttack)));
            AddChild(AsteroidAttackTimer);
            AsteroidAttackTimer.Start();

            // set a timer for the ending type
            DecisionPointTimer = new Timer
            {
                OneShot = true,
                WaitTime = 36f
            };
            DecisionPointTimer.Connect("timeout", new Callable(this, nameof(OnTimeForDecisionPoint)));
            AddChild(DecisionPointTimer);
            DecisionPointTimer.Start();
        }

        /// <summary>
        /// Counts NPC states whose ship is repaired: eight or more gives Party, one to seven
        /// EscapeWithFriends, none CrashLanding. For example, three repaired ships give
        /// EscapeWithFriends.
        /// </summary>
        private EndingType DetermineEndingType()
        {
            int friendshipsToRescue = 0;
            foreach (SaveData_NPCState state in Game.SaveData_World.NPCStates)
            {
                if (state.IsShipRepaired)
                {
                    friendshipsToRescue++;
                }
            }

            return friendshipsToRescue >= 8
                ? EndingType.Party
                : friendshipsToRescue > 0 ? EndingType.EscapeWithFriends : EndingType.CrashLanding;
        }

        /// <summary>
        /// Fires 24 s into the finale: spawns one asteroid now and queues five more at 1, 2, 6, 9
        /// and 11 s after it, so strikes land at 24, 25, 26, 30, 33 and 35 s, the last flagged
        /// final, one second before the decision point at 36 s.
        /// </summary>
        private void OnTimeForAsteroidAttack()
        {
            Asteroids.SpawnAsteroid(1f, false);
            QueueAsteroidAttackTimer(1f, false);
            QueueAsteroidAttackTimer(2f, false);
            QueueAsteroidAttackTimer(6f, false);
            QueueAsteroidAttackTimer(9f, false);
            QueueAsteroidAttackTimer(11f, true);
            // The one-shot timer has done its job; QueueFree defers removal to the end of the
            // frame, so freeing it inside its own timeout is allowed.
            AsteroidAttackTimer.QueueFree();
        }

        private void QueueAsteroidAttackTimer(float waitTime, bool isFinalAsteroid)
        {
            var asteroidTimer = new Timer
            {
                OneShot = true,
                WaitTime = waitTime
            };
            AddChild(asteroidTimer);
            asteroidTimer.Start();
            // Subscribing after Start works because a timeout can't fire before a later frame; the
            // handler frees its own timer, so each queued strike cleans up after itself.
            asteroidTimer.Timeout += (() =>
            {
                Asteroids.SpawnAsteroid(1f, isFinalAsteroid);
                asteroidTimer.QueueFree();
            });
        }

        /// <summary>
        /// Branches on the ending fixed in AsteroidField. Each branch starts a text crawl, music
        /// and two one-shot timers: a 1 s fade-out that begins one second before the ending scene
        /// enters, at 11 s and 12 s for the crash and 23 s and 24 s for the other two, so the fade
        /// has finished just as the scene enters.
        /// </summary>
        private void OnTimeForDecisionPoint()
        {
            EndingElectricityHUD.Reset();

            if (EndingType == EndingType.CrashLanding)
            {
                Audio.Play(AudioCueTypes.MUSIC_ENDTHEME_PART2_CRASH);
                var startingPos = SpaceshipHomeGlobalPosition;
                // The crash trajectory runs from the home position to 600 pixels right and 400
                // down over 12 s, the same time as the wait before the crash scene enters.
                var endingPos = new Vector2(startingPos.X + 600, startingPos.Y + 400);
                Spaceship.SetTrajectory(startingPos, endingPos, 12f);

                TextCrawl.StartReadingInCrawlText(Tr("ENDING_CRASH_LANDING_PART_1"), 0.04f);
                var endingCrashLandingTimer = new Timer
                {
                    OneShot = true,
                    WaitTime = 12f
                };
                AddChild(endingCrashLandingTimer);
                endingCrashLandingTimer.Start();
                endingCrashLandingTimer.Timeout += (() =>
                {
                    Ending_CrashLanding.EnterScene();
                    endingCrashLandingTimer.QueueFree();
                });

                var fadeoutTimer = new Timer
                {
                    OneShot = true,
                    WaitTime = 11f
                };
                AddChild(fadeoutTimer);
                fadeoutTimer.Start();
                fadeoutTimer.Timeout += (() =>
                {
                    Dimmer.FadeOut(1f);
                    fadeoutTimer.QueueFree();
                });
            }
            else if (EndingType == EndingType.EscapeWithFriends)
            {
                TextCrawl.StartReadingInCrawlText(Tr("ENDING_ESCAPE_WITH_FRIENDS_PART_1"), 0.04f);
                Asteroids.PartOffscreen();
                Audio.Play(AudioCueTypes.MUSIC_ENDTHEME_PART2_ESCAPE);
                var endingSpaceTimer = new Timer
                {
                    OneShot = true,
                    WaitTime = 24f
                };
                AddChild(endingSpaceTimer);
                endingSpaceTimer.Start();
                endingSpaceTimer.Timeout += (() =>
                {
                    Ending_Space.EnterScene();
                    endingSpaceTimer.QueueFree();
                });

                var fadeoutTimer = new Timer
                {
                    OneShot = true,
                    WaitTime = 23f
                };
                AddChild(fadeoutTimer);
                fadeoutTimer.Start();
                fadeoutTimer.Timeout += (() =>
                {
                    Dimmer.FadeOut(1f);
                    fadeoutTimer.QueueFree();
                });
            }
            else if (EndingType == EndingType.Party)
            {
                Asteroids.PartOffscreen();
                Audio.Play(AudioCueTypes.MUSIC_ENDTHEME_PART2_ESCAPE);
                TextCrawl.StartReadingInCrawlText(Tr("ENDING_PARTY_PART_1"), 0.04f);
                var endingPartyTimer = new Timer
                {
                    OneShot = true,
                    WaitTime = 24f
                };
                AddChild(endingPartyTimer);
                endingPartyTimer.Start();
                endingPartyTimer.Timeout += (() =>
                {
                    Ending_Party.EnterScene();
                    endingPartyTimer.QueueFree();
                });

                var fadeoutTimer = new Timer
                {
                    OneShot = true,
                    WaitTime = 23f
                };
                AddChild(fadeoutTimer);
                fadeoutTimer.Start();
                fadeoutTimer.Timeout += (() =>
                {
                    Dimmer.FadeOut(1f);
                    fadeoutTimer.QueueFree();
                });
            }

            DecisionPointTimer.QueueFree();
        }

        /// <summary>
        /// Escape summons the indices the save reports for friendly ships; Party summons all eight
        /// indices, matching the eight repaired ships that Party needs.
        /// </summary>
        private void OnTimeForFriendlyShipsToJoin()
        {
            if (EndingType == EndingType.CrashLanding)
            {
                return;
            }
            else if (EndingType == EndingType.EscapeWithFriends)
            {
                TextCrawl.StartReadingInCrawlText(Tr("ENDING_FRIENDS_ARRIVE"), 0.04f);
                var friendIndices = Game.SaveData_World.GetIndicesOfFriendlyShips();
                FriendlyShips.Summon(friendIndices);
            }
            else if (EndingType == EndingType.Party)
            {
                TextCrawl.StartReadingInCrawlText(Tr("ENDING_FRIENDS_ARRIVE"), 0.04f);
                var allFriends = new int[8] { 0, 1, 2, 3, 4, 5, 6, 7 };
                FriendlyShips.Summon(allFriends);
            }

            FriendlyShipsArriveTimer.QueueFree();
        }

        /// <summary>
        /// Starts the first phase of the approach: the planet appears at its tiny starting scale,
        /// State is set to ScalingToMiddle for Process to grow it, and a 2 s timer hands over to
        /// OnPlanetScaleToMiddleTimerTimeout. The description typed out later is
        /// InterplanetaryTravelDescription, stored in PlanetName.
        /// </summary>
        private void GoToPlanet(int upcomingPlanetID)
        {
            // Init
            PlanetType = PlanetTypes.Get(upcomingPlanetID);
            PlanetName = PlanetType.InterplanetaryTravelDescription;

            // Captured here as well, so the field matches the current ship position in both modes.
            SpaceshipHomeGlobalPosition = Spaceship.GlobalPosition;
            Spaceship.Play("fly");
            // Clears leftovers from an earlier trip: the flash and the old planet name.
            Flash.Visible = false;
            IncomingPlanet.Visible = false;
            LabelPlanetName.Text = "";

            IncomingPlanet.Texture = PlanetTypes.Get(upcomingPlanetID).SpaceshipScreenTexture;
            IncomingPlanet.Scale = PLANET_STARTING_SCALE;
            IncomingPlanet.Visible = true;

            State = InterplanetaryTravelState.ScalingToMiddle;
            PlanetScaleDurationRemaining = PLANET_SCALE_TO_MIDDLE_TIME;

            var timerOnFinishStartScale = new Timer();
            timerOnFinishStartScale.OneShot = true;
            timerOnFinishStartScale.WaitTime = PLANET_SCALE_TO_MIDDLE_TIME;
            timerOnFinishStartScale.Connect("timeout",
                new Callable(this, nameof(OnPlanetScaleToMiddleTimerTimeout)));
            AddChild(timerOnFinishStartScale);
            timerOnFinishStartScale.Start();
        }

        public override void OnOpen()
        {
            // Not being used this time; custom OnOpen with args being called above
        }

        public override void OnClose() { }

        public override void OnLocalizationChanged() { }

        /// <summary>
        /// Runs the page each frame: the fades, the text crawl and the ending scene's actors, then the
        /// planet approach that GoToPlanet's timers step through (scaling, reading out the planet's
        /// name) and the flash to white.
        /// </summary>
        public override void Process(float delta)
        {
            Dimmer.Process(delta);
            TextCrawl.Process(delta);
            Spaceship.Process(delta);
            FriendlyShips.Process(delta);
            Asteroids.Process(delta);
            EndingElectricityHUD.Process(delta);
            EndingLaserOverlay.Process(delta);
            // An ending takes UI_ACCEPT to leave for the main menu once its text is read, so only the
            // one that has entered (shown itself) runs.
            if (Ending_CrashLanding.Visible) Ending_CrashLanding.Process(delta);
            if (Ending_Space.Visible) Ending_Space.Process(delta);
            if (Ending_Party.Visible) Ending_Party.Process(delta);

            switch (State)
            {
                // The lerp weight rises from 0 to 1 as the remaining time falls from 2 s to 0;
                // with 0.5 s left the weight is 0.75 and the scale 0.01 + 0.75 × 2.99 = 2.2525.
                // Clamping at 0 keeps the weight at 1 if a frame overshoots.
                case InterplanetaryTravelState.ScalingToMiddle:
                    PlanetScaleDurationRemaining -= delta;
                    IncomingPlanet.Scale = PLANET_STARTING_SCALE.Lerp(PLANET_MIDDLE_SCALE,
                        1f - Mathf.Max(PlanetScaleDurationRemaining, 0f) / PLANET_SCALE_TO_MIDDLE_TIME);
                    break;
                case InterplanetaryTravelState.ReadOutTitle:
                    // One more character every PLANET_DESCRIPTION_TIME_PER_CHARACTER seconds.
                    PlanetDescriptionTimeRemaining -= delta;
                    float timeReading = PlanetReadOutTitleTime - PlanetDescriptionTimeRemaining;
                    // Example: 0.3 s into reading gives 0.3 / 0.075 = 4 characters; Min keeps
                    // Substring inside the text once time runs past the end.
                    int characters = Mathf.Min(PlanetDescriptionText.Length, (int)(timeReading / PLANET_DESCRIPTION_TIME_PER_CHARACTER));
                    LabelPlanetName.Text = PlanetDescriptionText.Substring(0, characters);
                    // Stops the read-out sound as soon as the typing time is spent, even if the
                    // timer hasn't switched State yet.
                    if (PlanetDescriptionTimeRemaining <= 0) ResetAudioPlayer();
                    break;
                case InterplanetaryTravelState.ShowTitle:
                    // Shows the whole text in case the last typing frame fell short;
                    // ResetAudioPlayer does nothing after its first call because it nulls the
                    // player.
                    LabelPlanetName.Text = PlanetDescriptionText;
                    ResetAudioPlayer();
                    break;
                case InterplanetaryTravelState.ScalingToEnd:
                    PlanetScaleDurationRemaining -= delta;
                    IncomingPlanet.Scale = PLANET_MIDDLE_SCALE.Lerp(PLANET_END_SCALE,
                        1f - Mathf.Max(PlanetScaleDurationRemaining, 0f) / PLANET_SCALE_TO_END_TIME);
                    break;
            }

            if (!IsFlashToWhiteFinished)
            {
                FlashToWhiteDurationRemaining -= delta;
                // Alpha rises from 0 to 1 over the flash; with 0.1 s left it is 1 − 0.1 / 0.25 =
                // 0.6.
                float alpha = 1f - Mathf.Max(FlashToWhiteDurationRemaining, 0f) / FLASH_TO_WHITE_DURATION;
                Flash.Modulate = new Color(1, 1, 1, alpha);
                IsFlashToWhiteFinished = FlashToWhiteDurationRemaining <= 0;
            }
        }

        /// <summary>
        /// Snaps the scale to the exact middle value, since Process's last frame may have stopped
        /// short, then starts typing; StartReadingInPlanetDescriptionText must run before the timer
        /// reads PlanetReadOutTitleTime. For a 20-character name that time is 1.5 s.
        /// </summary>
        public void OnPlanetScaleToMiddleTimerTimeout()
        {
            State = InterplanetaryTravelState.ReadOutTitle;
            IncomingPlanet.Scale = PLANET_MIDDLE_SCALE;
            StartReadingInPlanetDescriptionText(PlanetName);

            var timerOnFinishReadOutTitle = new Timer();
            timerOnFinishReadOutTitle.OneShot = true;
            timerOnFinishReadOutTitle.WaitTime = PlanetReadOutTitleTime; // See StartReadingInPlanetDescriptionText
            timerOnFinishReadOutTitle.Connect("timeout", new Callable(this, nameof(OnPlanetReadOutTitleTimerTimeout)));
            AddChild(timerOnFinishReadOutTitle);
            timerOnFinishReadOutTitle.Start();
        }

        /// <summary>
        /// Holds the full title for PLANET_SHOW_TITLE_TIME, 1 s, before the final scale-up.
        /// </summary>
        public void OnPlanetReadOutTitleTimerTimeout()
        {
            State = InterplanetaryTravelState.ShowTitle;

            var timerOnFinishShowTitle = new Timer();
            timerOnFinishShowTitle.OneShot = true;
            timerOnFinishShowTitle.WaitTime = PLANET_SHOW_TITLE_TIME;
            timerOnFinishShowTitle.Connect("timeout", new Callable(this, nameof(OnPlanetShowTitleTimerTimeout)));
            AddChild(timerOnFinishShowTitle);
            timerOnFinishShowTitle.Start();
        }

        /// <summary>
        /// Starts two timers together: the 0.5 s scale to the end and, 0.5 − 0.25 = 0.25 s in, the
        /// flash, so the screen turns fully white at the same moment the planet reaches its end
        /// scale.
        /// </summary>
        public void OnPlanetShowTitleTimerTimeout()
        {
            State = InterplanetaryTravelState.ScalingToEnd;
            PlanetScaleDurationRemaining = PLANET_SCALE_TO_END_TIME;

            var timerOnFinishScalingToEnd = new Timer();
            timerOnFinishScalingToEnd.OneShot = true;
            timerOnFinishScalingToEnd.WaitTime = PLANET_SCALE_TO_END_TIME;
            timerOnFinishScalingToEnd.Connect("timeout",
                new Callable(this, nameof(OnPlanetScaleToEndTimerTimeout)));
            AddChild(timerOnFinishScalingToEnd);
            timerOnFinishScalingToEnd.Start();

            var timerOnFlashToWhiteStart = new Timer();
            timerOnFlashToWhiteStart.OneShot = true;
            timerOnFlashToWhiteStart.WaitTime = PLANET_SCALE_TO_END_TIME - FLASH_TO_WHITE_DURATION;
            timerOnFlashToWhiteStart.Connect("timeout", new Callable(this, nameof(OnFlashToWhiteTimerTimeout)));
            AddChild(timerOnFlashToWhiteStart);
            timerOnFlashToWhiteStart.Start(); // The 'OnTimeout' logic will set it visible
        }

        /// <summary>
        /// Ends the trip: clears State so Process stops scaling, lands the world's ship, moves the
        /// local avatar to the ship's target position (Value requires that position to be set),
        /// switches to the gameplay page and loads or creates the planet named by the saved base
        /// name.
        /// </summary>
        public void OnPlanetScaleToEndTimerTimeout()
        {
            State = InterplanetaryTravelState.None;
            IncomingPlanet.Scale = PLANET_END_SCALE;
            Game.World.Spaceship.Land();
            Avatars.LocalAvatar.GlobalPosition = Game.World.Spaceship.TargetGlobalPosition.Value;

            Game.UI.SetUIPage(PageId.Gameplay);
            Game.SaveData_World.PlanetTypeBaseName = PlanetType.BaseName;
            FileManager.LoadOrCreatePlanet(Game.SaveData_World, Simulation.CurrentState);
        }

        /// <summary>
        /// Starts fully transparent; Process raises the alpha each frame until
        /// IsFlashToWhiteFinished is set again.
        /// </summary>
        public void OnFlashToWhiteTimerTimeout()
        {
            Flash.Visible = true;
            Flash.Modulate = new Color(1, 1, 1, 0f);
            FlashToWhiteDurationRemaining = FLASH_TO_WHITE_DURATION;
            IsFlashToWhiteFinished = false;
        }

        private void StartReadingInPlanetDescriptionText(string text)
        {
            PlanetDescriptionText = text;
            LabelPlanetName.Text = "";
            LabelPlanetName.Visible = true;
            // The typing time is taken from PlanetName's length, which matches the text here
            // because the only caller passes PlanetName.
            PlanetReadOutTitleTime = (PLANET_DESCRIPTION_TIME_PER_CHARACTER * PlanetName.Length);
            PlanetDescriptionTimeRemaining = PlanetReadOutTitleTime;
            
            // Any sound still playing is stopped before a new read-out sound starts, so only one
            // is kept in ReadOutLineAudioPlayer.
            ResetAudioPlayer();
            ReadOutLineAudioPlayer = Audio.Play(AudioCueTypes.READ_OUT_LINE, true);
        }

        /// <summary>
        /// Stops and forgets the read-out player; the null check lets it be called every frame and
        /// more than once.
        /// </summary>
        private void ResetAudioPlayer()
        {
            if (ReadOutLineAudioPlayer != null)
            {
                ReadOutLineAudioPlayer.Stop();
                ReadOutLineAudioPlayer = null;
            }
        }
    }
}
