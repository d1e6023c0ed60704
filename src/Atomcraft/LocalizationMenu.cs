/*
 * Shows the language selection page and holds the static helpers that map locale codes to button
 * labels and apply a chosen locale. Init resolves the child nodes and wires the Back button, and
 * it must run before OnOpen, Process or OnLocalizationChanged, since those use the fields it
 * fills. ChangeLocalization sets the engine locale, tells the UI to refresh, then stores the
 * choice in device settings and saves them. The page to return to is held in static state, so it
 * is shared by every instance and is set through SetBackPage.
 */
using Godot;

namespace Atomcraft;

public partial class LocalizationMenu : UIPage
{
	// Godot Variables
	LocalizedLabel LabelTitle;
	/// <summary>
	/// Assigned in Init; public so other code can reach the grid, but only this page replaces it.
	/// </summary>
	public FlagGrid FlagGrid { get; private set; }
	BasicButton ButtonBack;
	FrontendStars Stars;

	// Locales
	public const string LOCALE_ENGLISH = "en";
	/// <summary>
	/// These codes are the keys matched in GetLocaleButtonLocId; a code given to ChangeLocalization
	/// goes to TranslationServer.SetLocale and is saved as the preferred language, so editing one
	/// changes both which translation loads and what is stored.
	/// </summary>
	public const string LOCALE_BRAZIL = "br";
	public const string LOCALE_DANISH = "da";
	public const string LOCALE_DUTCH = "nl";
	public const string LOCALE_CHINESE = "cmn";
	public const string LOCALE_CZECH = "cs";
	public const string LOCALE_TRADITIONAL_CHINESE = "zh_TW";
	public const string LOCALE_RUSSIAN = "ru";
	public const string LOCALE_SPANISH = "es";
	public const string LOCALE_PORTUGUESE = "pt";
	public const string LOCALE_FINNISH = "fi";
	public const string LOCALE_GERMAN = "de";
	public const string LOCALE_GREEK = "el";
	public const string LOCALE_HUNGARIAN = "hu";
	public const string LOCALE_INDONESIAN = "id";
	public const string LOCALE_ITALIAN = "it";
	public const string LOCALE_KOREAN = "ko";
	public const string LOCALE_FRENCH = "fr";
	public const string LOCALE_JAPANESE = "ja";
	public const string LOCALE_LATIN_AMERICA = "la";
	public const string LOCALE_NORWEGIAN = "nb";
	public const string LOCALE_POLISH = "pl";
	public const string LOCALE_ROMANIAN = "ro";
	public const string LOCALE_SWEDISH = "sv";
	public const string LOCALE_THAI = "th";
	public const string LOCALE_TURKISH = "tr";
	public const string LOCALE_UKRAINIAN = "uk";
	public const string LOCALE_VIETNAMESE = "vi";

	// Localization IDs
	const string LOC_ID_MENU_LOCALIZATION_TITLE = "MENU_LOCALIZATION_TITLE";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_BACK = "MENU_LOCALIZATION_BUTTON_BACK";
	/// <summary>
	/// Translation keys for each language's button label, reached only through
	/// GetLocaleButtonLocId.
	/// </summary>
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_ENGLISH = "LOCALIZATION_ENGLISH";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_BRAZIL = "LOCALIZATION_BRAZIL";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_DANISH = "LOCALIZATION_DANISH";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_DUTCH = "LOCALIZATION_DUTCH";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_CHINESE = "LOCALIZATION_CHINESE";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_CHINESE_TRADITIONAL = "LOCALIZATION_CHINESE_TRADITIONAL";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_CZECH = "LOCALIZATION_CZECH";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_RUSSIAN = "LOCALIZATION_RUSSIAN";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_SPANISH = "LOCALIZATION_SPANISH";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_PORTUGUESE = "LOCALIZATION_PORTUGUESE";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_GERMAN = "LOCALIZATION_GERMAN";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_GREEK = "LOCALIZATION_GREEK";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_FINNISH = "LOCALIZATION_FINNISH";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_HUNGARIAN = "LOCALIZATION_HUNGARIAN";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_INDONESIAN = "LOCALIZATION_INDONESIAN";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_ITALIAN = "LOCALIZATION_ITALIAN";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_KOREAN = "LOCALIZATION_KOREAN";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_FRENCH = "LOCALIZATION_FRENCH";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_JAPANESE = "LOCALIZATION_JAPANESE";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_LATIN_AMERICA = "LOCALIZATION_LATIN_AMERICA";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_NORWEGIAN = "LOCALIZATION_NORWEGIAN";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_POLISH = "LOCALIZATION_POLISH";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_ROMANIAN = "LOCALIZATION_ROMANIAN";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_SWEDISH = "LOCALIZATION_SWEDISH";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_THAI = "LOCALIZATION_THAI";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_TURKISH = "LOCALIZATION_TURKISH";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_UKRAINIAN = "LOCALIZATION_UKRAINIAN";
	const string LOC_ID_MENU_LOCALIZATION_BUTTON_VIETNAMESE = "LOCALIZATION_VIETNAMESE";

	/// <summary>
	/// Matching is exact and case-sensitive: "fr" gives "LOCALIZATION_FRENCH", but "FR", "zh-TW" or
	/// null match no arm and fall to the discard, which returns an empty string. Adding a language
	/// needs a locale constant, a key constant and an arm here.
	/// </summary>
	public static string GetLocaleButtonLocId(string localeCode)
	{
		return localeCode switch
		{
			LOCALE_ENGLISH => LOC_ID_MENU_LOCALIZATION_BUTTON_ENGLISH,
			LOCALE_BRAZIL => LOC_ID_MENU_LOCALIZATION_BUTTON_BRAZIL,
			LOCALE_DANISH => LOC_ID_MENU_LOCALIZATION_BUTTON_DANISH,
			LOCALE_DUTCH => LOC_ID_MENU_LOCALIZATION_BUTTON_DUTCH,
			LOCALE_CHINESE => LOC_ID_MENU_LOCALIZATION_BUTTON_CHINESE,
			LOCALE_CZECH => LOC_ID_MENU_LOCALIZATION_BUTTON_CZECH,
			LOCALE_TRADITIONAL_CHINESE => LOC_ID_MENU_LOCALIZATION_BUTTON_CHINESE_TRADITIONAL,
			LOCALE_RUSSIAN => LOC_ID_MENU_LOCALIZATION_BUTTON_RUSSIAN,
			LOCALE_SPANISH => LOC_ID_MENU_LOCALIZATION_BUTTON_SPANISH,
			LOCALE_PORTUGUESE => LOC_ID_MENU_LOCALIZATION_BUTTON_PORTUGUESE,
			LOCALE_GERMAN => LOC_ID_MENU_LOCALIZATION_BUTTON_GERMAN,
			LOCALE_GREEK => LOC_ID_MENU_LOCALIZATION_BUTTON_GREEK,
			LOCALE_FINNISH => LOC_ID_MENU_LOCALIZATION_BUTTON_FINNISH,
			LOCALE_HUNGARIAN => LOC_ID_MENU_LOCALIZATION_BUTTON_HUNGARIAN,
			LOCALE_INDONESIAN => LOC_ID_MENU_LOCALIZATION_BUTTON_INDONESIAN,
			LOCALE_ITALIAN => LOC_ID_MENU_LOCALIZATION_BUTTON_ITALIAN,
			LOCALE_KOREAN => LOC_ID_MENU_LOCALIZATION_BUTTON_KOREAN,
			LOCALE_FRENCH => LOC_ID_MENU_LOCALIZATION_BUTTON_FRENCH,
			LOCALE_JAPANESE => LOC_ID_MENU_LOCALIZATION_BUTTON_JAPANESE,
			LOCALE_LATIN_AMERICA => LOC_ID_MENU_LOCALIZATION_BUTTON_LATIN_AMERICA,
			LOCALE_NORWEGIAN => LOC_ID_MENU_LOCALIZATION_BUTTON_NORWEGIAN,
			LOCALE_POLISH => LOC_ID_MENU_LOCALIZATION_BUTTON_POLISH,
			LOCALE_ROMANIAN => LOC_ID_MENU_LOCALIZATION_BUTTON_ROMANIAN,
			LOCALE_SWEDISH => LOC_ID_MENU_LOCALIZATION_BUTTON_SWEDISH,
			LOCALE_THAI => LOC_ID_MENU_LOCALIZATION_BUTTON_THAI,
			LOCALE_TURKISH => LOC_ID_MENU_LOCALIZATION_BUTTON_TURKISH,
			LOCALE_UKRAINIAN => LOC_ID_MENU_LOCALIZATION_BUTTON_UKRAINIAN,
			LOCALE_VIETNAMESE => LOC_ID_MENU_LOCALIZATION_BUTTON_VIETNAMESE,
			_ => "",
		};
	}

	/// <summary>
	/// Fixed identifier the UI uses to select this page.
	/// </summary>
	public override PageId ID { get; } = PageId.LocalizationMenu;

	/// <summary>
	/// Each child is found by node name and initialised with its translation key, so renaming a
	/// node in the scene breaks the matching lookup. The Back button's Pressed signal is bound to
	/// OnButtonBackPressed by method name through nameof. Returns this so the call can be chained.
	/// </summary>
	public override UIPage Init()
	{
		// Get nodes
		LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LOC_ID_MENU_LOCALIZATION_TITLE);
		FlagGrid = GetNode<FlagGrid>("FlagGrid").Init();
		ButtonBack = GetNode<BasicButton>("ButtonBack").Init(LOC_ID_MENU_LOCALIZATION_BUTTON_BACK);
		ButtonBack.Connect(BasicButton.SignalName.Pressed, new Callable(this, nameof(OnButtonBackPressed)));
		Stars = GetNode<FrontendStars>("Stars").Init();

		return this;
	}

	/// <summary>
	/// Goes to whatever page was last set through SetBackPage, or the main menu if none was.
	/// </summary>
	void OnButtonBackPressed()
	{
		// Return to previous menu
		Game.UI.SetUIPage(BackPageId, false);
	}

	/// <summary>
	/// SetLocale runs before the UI refresh so refreshed labels read the new language; the
	/// preference is then recorded and written to disk.
	/// </summary>
	public static void ChangeLocalization(string locale)
	{
		TranslationServer.SetLocale(locale);
		Game.UI.OnLocalizationChanged();
		Game.DeviceSettings.PreferredLanguage = locale;
		FileManager.SaveDeviceSettings();
	}

	public override void OnOpen()
	{
		// Giving the Back button focus on open gives focus-based navigation a starting point.
		ButtonBack.GrabFocus();
		FlagGrid.OnOpen();
	}

	/// <summary>
	/// Static, so the value outlives this page being closed and reopened; callers set it before
	/// opening this page.
	/// </summary>
	public static PageId BackPageId { get; private set; } = PageId.MainMenu;

	public static void SetBackPage(PageId pageId)
	{
		BackPageId = pageId;
	}

	public override void OnLocalizationChanged()
	{
		// Only the title and Back button are refreshed here.
		LabelTitle.OnLocalizationChanged();
		ButtonBack.OnLocalizationChanged();
	}

	public override void OnClose() {}

	public override void Process(float delta)
	{
		// Only the flag grid receives the per-frame update.
		FlagGrid.Process(delta);
	}
}
