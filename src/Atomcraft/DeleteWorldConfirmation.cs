/*
 * Confirmation page for erasing a saved world. It mirrors the player version: Init binds the
 * localized title and buttons, wires their pressed signals and hides the display-only world
 * button. SetWorldToDelete then loads that button with the save data and shows it. The differences
 * are in Erase, which hands the world button itself to FileManager.EraseWorldDir and then moves to
 * world selection. Back defers to the UI's shared back handling.
 */
using Godot;

namespace Atomcraft;
public partial class DeleteWorldConfirmation : UIPage
{
    private LocalizedLabel LabelTitle;
    private BasicButton ButtonBack;
    private BasicButton ButtonErase;
    private WorldButton WorldButton;
    private FrontendStars Stars;
    public static DeleteWorldConfirmation Instance { get; private set; }

    public override PageId ID { get; } = PageId.DeleteWorldConfirmation;

    private const string LOC_ID_MENU_DELETEWORLD_TITLE = "MENU_DELETEWORLD_TITLE";
    private const string LOC_ID_MENU_DELETEWORLD_BUTTON_BACK = "MENU_DELETEWORLD_BUTTON_BACK";
    private const string LOC_ID_MENU_DELETEWORLD_BUTTON_ERASE = "MENU_DELETEWORLD_BUTTON_ERASE";

    public override UIPage Init()
    {
        Instance = this;

        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init(LOC_ID_MENU_DELETEWORLD_TITLE);
        ButtonBack = GetNode<BasicButton>("ButtonBack").Init(LOC_ID_MENU_DELETEWORLD_BUTTON_BACK);
        ButtonErase = GetNode<BasicButton>("ButtonErase").Init(LOC_ID_MENU_DELETEWORLD_BUTTON_ERASE);

        // The connections are made by string name and must match the private handler names below.
        ButtonBack.Connect("pressed", new Callable(this, "OnButtonBackPressed"));
        ButtonErase.Connect("pressed", new Callable(this, "OnButtonErasePressed"));

        WorldButton = GetNode<WorldButton>("WorldButton");
        WorldButton.Init(false);
        WorldButton.Hide();

        Stars = GetNode<FrontendStars>("Stars").Init();

        return this;
    }

    public void SetWorldToDelete(SaveData_World world)
    {
        // The save data goes straight into the display button, and Erase later reads the world
        // from there.
        WorldButton.SetWorld(world);
        WorldButton.Show();
    }

    public override void OnOpen()
    {
        // Focusing Back first keeps the default action non-destructive.
        ButtonBack.GrabFocus();
    }
    public override void OnClose()
    {
    }

    public override void Process(float delta)
    {
    }

    public override void OnLocalizationChanged()
    {
        LabelTitle.OnLocalizationChanged();
        ButtonBack.OnLocalizationChanged();
        ButtonErase.OnLocalizationChanged();
        WorldButton.OnLocalizationChanged();
    }

    private void OnButtonBackPressed()
    {
        Game.UI.OnPressedBack();
    }
    private void OnButtonErasePressed()
    {
        // The button is passed rather than the save data, so the world that gets erased is
        // whatever SetWorldToDelete last loaded into it.
        FileManager.EraseWorldDir(WorldButton);
        Game.UI.SetUIPage(PageId.SelectWorldMenu, false);
    }
}
