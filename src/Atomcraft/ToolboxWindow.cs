/*
 * Runs a hub tab that shows a toolbox grid, a preview avatar and a text list of the local avatar's
 * active status effects. Init must run first. It stores the instance and its child nodes in static
 * fields, and the static Refresh and SetHeadgear read those fields. Opening the tab refreshes the
 * preview, and closing it clears the held grid slot. Process turns the avatar's head and body
 * toward the mouse each frame.
 */
using Godot;


namespace Atomcraft;


public partial class ToolboxWindow : Control, IHubTabWindow
{
	static ToolboxWindow Instance;
	static ToolboxGrid ToolboxGrid;
	static Avatar Avatar;
	static LocalizedLabel LabelEffects;


	public ToolboxWindow Init()
	{
		Instance = this;
		ToolboxGrid = GetNode<ToolboxGrid>("ToolboxGrid");
		ToolboxGrid.Init();
		Avatar = GetNode<Avatar>("Avatar");
		ActorType ActorType = Data.ActorTypes.Get("Avatar");
		Avatar.Init(ActorType);
		LabelEffects = GetNode<LocalizedLabel>("LabelEffects").Init("");
		return this;
	}


	public static void SetHeadgear(HatType hatType)
	{
		Avatar.SetHeadgear(hatType);
	}


	public void OnOpen()
	{
		Refresh();
	}


	public void OnClose()
	{
		ToolboxGrid.ClearHeldToolboxSlot();
	}


	public void OnLocalizationChanged()
	{
		LabelEffects.OnLocalizationChanged();
	}


	public static void Refresh()
	{
		Avatar.UpdateSettings(Game.LocalProfile.AvatarSettings);
		Avatar.SetHelmetOn(false);
		// The header is written first and each active effect appends its own line. For example,
		// with HeatField and Light active the text is the header followed by those two translated
		// lines, each ending in a newline.
		LabelEffects.Text = Instance.Tr("AVATAR_STATUS_EFFECT_HEADER") + "\n";
		if (Game.LocalAvatar != null)
		{
			if (Game.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.HeatField)) LabelEffects.Text += Instance.Tr("AVATAR_STATUS_EFFECT_HEAT_FIELD") + "\n";
			if (Game.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.HeatImmunity)) LabelEffects.Text += Instance.Tr("AVATAR_STATUS_EFFECT_HEAT_IMMUNITY") + "\n";
			if (Game.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.ColdField)) LabelEffects.Text += Instance.Tr("AVATAR_STATUS_EFFECT_COLD_FIELD") + "\n";
			if (Game.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.Peace)) LabelEffects.Text += Instance.Tr("AVATAR_STATUS_EFFECT_PEACE") + "\n";
			if (Game.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.Light)) LabelEffects.Text += Instance.Tr("AVATAR_STATUS_EFFECT_LIGHT") + "\n";
			if (Game.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.Antislow)) LabelEffects.Text += Instance.Tr("AVATAR_STATUS_EFFECT_ANTISLOW") + "\n";
			if (Game.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.WalkThroughWalls)) LabelEffects.Text += Instance.Tr("AVATAR_STATUS_EFFECT_WALK_THROUGH_WALLS") + "\n";
		}
		// With no local avatar, or no active effect, the whole text, header included, is replaced
		// by the single "none" string.
		if (Game.LocalAvatar == null || !Game.LocalAvatar.StatusEffectState.HasAnyEffect()) LabelEffects.Text = Instance.Tr("AVATAR_STATUS_EFFECT_NONE");

		if (Game.LocalPlayerSnapshot != null)
		{
			string HatTypeName = Game.LocalPlayerSnapshot.GetEquippedHatTypeName();
			// An empty hat name clears the headgear by passing null. Without a player snapshot the
			// headgear is left unchanged.
			if (!string.IsNullOrEmpty(HatTypeName)) SetHeadgear(Data.HatTypes.Get(HatTypeName));
			else SetHeadgear(null);
		}
	}


	public void Process(float delta)
	{
		// The grid is advanced only once Init has set it.
		if (ToolboxGrid != null) ToolboxGrid.Process(delta);
		Vector2 AvatarPosition = Avatar.GetGlobalPosition();
		Vector2 MouseDirection = (GetViewport().GetMousePosition() - AvatarPosition).Normalized();
		EightWayDirection MouseDirectionEnum = Utils.GetEightWayDirection(MouseDirection);
		Avatar.SetHeadFacingDirection(MouseDirectionEnum);
		// A mouse exactly above or below the avatar gives X of 0, which counts as Right.
		Avatar.SetBodyFacingDirection(MouseDirection.X < 0 ? LeftOrRight.Left : LeftOrRight.Right);
	}
}
