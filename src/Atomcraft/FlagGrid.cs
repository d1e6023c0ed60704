/*
 * Builds a grid of locale flag buttons, switches the game's locale when asked, and marks the
 * active locale by moving an outline image over its flag. Init must run first, because it resolves
 * the child nodes and maps each locale code to its button. After that, the owner calls Process
 * each frame to refresh the locale label, track which flag is hovered and pass the elapsed time to
 * every button.
 */
using Godot;

namespace Atomcraft
{
    public partial class FlagGrid : Control
    {
        /// <summary>
        /// Maps locale codes to buttons in both directions. Process iterates the button side, and
        /// the highlight looks buttons up by code.
        /// </summary>
        private BidirectionalDictionary<string, LocaleButton> LocaleToFlag = [];

        private GridContainer GridContainer;
        private TextureRect FlagOutline;
        private LocalizedLabel LabelLocale;

        public FlagGrid Init()
        {
            FlagOutline = GetNode<TextureRect>("FlagOutline");
            LabelLocale = GetNode<LocalizedLabel>("LabelLocale");
            GridContainer = GetNode<GridContainer>("GridContainer");

            AddLocaleButton("Chinese_Simplified", "cmn");
            AddLocaleButton("Chinese_Traditional", "zh_TW");
            AddLocaleButton("Brazilian", "br");
            AddLocaleButton("Czech", "cs");
            AddLocaleButton("Danish", "da");
            AddLocaleButton("Dutch", "nl");
            AddLocaleButton("English", "en");
            AddLocaleButton("French", "fr");
            AddLocaleButton("Spanish", "es");
            AddLocaleButton("Finnish", "fi");
            AddLocaleButton("German", "de");
            AddLocaleButton("Greek", "el");
            AddLocaleButton("Hungarian", "hu");
            AddLocaleButton("Indonesian", "id");
            AddLocaleButton("Italian", "it");
            AddLocaleButton("Japanese", "ja");
            AddLocaleButton("Korean", "ko");
            AddLocaleButton("LatinAmerican", "la");
            AddLocaleButton("Norwegian", "nb");
            AddLocaleButton("Polish", "pl");
            AddLocaleButton("Portuguese", "pt");
            AddLocaleButton("Romanian", "ro");
            AddLocaleButton("Russian", "ru");
            AddLocaleButton("Swedish", "sv");
            AddLocaleButton("Thai", "th");
            AddLocaleButton("Turkish", "tr");
            AddLocaleButton("Ukrainian", "uk");
            AddLocaleButton("Vietnamese", "vi");

            GridContainer.QueueSort();

            // The highlight is deferred by awaits, so Init returns before the outline has moved.
            SetHighlightOnCurrentLocale();

            return this;
        }

        /// <summary>
        /// The node name must match a child of GridContainer. The button receives its locale code
        /// before it is registered under that code.
        /// </summary>
        private void AddLocaleButton(string nodeName, string localeCode)
        {
            LocaleButton localeButton = GridContainer.GetNode<LocaleButton>(nodeName);
            localeButton.Init(localeCode);
            LocaleToFlag.Add(localeCode, localeButton);
        }

        /// <summary>
        /// Changes the locale through LocalizationMenu, then moves the outline to the newly active
        /// flag.
        /// </summary>
        public void SetLocale(string localeCode)
        {
            LocalizationMenu.ChangeLocalization(localeCode);
            SetHighlightOnCurrentLocale();
        }

        public void OnOpen()
        {
            SetHighlightOnCurrentLocale();
        }

        /// <summary>
        /// Waits two frames, then forces a sort and waits for it to finish, so the button's
        /// GlobalPosition matches its final place in the grid before the outline is moved.
        /// </summary>
        private async void SetHighlightOnCurrentLocale()
        {
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
            await ToSignal(GetTree(), SceneTree.SignalName.ProcessFrame);
            GridContainer.QueueSort();
            await ToSignal(GridContainer, Container.SignalName.SortChildren);

            string locale = TranslationServer.GetLocale();
            // A locale with no flag registered in Init falls back to the English flag.
            if (!LocaleToFlag.TryGetValue(locale, out LocaleButton localeButton)) localeButton = LocaleToFlag.Get("en");
            // A fixed offset of 60 left and 48 up places the outline relative to the button's
            // origin.
            Vector2 globalPos = localeButton.GlobalPosition + new Vector2(-60, -48);
            FlagOutline.GlobalPosition = globalPos;
        }

        private string TranslateForLocale(string key, string locale)
        {
            Translation translation = TranslationServer.GetTranslationObject(locale);
            // If no translation is loaded for that locale, the raw key is returned.
            if (translation == null) return key;
            return translation.GetMessage(key);
        }

        /// <summary>
        /// Combines the name in the current language with the name in the target locale. For
        /// example, if Tr gives "A" and the target translation gives "B", the result is "A" and
        /// "(B)" on two lines. If both give "A", the result is just "A".
        /// </summary>
        private string GetLocaleLabelText(string localeCode)
        {
            string key = LocalizationMenu.GetLocaleButtonLocId(localeCode);
            string convertedText = Tr(key);
            string translatedText = TranslateForLocale(key, localeCode);
            if (convertedText != translatedText) return $"{convertedText}\n({translatedText})";
            return convertedText;
        }

        public void Process(float elapsed)
        {
            string currentLocale = TranslationServer.GetLocale();
            // Uses the hovered flag's locale when it differs from the current one. HoveredButton
            // still holds the value from the previous call, because it is updated below.
            string labelLocale = LocaleButton.HoveredButton != null && LocaleButton.HoveredButton.LocaleCode != currentLocale ? LocaleButton.HoveredButton.LocaleCode : currentLocale;
            LabelLocale.SetText(GetLocaleLabelText(labelLocale));

            LocaleButton hoveredButton = null;
            // The first hovered button in iteration order wins. If no button is hovered,
            // HoveredButton is cleared to null.
            foreach (LocaleButton button in LocaleToFlag.SecondTypes)
            {
                if (button.IsButtonHovered)
                {
                    hoveredButton = button;
                    break;
                }
            }

            LocaleButton.HoveredButton = hoveredButton;

            // Each button is processed only after HoveredButton has been updated.
            foreach (LocaleButton button in LocaleToFlag.SecondTypes)
            {
                button.Process(elapsed);
            }
        }
    }
}
