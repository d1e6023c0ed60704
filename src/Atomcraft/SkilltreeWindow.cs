/*
 * Skill tree tab for the hub, whose methods are empty apart from a debug print on open. The
 * explicit interface members route Show and Hide to Control's.
 */
using Godot;

namespace Atomcraft;

public partial class SkilltreeWindow : Control, IHubTabWindow {
	public SkilltreeWindow Init() {

		return this;
	}

	public void OnOpen() {
		GD.Print("SkilltreeWindow->OnOpen");

		Refresh();
	}

	public void OnLocalizationChanged() {
	}

	void IHubTabWindow.Show() => base.Show();

	void IHubTabWindow.Hide() => base.Hide();

	public void Refresh() {

	}

	public void Process(float delta) {

	}
}
