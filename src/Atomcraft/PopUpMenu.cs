/*
 * Shows a message page and, when OK is pressed, returns to the page the caller named. Open stores
 * the message text and the return page in static fields, so callers need no instance reference.
 * Init must have run first, because it assigns the label that ApplySettings writes to.
 */
using Godot;

namespace Atomcraft;

public partial class PopUpMenu : UIPage
{
    public override PageId ID { get; } = PageId.PopUpMenu;

    /// <summary>
    /// Static so the static ApplySettings can set its text; it stays null until Init runs.
    /// </summary>
    static LocalizedLabel LabelMsg;
    
    BasicButton ButtonOK;
    FrontendStars Stars;

    static PageId PreviousPageId;
    
    public override UIPage Init()
    {
        LabelMsg = GetNode<LocalizedLabel>("LabelMsg").Init("");
        ButtonOK = GetNode<BasicButton>("ButtonOK").Init("BUTTON_OK");
        ButtonOK.Connect(BaseButton.SignalName.Pressed, new Callable(this, MethodName.OnButtonOKPressed));
        Stars = GetNode<FrontendStars>("Stars").Init();
        
        return this;
    }

    public static void Open(string message, PageId previousPageId)
    {
        ApplySettings(message, previousPageId);
        Game.UI.SetUIPage(PageId.PopUpMenu);
    }

    public static void ApplySettings(string message, PageId previousPageId)
    {
        LabelMsg.Text = message;
        PreviousPageId = previousPageId;
    }
    
    public override void OnOpen()
    {
    }

    public override void OnClose()
    {
    }
    
    void OnButtonOKPressed()
    {
        // Returns to the page most recently passed to Open or ApplySettings.
        Game.UI.SetUIPage(PreviousPageId);
    }

    public override void OnLocalizationChanged()
    {
        LabelMsg.OnLocalizationChanged();
        ButtonOK.OnLocalizationChanged();
    }

    public override void Process(float delta)
    {
    }
}
