/// <summary>
/// Contract for tool HUD panels: Init returns the instance, then open, show, hide, localization and
/// per-frame hooks.
/// </summary>
public interface IToolStateHUD
{
	IToolStateHUD Init();
	string ToolTypeName { get; }
	bool AppliesToToolTypeName(string toolTypeName);
	void OnOpen();
	void OnLocalizationChanged();
	void Show();
	void Hide();
	void Process(float delta);
}
