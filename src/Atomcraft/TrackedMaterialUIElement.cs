/*
 * A list row that shows one tracked material. Init looks up the child nodes, hooks the eye button
 * and the hover signals, and starts the row hidden. SetMaterialTypeId then sets the icon and name
 * and shows the row. Pressing the eye sends the current MaterialTypeId to
 * Gameplay.PinnedReactions. Init must run before SetMaterialTypeId or OnLocalizationChanged,
 * because both use fields that Init assigns.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

public partial class TrackedMaterialUIElement : Control 
{
	private LocalizedLabel LabelName;
	private MaterialIconSmall MaterialIconSmall;
	private Button Button;
	private TextureButton TextureButtonEye;
	private bool IsPinnedTrackedMaterial;
	public ReactionType ReactionType { get; private set; }

	private void OnMouseEntered()
	{
		HoverSystem.SetHoveredControl(this);
	}
	private void OnMouseExited()
	{
		HoverSystem.UnhoverControl(this);
	}

	public TrackedMaterialUIElement Init(bool isPinnedTrackedMaterial = false)
	{
		IsPinnedTrackedMaterial = isPinnedTrackedMaterial;
		var hboxContainer = GetNode<HBoxContainer>($"HBoxContainer");
		// Starts with empty text, which SetMaterialTypeId later fills in.
		LabelName = hboxContainer.GetNode<LocalizedLabel>($"LabelName").Init("");
		TextureButtonEye = hboxContainer.GetNode<TextureButton>($"TextureButtonEye");
		TextureButtonEye.Pressed += OnPressed_Button_Eye;
		MaterialIconSmall = hboxContainer.GetNode<MaterialIconSmall>($"MaterialIconSmall").Init();
		// Stays hidden until a material is assigned.
		Visible = false;

		var identityRegion = GetNode<Control>($"IdentityRegion");
		// Hover is reported to HoverSystem only for the IdentityRegion child, not for the whole
		// row.
		identityRegion.Connect("mouse_entered", new Callable(this, nameof(OnMouseEntered)));
		identityRegion.Connect("mouse_exited", new Callable(this, nameof(OnMouseExited)));

		return this;
	}

	public void OnLocalizationChanged()
	{
		LabelName.OnLocalizationChanged();
	}

	private void OnPressed_Button_Eye()
	{
		Gameplay.PinnedReactions.SetTrackedMaterialTypeId(MaterialTypeId);
	}

	public short MaterialTypeId { get; private set; }
	public void SetMaterialTypeId(short materialTypeId)
	{
		MaterialTypeId = materialTypeId;
		MaterialIconSmall.SetBaseMaterial(materialTypeId);
		// Shows "???" when the id resolves to no material.
		LabelName.Text = materialTypeId.ToMaterial()?.GetLocalizedNameWithBackup() ?? "???";
		Visible = true;
	}

	public void Clear()
	{
		// Resets only ReactionType; MaterialTypeId, the label text and visibility keep their
		// values.
		ReactionType = null;
	}

	public void Process(float elapsed)
	{
	}
}
