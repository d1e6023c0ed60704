/*
 * Abstract base for settings sub-pages, covering id, setup, open and close, localization refresh
 * and per-frame updates.
 */
using Godot;

public abstract partial class SettingsPage : Control {
	public abstract SettingsPageId ID { get; set; }
	public abstract SettingsPage Init();
	public abstract void OnOpen();
	public abstract void OnClose();
	public abstract void OnLocalizationChanged();
	public abstract void Process(float delta);
	public abstract Control GetTopmostControl();
}
