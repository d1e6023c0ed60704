/*
 * Abstract base every UI page implements: id, Init, open/close and localization hooks, per-frame
 * Process.
 */
using Godot;

public abstract partial class UIPage : Control
{
	public abstract UIPage Init();

	public abstract PageId ID { get; }

	public abstract void OnOpen();

	public abstract void OnClose();

	public abstract void OnLocalizationChanged();

	public abstract void Process(float delta);
}
