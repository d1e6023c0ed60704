/*
 * Shows a language-selection page. Init finds the child nodes (title label, flag grid, OK button,
 * star backdrop) and connects the OK button's pressed signal; OnOpen, Process and
 * OnLocalizationChanged then forward to those children. The static ChangeLocalization applies a
 * locale code to Godot's TranslationServer, has the UI refresh its text, and stores and saves the
 * code as the preferred language. GetLocaleButtonLocId maps each locale code declared here to the
 * translation key for its button label. Init must run before the other overrides, because they use
 * the fields it fills.
 */
using Godot;

namespace Atomcraft;

public partial class LocalizationIntro : UIPage
{
    /// <summary>
    /// Fixed identifier of this page, of the same PageId type that Game.UI.SetUIPage takes.
    /// </summary>
    public override PageId ID { get; } = PageId.LocalizationIntro;
    /// <summary>
    /// Public so other code can reach the grid; the setter is private and only Init assigns it, so
    /// it is null before Init.
    /// </summary>
    public FlagGrid FlagGrid { get; private set; }
    private LocalizedLabel LabelTitle;
    private BasicButton ButtonOk;
    private FrontendStars Stars;

    /// <summary>
    /// Locale codes passed to TranslationServer.SetLocale and saved as PreferredLanguage. They
    /// differ in length and form, so use them exactly as written.
    /// </summary>
    public const string LOCALE_ENGLISH = "en";
    public const string LOCALE_BRAZIL = "br";
    public const string LOCALE_DANISH = "da";
    public const string LOCALE_DUTCH = "nl";
    public const string LOCALE_CHINESE = "cmn";
    public const string LOCALE_CZECH = "cs";
    public const string LOCALE_TRADITIONAL_CHINESE = "zh_TW";
    public const string LOCALE_RUSSIAN = "ru";
    public const string LOCALE_SPANISH = "es";
    public const string LOCALE_PORTUGUESE = "pt";
    public const string LOCALE_GERMAN = "de";
    public const string LOCALE_HUNGARIAN = "hu";
    public const string LOCALE_INDONESIAN = "id";
    public const string LOCALE_ITALIAN = "it";
    public const string LOCALE_KOREAN = "ko";
    public const string LOCALE_FRENCH = "fr";
    public const string LOCALE_JAPANESE = "ja";
    public const string LOCALE_LATIN_AMERICA = "la";
    public const string LOCALE_POLISH = "pl";
    public const string LOCALE_SWEDISH = "sv";
    public const string LOCALE_THAI = "th";
    public const string LOCALE_TURKISH = "tr";
    public const string LOCALE_UKRAINIAN = "uk";
    public const string LOCALE_VIETNAMESE = "vi";

    /// <summary>
    /// Translation keys looked up by the localized label and button; the button keys below pair
    /// one-to-one with the locale codes above through GetLocaleButtonLocId.
    /// </summary>
    private const string LOC_ID_MENU_LOCALIZATION_TITLE = "MENU_LOCALIZATION_TITLE";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_BACK = "MENU_LOCALIZATION_BUTTON_BACK";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_ENGLISH = "LOCALIZATION_ENGLISH";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_BRAZIL = "LOCALIZATION_BRAZIL";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_DANISH = "LOCALIZATION_DANISH";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_DUTCH = "LOCALIZATION_DUTCH";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_CHINESE = "LOCALIZATION_CHINESE";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_CHINESE_TRADITIONAL = "LOCALIZATION_CHINESE_TRADITIONAL";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_CZECH = "LOCALIZATION_CZECH";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_RUSSIAN = "LOCALIZATION_RUSSIAN";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_SPANISH = "LOCALIZATION_SPANISH";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_PORTUGUESE = "LOCALIZATION_PORTUGUESE";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_GERMAN = "LOCALIZATION_GERMAN";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_HUNGARIAN = "LOCALIZATION_HUNGARIAN";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_INDONESIAN = "LOCALIZATION_INDONESIAN";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_ITALIAN = "LOCALIZATION_ITALIAN";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_KOREAN = "LOCALIZATION_KOREAN";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_FRENCH = "LOCALIZATION_FRENCH";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_JAPANESE = "LOCALIZATION_JAPANESE";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_LATIN_AMERICA = "LOCALIZATION_LATIN_AMERICA";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_POLISH = "LOCALIZATION_POLISH";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_SWEDISH = "LOCALIZATION_SWEDISH";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_THAI = "LOCALIZATION_THAI";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_TURKISH = "LOCALIZATION_TURKISH";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_UKRAINIAN = "LOCALIZATION_UKRAINIAN";
    private const string LOC_ID_MENU_LOCALIZATION_BUTTON_VIETNAMESE = "LOCALIZATION_VIETNAMESE";

    #region statics
    /// <summary>
    /// Returns the button-label key for a locale code. The switch compares strings exactly and
    /// case-sensitively, so "zh_TW" gives "LOCALIZATION_CHINESE_TRADITIONAL", while "EN" or "en_US"
    /// match nothing.
    /// </summary>
    public static string GetLocaleButtonLocId(string localeCode)
    {
        switch (localeCode)
        {
            case LOCALE_ENGLISH: return LOC_ID_MENU_LOCALIZATION_BUTTON_ENGLISH;
            case LOCALE_BRAZIL: return LOC_ID_MENU_LOCALIZATION_BUTTON_BRAZIL;
            case LOCALE_DANISH: return LOC_ID_MENU_LOCALIZATION_BUTTON_DANISH;
            case LOCALE_DUTCH: return LOC_ID_MENU_LOCALIZATION_BUTTON_DUTCH;
            case LOCALE_CHINESE: return LOC_ID_MENU_LOCALIZATION_BUTTON_CHINESE;
            case LOCALE_CZECH: return LOC_ID_MENU_LOCALIZATION_BUTTON_CZECH;
            case LOCALE_TRADITIONAL_CHINESE: return LOC_ID_MENU_LOCALIZATION_BUTTON_CHINESE_TRADITIONAL;
            case LOCALE_RUSSIAN: return LOC_ID_MENU_LOCALIZATION_BUTTON_RUSSIAN;
            case LOCALE_SPANISH: return LOC_ID_MENU_LOCALIZATION_BUTTON_SPANISH;
            case LOCALE_PORTUGUESE: return LOC_ID_MENU_LOCALIZATION_BUTTON_PORTUGUESE;
            case LOCALE_GERMAN: return LOC_ID_MENU_LOCALIZATION_BUTTON_GERMAN;
            case LOCALE_HUNGARIAN: return LOC_ID_MENU_LOCALIZATION_BUTTON_HUNGARIAN;
            case LOCALE_INDONESIAN: return LOC_ID_MENU_LOCALIZATION_BUTTON_INDONESIAN;
            case LOCALE_ITALIAN: return LOC_ID_MENU_LOCALIZATION_BUTTON_ITALIAN;
            case LOCALE_KOREAN: return LOC_ID_MENU_LOCALIZATION_BUTTON_KOREAN;
            case LOCALE_FRENCH: return LOC_ID_MENU_LOCALIZATION_BUTTON_FRENCH;
            case LOCALE_JAPANESE: return LOC_ID_MENU_LOCALIZATION_BUTTON_JAPANESE;
            case LOCALE_LATIN_AMERICA: return LOC_ID_MENU_LOCALIZATION_BUTTON_LATIN_AMERICA;
            case LOCALE_POLISH: return LOC_ID_MENU_LOCALIZATION_BUTTON_POLISH;
            case LOCALE_SWEDISH: return LOC_ID_MENU_LOCALIZATION_BUTTON_SWEDISH;
            case LOCALE_THAI: return LOC_ID_MENU_LOCALIZATION_BUTTON_THAI;
            case LOCALE_TURKISH: return LOC_ID_MENU_LOCALIZATION_BUTTON_TURKISH;
            case LOCALE_UKRAINIAN: return LOC_ID_MENU_LOCALIZATION_BUTTON_UKRAINIAN;
            case LOCALE_VIETNAMESE: return LOC_ID_MENU_LOCALIZATION_BUTTON_VIETNAMESE;
        }
        // Null or unknown codes fall through to here and yield an empty key rather than an
        // exception, so callers must handle the empty result.
        return "";
    }
    #endregion

    #region extends
    /// <summary>
    /// Looks up each child by node name, so these names must match the scene tree. Each child's
    /// Init result is stored directly in a field, and the method returns this so a caller can chain
    /// it.
    /// </summary>
    public override UIPage Init()
    {
        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LOC_ID_MENU_LOCALIZATION_TITLE);
        FlagGrid = GetNode<FlagGrid>("FlagGrid").Init();
        // The OK label key is given as a literal here, not as one of the constants above.
        ButtonOk = GetNode<BasicButton>("ButtonOk").Init("BUTTON_OK");
        // The handler is bound through the generated MethodName, so renaming OnButtonOkPressed
        // updates this binding at compile time.
        ButtonOk.Connect("pressed", new Callable(this, MethodName.OnButtonOkPressed));
        Stars = GetNode<FrontendStars>("Stars").Init();

        return this;
    }
    private void OnButtonOkPressed()
    {
        // Records that a language choice was confirmed, then leaves for the safety notice page.
        Game.DeviceSettings.LocaleHasBeenSet = true;
        Game.UI.SetUIPage(PageId.SafetyNotice);
    }

    /// <summary>
    /// Sets the server locale first so the UI refresh that follows reads the new translations; only
    /// then is the choice stored and written to disk.
    /// </summary>
    public static void ChangeLocalization(string locale)
    {
        TranslationServer.SetLocale(locale);
        Game.UI.OnLocalizationChanged();
        Game.DeviceSettings.PreferredLanguage = locale;
        FileManager.SaveDeviceSettings();
    }
    /// <summary>
    /// Puts focus on OK so keyboard or controller input starts there, then lets the grid prepare
    /// itself.
    /// </summary>
    public override void OnOpen()
    {
        ButtonOk.GrabFocus();
        FlagGrid.OnOpen();
    }
    /// <summary>
    /// Refreshes only the title and the OK button; the flag grid and stars are not called here.
    /// </summary>
    public override void OnLocalizationChanged()
    {
        LabelTitle.OnLocalizationChanged();
        ButtonOk.OnLocalizationChanged();
    }
    /// <summary>
    /// Nothing to release on close.
    /// </summary>
    public override void OnClose() {}
    /// <summary>
    /// Advances only the flag grid each frame; the stars get no Process call from this page.
    /// </summary>
    public override void Process(float delta)
    {
        FlagGrid.Process(delta);
    }
    #endregion
}
