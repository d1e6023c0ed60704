/*
 * Welcome window that introduces the game's goals. It also shows four alien avatar previews whose
 * heads and bodies turn toward the mouse each frame. Init binds the localized labels, sets up each
 * preview from matching entries in three parallel lists, and connects both buttons to close the
 * current window. OnOpen focuses the confirm button and refreshes the text. OnClose refreshes the
 * tutorial goal.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class WelcomeWindow : UIWindow
{
    /// <summary>
    /// Filled by Init in the same order as the scene nodes Avatar1 through Avatar4, then read by
    /// Process.
    /// </summary>
    List<Avatar> Avatars;
    private TextureButton ButtonClose;
    private BasicButton ButtonLetsGo;
    private LocalizedLabel LabelTitle;
    private LocalizedLabel LabelGoal;
    private LocalizedLabel LabelUpgrade;
    private LocalizedLabel LabelDig;
    private LocalizedLabel LabelSmelt;
    private LocalizedLabel LabelAliens;
    private LocalizedLabel LabelTutorial;
    private LocalizedLabel LabelLetsGo;

    public override WindowId ID { get => WindowId.WelcomeWindow; }

    public override WelcomeWindow Init()
    {
        LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("WELCOME_WINDOW_TITLE");
        LabelTutorial = GetNode<LocalizedLabel>("LabelTutorial").Init("WELCOME_WINDOW_TUTORIAL");
        var goalControl = GetNode<Control>("Control");
        LabelGoal = goalControl.GetNode<LocalizedLabel>("LabelGoal").Init("WELCOME_WINDOW_GOAL");
        LabelUpgrade = goalControl.GetNode<LocalizedLabel>("LabelUpgrade").Init("WELCOME_WINDOW_UPGRADE");
        LabelDig = goalControl.GetNode<LocalizedLabel>("LabelDig").Init("WELCOME_WINDOW_DIG");
        LabelSmelt = goalControl.GetNode<LocalizedLabel>("LabelSmelt").Init("WELCOME_WINDOW_SMELT");
        var alienControl = GetNode<Control>("Aliens");
        LabelAliens = alienControl.GetNode<LocalizedLabel>("Label").Init("WELCOME_WINDOW_ALIENS");
        // These three lists are matched by index, and each must have one entry per preview node.
        // Entry 0 in every list describes Avatar1.
        List<string> avatarTargets = 
        [
            "Slug NPC",
            "Robot NPC",
            "Fire NPC",
            "Snowman NPC",
        ];
        List<CharacterTypeIndex> characterIndeces =
        [
            CharacterTypeIndex.Slug,
            CharacterTypeIndex.Robot,
            CharacterTypeIndex.Fire,
            CharacterTypeIndex.Snowman,
        ];
        List<Color> suitColors =
        [
            Colors.Blue,
            Colors.Yellow,
            Colors.Red,
            Colors.LightBlue,
        ];
        Avatars = [];
        // The loop counts from 1 because the node names are 1-based, and i - 1 indexes the lists.
        // For example, i = 2 loads Avatar2 with "Robot NPC", Robot and a yellow suit.
        for (int i = 1; i <= avatarTargets.Count; i++)
        {
            Avatar avatar = alienControl.GetNode<Avatar>($"Avatar{i}");
            ActorType actorType = Data.ActorTypes.Get(avatarTargets[i - 1]);
            // The avatar is initialized with its actor type first, and only then given its
            // appearance settings.
            avatar.Init(actorType);
            AvatarSettings avatarInit = new()
            {
                SkinColor = Colors.White,
                SpacesuitColor = suitColors[i - 1],
                CharacterTypeIndex = characterIndeces[i - 1],
            };
            avatar.UpdateSettings(avatarInit);
            Avatars.Add(avatar);
        }
        ButtonClose = GetNode<TextureButton>("CloseButton");
        // The close icon and the confirm button run the same handler, so either one dismisses the
        // window.
        ButtonClose.Pressed += Gameplay.CloseCurrentWindow;
        ButtonLetsGo = GetNode<BasicButton>("ButtonLetsGo");
        ButtonLetsGo.Init("WELCOME_WINDOW_LETSGO");
        ButtonLetsGo.Pressed += Gameplay.CloseCurrentWindow;
        return this;
    }

    public override void OnOpen()
    {
        // Giving focus to the confirm button lets keyboard or controller input activate it without
        // first navigating to it.
        ButtonLetsGo.GrabFocus();
        // Text is refreshed every time the window opens, so a language change made while it was
        // closed still shows up.
        OnLocalizationChanged();
    }

    public override void OnClose()
    {
        TutorialGoal.Refresh();
    }

    public override void OnLocalizationChanged()
    {
        LabelTitle.OnLocalizationChanged();
        LabelTutorial.OnLocalizationChanged();
        LabelGoal.OnLocalizationChanged();
        LabelUpgrade.OnLocalizationChanged();
        LabelDig.OnLocalizationChanged();
        LabelSmelt.OnLocalizationChanged();
        LabelAliens.OnLocalizationChanged();
        ButtonLetsGo.OnLocalizationChanged();
    }

    /// <summary>
    /// Each frame, every preview tracks the mouse cursor in viewport coordinates.
    /// </summary>
    public override void Process(float delta)
    {
        for (int i = 0; i < Avatars.Count; i++)
        {
            Avatar avatar = Avatars[i];
            Vector2 pos = avatar.GetGlobalPosition();
            // The direction from the avatar to the cursor is normalized so that only its angle
            // affects the eight-way heading.
            Vector2 dir = (GetViewport().GetMousePosition() - pos).Normalized();
            EightWayDirection headingDirection = Utils.GetEightWayDirection(dir);
            avatar.SetHeadFacingDirection(headingDirection);
            // When the cursor is exactly level horizontally (X == 0), the body faces right.
            avatar.SetBodyFacingDirection(dir.X < 0 ? LeftOrRight.Left : LeftOrRight.Right);
        }
    }
}
