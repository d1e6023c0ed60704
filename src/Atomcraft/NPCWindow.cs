/*
 * Runs the NPC dialog window as a singleton with three tab pages (chat, trading, spaceship) and a
 * portrait area that holds an animated sprite, a star rating and a text crawl. Init wires the
 * child nodes once and stores most of them in static fields, so the static methods here only work
 * after Init has run. ApplySettings is the only place that sets NPCType, so it must run before
 * OnOpen or Refresh, which read NPCType. OnOpen shows the Chat tab and then calls Refresh, which
 * reloads the NPC's save state. Process forwards frame updates to the active page and the text
 * crawl, and shows a tooltip for a hovered tab.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class NPCWindow : UIWindow {

    /// <summary>
    /// Puts the tab tooltip 32 pixels to the right of the cursor.
    /// </summary>
    public static readonly Vector2 TOOLTIP_OFFSET = new(32f, 0f);

    public override WindowId ID => WindowId.NpcWindow;

    private Button ButtonTrading;
    private Button ButtonSpaceship;
    private Button ButtonChat;
    private TextureButton CloseButton;
    private TextureRect PortraitBG;
    /// <summary>
    /// These static references are filled by Init, and the static methods below read them.
    /// </summary>
    private static AnimatedSprite2D NPCPortrait;
    private static NPCStarRating NPCStarRating;
    private static LocalizedTextCrawl TextCrawlPortrait;
    private static NpcChatWindow NpcChatWindow;
    private static NpcDealsWindow NpcDealsWindow;
    private static NpcSpaceshipWindow NpcSpaceshipWindow;
    /// <summary>
    /// Tabs and Pages keep the order chat, trading, spaceship, because ShowTab indexes both lists
    /// with (int)tab.
    /// </summary>
    private List<TextureRect> Tabs = [];
    private List<INpcTabWindow> Pages = [];
    /// <summary>
    /// Selects which page gets Refresh and Process calls.
    /// </summary>
    public static NpcTab CurrentTab;
    private static CharacterTypeIndex CurrentCharacterTypeIndex;
    private static CharacterTypeSettings CurrentCharacterTypeSettings;
    private Dictionary<TextureRect, string> TabTooltips = [];
    private Texture2D TabTextureFG;
    private Texture2D TabTextureBG;

    public static NPCWindow Instance { get; private set; }

    public static void WritePortraitTextFixedDuration(string text, float duration) {
        // For example, 40 characters over 2 seconds gives 0.05 seconds per character, while empty
        // text falls back to 0.08.
        var charDelay = text.Length > 0 ? duration / text.Length : 0.08f;
        WritePortraitText(text, charDelay);
    }

    public static void WritePortraitText(string text, float charDelay = 0.08f, Action onFinished = null, bool allowSkip = true) {
        TextCrawlPortrait.StartReadingInCrawlText(text, charDelay, onFinished, allowSkip);
    }

    public static NPCType NPCType { get; private set; }

    public override UIWindow Init() {
        // A second Init returns null and leaves the static references of the first instance in
        // place.
        if (Instance is not null) {
            GD.PrintErr("NPCWindow instance already exists!");
            return null;
        }

        Instance = this;

        TabTextureFG = ResourceLoader.Load<Texture2D>("res://Art/hud_tab_72.png");
        TabTextureBG = ResourceLoader.Load<Texture2D>("res://Art/hud_tab_72_bg.png");

        var tabs = GetNode<Control>("Tabs");
        Tabs = [
                tabs.GetNode<TextureRect>("Tab_Chat"),
                tabs.GetNode<TextureRect>("Tab_Trade"),
                tabs.GetNode<TextureRect>("Tab_Spaceship")];
        // Tooltip keys are the tab node references themselves, and Process looks them up by those
        // references.
        TabTooltips = [];
        TabTooltips[Tabs[0]] = "TAB_NPC_CHAT";
        TabTooltips[Tabs[1]] = "TAB_NPC_TRADING";
        TabTooltips[Tabs[2]] = "TAB_NPC_SPACESHIP";

        ButtonChat = Tabs[0].GetNode<Button>("Button");
        ButtonChat.Pressed += OnChatButtonPressed;
        ButtonTrading = Tabs[1].GetNode<Button>("Button");
        ButtonTrading.Pressed += OnTradingButtonPressed;
        ButtonSpaceship = Tabs[2].GetNode<Button>("Button");
        ButtonSpaceship.Pressed += OnSpaceshipButtonPressed;

        // Each page is asked for as the concrete page type that is cast to below.
        Pages = [
            GetNode<NpcChatWindow>("Chat") as INpcTabWindow,
            GetNode<NpcDealsWindow>("Deals") as INpcTabWindow,
            GetNode<NpcSpaceshipWindow>("Spaceship") as INpcTabWindow];
        
        // These casts cannot fail, because each node was fetched as this same concrete type.
        NpcChatWindow = Pages[0] as NpcChatWindow;
        NpcChatWindow.Init();
        
        NpcDealsWindow = Pages[1] as NpcDealsWindow;
        NpcDealsWindow.Init();
        
        NpcSpaceshipWindow = Pages[2] as NpcSpaceshipWindow;
        NpcSpaceshipWindow.Init();
        
        CloseButton = GetNode<TextureButton>("CloseButton");
        CloseButton.Pressed += OnCloseButtonPressed;

        var npcResponse = GetNode<Control>("NPCResponse");
        // The crawl's Init returns the crawl itself, so the field can be assigned directly.
        TextCrawlPortrait = npcResponse.GetNode<LocalizedTextCrawl>("TextCrawlPortrait").Init();
        TextCrawlPortrait.Text = "";
        PortraitBG = npcResponse.GetNode<TextureRect>("PortraitBG");
        NPCPortrait = npcResponse.GetNode<AnimatedSprite2D>("AnimatedSprite2DPortrait");

        NPCStarRating = npcResponse.GetNode<NPCStarRating>("StarRating");
        NPCStarRating.Init();
        
        // Showing the Chat tab during Init also plays the tab tick sound.
        ShowTab(NpcTab.Chat);

        return this;
    }

    public static void Refresh() {
        // Looks up the state by the current NPCType. If the lookup returns null, the star rating
        // stays unchanged and ApplySettings returns at once.
        var npcState = Game.SaveData_World.GetNPCState(NPCType.NPCActorTypeName);

        // Update star rating
        if (npcState is not null) {
            SetStarRating(npcState.StarRating);
        } else {
            GD.PrintErr($"NPCWindow.ApplySettings: Could not find SaveData_NPCState for NPCType {NPCType.NPCActorTypeName}");
        }

        // ApplySettings sets NPCType again from the state's own type name.
        ApplySettings(npcState);
        
        // Only the visible page is refreshed, and the hidden pages are left as they were.
        switch (CurrentTab) {
            case NpcTab.Chat: NpcChatWindow.Refresh(); break;
            case NpcTab.Trading: NpcDealsWindow.Refresh(); break;
            case NpcTab.Spaceship: NpcSpaceshipWindow.Refresh(); break;
        }
    }
    
    
    public static void SetStarRating(int starRating) {
        NPCStarRating.SetRating(starRating);
    }

    /// <summary>
    /// Any emote without a case here plays the "default" animation.
    /// </summary>
    public static void Emote(NpcEmote emote) {
        switch (emote) {
            case NpcEmote.Angry:
                NPCPortrait.Play("angry");
                break;
            case NpcEmote.Cry:
                NPCPortrait.Play("cry");
                break;
            case NpcEmote.Laugh:
                NPCPortrait.Play("laugh");
                break;
            case NpcEmote.Smile:
                NPCPortrait.Play("smile");
                break;
            default:
                NPCPortrait.Play("default");
                break;
        }
    }

    private void OnChatButtonPressed() {
        ShowTab(NpcTab.Chat);
    }
    
    private void OnTradingButtonPressed() {
        ShowTab(NpcTab.Trading);
    }

    private void OnSpaceshipButtonPressed() {
        ShowTab(NpcTab.Spaceship);
    }

    private void ShowTab(NpcTab tab) {
        Audio.Play(AudioCueTypes.HUB_WINDOW_TICK);
        GD.Print($"Switching to {tab} tab in NPCWindow");
        CurrentTab = tab;

        // Every page is hidden first, then only the selected page gets OnOpen followed by Show.
        foreach (INpcTabWindow page in Pages) {
            page.Hide();
        }
        Pages[(int)tab].OnOpen();
        Pages[(int)tab].Show();

        // The selected tab gets the foreground texture and every other tab gets the background
        // texture.
        for (int i = 0; i < Tabs.Count; i++) {
            Tabs[i].Texture = i == (int)tab ? TabTextureFG : TabTextureBG;
        }
    }

    /// <summary>
    /// Builds the key from a prefix and the character string, for example "NPC_GREETING_" plus that
    /// string for a greeting, then translates it. An unknown message type returns an empty string.
    /// </summary>
    private string GetMessageLocId(NpcMessageType messageType, CharacterTypeIndex characterTypeIndex)
    {
        switch (messageType) {
            case NpcMessageType.Greeting:
                return Tr("NPC_GREETING_" + Utils.GetCharacterString(characterTypeIndex));
            case NpcMessageType.Bought:
                return Tr("NPC_BOUGHT_" + Utils.GetCharacterString(characterTypeIndex));
            case NpcMessageType.Sold:
                return Tr("NPC_SOLD_" + Utils.GetCharacterString(characterTypeIndex));
            case NpcMessageType.ThankYou:
                return Tr("NPC_THANKYOU_" + Utils.GetCharacterString(characterTypeIndex));
            default:
                return "";
        }

    }

    public static void ApplySettings(SaveData_NPCState npcState) {
        if (npcState is null) {
            return;
        }

        NPCType = Data.GetNPCTypeFromName(npcState.NPCTypeName);

        // Character settings are looked up by the enum name of the NPC's CharacterTypeIndex.
        var characterTypeSettings =
            Data.CharacterTypeSettings.Get(NPCType.CharacterTypeIndex.ToString());

        // When settings are missing, NPCType has already changed, but the portrait frames and the
        // spaceship page keep the previous NPC's values.
        if (characterTypeSettings is null) {
            GD.PrintErr($"NPCWindow.ApplySettings: Could not find CharacterTypeSettings for NPCType {NPCType.NPCActorTypeName}");
            return;
        }
        
        CurrentCharacterTypeIndex = NPCType.CharacterTypeIndex;
        CurrentCharacterTypeSettings = characterTypeSettings;
        NPCPortrait.SpriteFrames = characterTypeSettings.Portrait;

        NpcSpaceshipWindow.ApplySettings(NPCType);
    }

    public override void OnOpen() {
        GD.Print("Opening NPCWindow for NPCType: " + NPCType.NPCActorTypeName);
        // Each time the window opens it switches back to the Chat tab.
        ShowTab(NpcTab.Chat);
        Refresh();
        Show();
    }

    public override void OnClose() {
        Hide();
    }

    private void OnCloseButtonPressed() {
        Gameplay.CloseCurrentWindow();
    }

    public override void OnLocalizationChanged() {
        NpcChatWindow.OnLocalizationChanged();
        NpcDealsWindow.OnLocalizationChanged();
        NpcSpaceshipWindow.OnLocalizationChanged();
        TextCrawlPortrait.OnLocalizationChanged();
    }

    /// <summary>
    /// Only the page that matches CurrentTab advances this frame.
    /// </summary>
    public override void Process(float delta) {
        if (CurrentTab == NpcTab.Chat) {
            Pages[0].Process(delta);
        }
        if (CurrentTab == NpcTab.Trading) {
            Pages[1].Process(delta);
        }
        if (CurrentTab == NpcTab.Spaceship) {
            Pages[2].Process(delta);
        }

        TextCrawlPortrait.Process(delta);
        
        // Update tooltips
        foreach (TextureRect tab in Tabs) {
            // Compares the tab's rectangle with the mouse position in this window's local
            // coordinates.
            Vector2 localMousePosition = GetLocalMousePosition();

            if (tab.GetRect().HasPoint(localMousePosition)) {
                // The tooltip is translated on every frame it is shown, so a change of language
                // shows up at once.
                Gameplay.Tooltip.Show(Tr(TabTooltips[tab]), GetGlobalMousePosition() + TOOLTIP_OFFSET);
            }
        }
    }
}
