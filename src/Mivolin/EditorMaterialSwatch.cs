/*
 * Tints itself with its material's color and, once Init is called, reports mouse hover to the
 * palette's shared hovered id.
 */
using Godot;

namespace Atomcraft;

public partial class EditorMaterialSwatch : TextureRect {
	public short BaseMaterialId { get; private set; }

	public void SetMaterialId(short materialId) {
		BaseMaterialId = materialId;

		BaseMaterial baseMaterial = Utils.ToMaterial(BaseMaterialId);
		// An id that resolves to no material gives a transparent swatch.
		Modulate = baseMaterial != null ? baseMaterial.Color : Colors.Transparent;
	}

	public void Init() {
		MouseEntered += OnMouseEntered;
		MouseExited += OnMouseExited;
	}

	private void OnMouseEntered() {
		EditorMaterialPalette.SetHoveredMaterialId(BaseMaterialId);
	}

	private void OnMouseExited() {
		// Clears only if this swatch still owns the hover, so a swatch that took it in the
		// meantime keeps it.
		if (EditorMaterialPalette.HoveredMaterialId == BaseMaterialId) {
			EditorMaterialPalette.SetHoveredMaterialId(-1);
		}
	}
}
