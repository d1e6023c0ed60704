/*
 * One slot in the tool bar: Init binds the child icon, label and button and hides the slot, and
 * Show fills in texture, text, position, opacity and a toggle callback, then makes it visible.
 * Hovering the button reports this slot to HoverSystem.
 */
using Godot;

namespace Atomcraft {
	public partial class ToggleableToolIcon : Control {
		public TextureRect Icon = null;
		public LocalizedLabel Label = null;
		Button Button = null;

		public string LocId = null;
		ToggleToolDelegate ToggleDelegate = null;

		void OnMouseEntered() {
			HoverSystem.SetHoveredControl(this);
		}

		void OnMouseExited() {
			HoverSystem.UnhoverControl(this);
		}

		public void Init() {
			Icon = GetNode<TextureRect>("Icon");
			Label = GetNode<LocalizedLabel>("Label");
			Button = GetNode<Button>("Button");
			Button.MouseEntered += OnMouseEntered;
			Button.MouseExited += OnMouseExited;
			Button.Pressed += OnButtonPressed;
			Visible = false;
		}

		public void OnLocalizationChanged() {
			Label.OnLocalizationChanged();
		}

		void OnButtonPressed() {
			// Until Show has stored a callback, a press does nothing.
			if(ToggleDelegate != null) {
				ToggleDelegate();
			}
		}

		public void Show(Texture2D icon, string labelText, Vector2 position, float alpha, string locId, ToggleToolDelegate toggleDelegate) {
			Icon.Texture = icon;
			Label.Text = labelText;
			Position = position;
			Modulate = new Color(1, 1, 1, alpha);
			LocId = locId;
			ToggleDelegate = toggleDelegate;
			Visible = true;
		}

		public void Hide() {
			Visible = false;
		}

		public void Process(float elapsed) {
		}
	}
}
