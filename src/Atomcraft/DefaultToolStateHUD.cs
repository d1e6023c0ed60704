using Godot;

namespace Atomcraft;

public partial class DefaultToolStateHUD : Control, IToolStateHUD {
	public string ToolTypeName => "";
	private TextureRect Icon_CursorMode;
	private TextureRect HoveredPixel;
	private MaterialLabel MaterialLabel;
	public bool AppliesToToolTypeName(string toolTypeName) {
		// The empty tool type name selects this HUD, so it is the fallback when no tool-specific
		// HUD applies.
		return toolTypeName == "";
	}
	public IToolStateHUD Init() {
		// Init must run before OnLocalizationChanged, which uses MaterialLabel.
		MaterialLabel = GetNode<MaterialLabel>("MaterialLabel").Init();
		Icon_CursorMode = GetNode<TextureRect>("Icon_CursorMode");
		HoveredPixel = GetNode<TextureRect>("HoveredPixel");
		return this;
	}
	public void OnLocalizationChanged() {
		MaterialLabel.OnLocalizationChanged();
	}
	public void OnOpen() { }
	public void Process(float elapsed) { }
	void IToolStateHUD.Show() { Show(); }
	void IToolStateHUD.Hide() { Hide(); }
}
