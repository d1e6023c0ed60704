/*
 * Flag button for one locale. Pressing it applies its locale code to two flag grids, and Process
 * enlarges the flag while this is the shared HoveredButton.
 */
using Godot;

namespace Atomcraft;

public partial class LocaleButton : Control
{
    public static LocaleButton HoveredButton;

    public Button Button { get; private set; }
    private TextureRect Flag;
    public bool IsButtonHovered => Button != null && Button.GetGlobalRect().HasPoint(GetGlobalMousePosition());
    public string LocaleCode { get; private set; }

    public void Init(string localeCode)
    {
        LocaleCode = localeCode;
        Button = GetNode<Button>(nameof(Button));
        Flag = GetNode<TextureRect>(nameof(Flag));

        Button.Pressed += () => {
            ((LocalizationMenu)Game.UI.GetUIPage(PageId.LocalizationMenu)).FlagGrid.SetLocale(this.LocaleCode);
            ((SettingsPageLocalization)((SettingsMenu)Game.UI.GetUIPage(PageId.SettingsMenu)).GetSettingsPage(SettingsPageId.Localization)).FlagGrid.SetLocale(this.LocaleCode);
        };
    }

    public void Process(float elapsed)
    {
        // Moves 20% of the way toward the target on each call, so from 1 toward 1.2 the scale goes
        // to 1.04, then 1.072.
        Flag.Scale = Flag.Scale.Lerp(HoveredButton == this ? new Vector2(1.2f, 1.2f) : new Vector2(1, 1), 0.2f);
    }
}
