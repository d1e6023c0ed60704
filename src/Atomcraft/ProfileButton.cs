/*
 * A button that shows one saved player profile's name and avatar. Pressing it loads that profile
 * and moves the front end to the page for the current flow. Init must run before SetProfile, which
 * fills the name label and avatar. If the scene has a delete button, pressing it passes this
 * button to the delete confirmation page before opening that page.
 */
using Godot;

namespace Atomcraft;

public partial class ProfileButton : Button
{
    public SaveData_Profile Profile { get; private set; }
    
    Avatar Avatar;
    LocalizedLabel LabelName;
    LocalizedLabel LabelPlaytime;
    TextureButton TextureButtonDelete;

    public void Init(bool allowClicking)
    {
        Avatar = GetNode<Avatar>("Avatar");
        ActorType avatarType = Data.ActorTypes.Get("Avatar");
        Avatar.Init(avatarType);
        
        LabelName = GetNode<LocalizedLabel>("LabelName").Init("");

        // The delete child is optional, so its handler is hooked up only when the node exists.
        TextureButtonDelete = GetNodeOrNull<TextureButton>("TextureButtonDelete");
        if (TextureButtonDelete != null)
        {
            TextureButtonDelete.Pressed += OnDeleteButtonPressed;
        }
        
        if (allowClicking)
        {
            Connect(BaseButton.SignalName.Pressed, new Callable(this, MethodName.OnButtonPressed));
        }
        else
        {
            // A display-only profile is disabled, so it does not react to presses.
            Disabled = true;
        }
    }

    public void OnLocalizationChanged()
    {
        LabelName.OnLocalizationChanged();
    }

    public void SetProfile(SaveData_Profile profile)
    {
        Profile = profile;
        LabelName.Text = profile.PlayerName;
        Avatar.UpdateSettings(profile.AvatarSettings);
        Avatar.SetHelmetOn(false);
    }

    public void OnButtonPressed()
    {
        // Uses the profile from the last SetProfile call.
        Game.LoadLocalProfile(Profile);
        Audio.Play(AudioCueTypes.FRONT_END_BEEP, true);
        
        // Single player with no saved worlds (a null or empty list) skips world selection and goes
        // straight to world creation, while hosting always goes to world selection.
        if (UI.FrontEndFlow == FrontEndFlow.SinglePlayer)
        {
            var worlds = FileManager.GetWorlds();
            if (worlds == null || worlds.Count == 0)
            {
                Game.UI.SetUIPage(PageId.NewWorldMenu);
            }
            else
            {
                Game.UI.SetUIPage(PageId.SelectWorldMenu);
            }
        }
        else if (UI.FrontEndFlow == FrontEndFlow.MultiplayerHostAndPlay)
        {
            Game.UI.SetUIPage(PageId.SelectWorldMenu);
        }
        else if (UI.FrontEndFlow == FrontEndFlow.MultiplayerJoinGame)
        {
            Game.UI.SetUIPage(PageId.JoinGameMenu);
        }
        else
        {
            // Any other flow value is only logged, and the page does not change.
            GD.PrintErr("ProfileButton: OnButtonPressed - FrontEndFlow: " + UI.FrontEndFlow);
        }
    }

    public void OnDeleteButtonPressed()
    {
        DeletePlayerConfirmation.Instance.SetPlayerToDelete(this);
        Game.UI.SetUIPage(PageId.DeletePlayerConfirmation);
    }
}
