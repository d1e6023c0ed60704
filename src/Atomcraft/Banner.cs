/*
 * Keeps a static list of banner child nodes and shows at most the banners matching one banner ID,
 * hiding the rest. Init must run first, because it sets Instance and fills the list. Each Process
 * call picks the ID by priority from game state. The death and syncing handlers set up their
 * banner and show it at once, but the next Process call decides again.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class Banner : Control
{
    public static Banner Instance { get; private set; }
    public static List<BannerType> Banners { get; private set; } = new List<BannerType>();
    /// <summary>
    /// Shared by all instances; CurrentBanner returns null when no listed banner carries this ID.
    /// </summary>
    private static BannerId BannerId = BannerId.None;
    public BannerType CurrentBanner { get
        {
            foreach (BannerType banner in Banners)
            {
                if (banner.ID == BannerId) return banner;
            }
            return null;
        } }

    /// <summary>
    /// Linear search where the first banner with a matching ID wins; returns null when none
    /// matches.
    /// </summary>
    public static BannerType GetBanner(BannerId bannerId)
    {
        foreach (BannerType banner in Banners)
        {
            if (banner.ID == bannerId) return banner;
        }
        return null;
    }

    public Banner Init()
    {
        Instance = this;

        AddBanners(new string[]
        {
            "EnterSpaceship",
            "Paused",
            "PickUpArtifact",
            "PlayerSyncing",
            "YouDied",
            "HoveringNPC"
        });

        return this;
    }

    private void AddBanners(string[] nodeNames)
    {
        foreach (string nodeName in nodeNames)
        {
            BannerType bannerType = GetNode<BannerType>(nodeName);
            bannerType.Init();
            if (bannerType != null) Banners.Add(bannerType);
            else GD.PrintErr($"UI: Could not find UI banner {nodeName}");
        }
    }

    /// <summary>
    /// Each listed banner whose ID matches is made visible and every other one is hidden, so an
    /// unmatched ID hides them all.
    /// </summary>
    public static void SetBannerId(BannerId bannerId)
    {
        BannerId = bannerId;
        foreach (BannerType banner in Banners)
        {
            if (banner.ID == bannerId) banner.Visible = true;
            else banner.Visible = false;
        }
    }

	/// <summary>
	/// Sets the cause text only if a YouDied banner is registered, refreshes its respawn label
	/// through a static call, then shows it.
	/// </summary>
	public static void OnLocalPlayerDied(string causeOfDeath)
	{
        YouDied youDied = GetBanner(BannerId.YouDied) as YouDied;
		youDied?.SetCauseOfDeath(causeOfDeath);
		YouDied.RefreshRespawnLabel();

		SetBannerId(BannerId.YouDied);
	}

	public static void OnClientBeginsSyncing(string playerName)
	{
		// The progress is reset to 0 so a new sync does not start from the previous sync's
		// percentage.
		PlayerSyncing syncing = GetBanner(BannerId.PlayerSyncing) as PlayerSyncing;
		syncing?.ApplySettings(playerName);
        syncing?.SetProgress(0);
        SetBannerId(BannerId.PlayerSyncing);
	}


    /// <summary>
    /// The first match wins. No banner is shown off the gameplay page, with the hub or NPC window
    /// open, or during takeoff. Otherwise syncing comes first, then, for a live local avatar,
    /// death, spaceship entry, artifact hover and NPC hover. For example, a dead avatar near the
    /// spaceship gets YouDied.
    /// </summary>
    private static BannerId DecideBannerId()
    {
        if (UI.CurrentPageId != PageId.Gameplay)
            return BannerId.None;

        if (Gameplay.CurrentWindowId == WindowId.HubWindow || Gameplay.CurrentWindowId == WindowId.NpcWindow)
            return BannerId.None;

        if (Game.World.Spaceship.IsTakingOff)
            return BannerId.None;

        if (Game.ClientIsSyncing)
        {
            PlayerSyncing syncing = GetBanner(BannerId.PlayerSyncing) as PlayerSyncing;
            // Progress is refreshed here on every decision while syncing, not only when syncing
            // begins.
            syncing?.SetProgress(Game.ClientSyncPercentage);
            return BannerId.PlayerSyncing;
        }

        // IsInstanceValid rejects both a null and a freed avatar.
        if (GodotObject.IsInstanceValid(Avatars.LocalAvatar))
        {
            if (Avatars.LocalAvatar.IsDead)
                return BannerId.YouDied;
            if (Spaceship.CanEnter() && Avatars.LocalAvatar.NearSpaceship)
                return BannerId.EnterSpaceship;
            if (Avatars.LocalAvatar.IsHoveringArtifact())
                return BannerId.PickUpArtifact;
            if (Avatars.LocalAvatar.IsHoveringNPC())
                return BannerId.HoveringNPC;
        }

        return BannerId.None;

    }

	public void OnLocalizationChanged()
    {
        foreach (BannerType banner in Banners)
        {
            banner.OnLocalizationChanged();
        }
    }

    /// <summary>
    /// The delta and tick arguments are not used. Each call replaces whatever banner the event
    /// handlers set.
    /// </summary>
    public static void Process(float delta, int tick)
    {
        SetBannerId(DecideBannerId());
    }
}
