/*
 * Shows a floating text box next to the mouse. Show sets the label text, shrinks the label to its
 * minimum size, moves the control, makes it visible, and defers FitPanelToLabel so the background
 * panel is sized after the label settles. Init must run first to fetch the child nodes, and it
 * leaves the tooltip hidden.
 */
using Godot;
using System.Threading.Tasks;

namespace Atomcraft;

public partial class Tooltip : Control
{
	private TextureRect TextureRect;
	private Panel Panel;
	private LocalizedLabel Label;

	public Tooltip Init()
	{
		TextureRect = GetNode<TextureRect>("TextureRect");
		Panel = GetNode<Panel>("Panel");
		Label = GetNode<LocalizedLabel>("Label").Init("");
		// The label is never smaller than 320 by 32 pixels.
		Label.CustomMinimumSize = new Vector2(320, 32);
		Label.SizeFlagsHorizontal = 0;

		Visible = false;

		return this;
	}

	public void OnLocalizationChanged()
	{
		Label.OnLocalizationChanged();
		// Deferred so the panel is resized after the label has taken the size of its newly
		// translated text.
		this.CallDeferred(nameof(FitPanelToLabel));
	}

	public static float GetLabelTextWidth(Label label, string text)
	{
		var font = label.GetThemeFont("font");
		var fontSize = label.GetThemeFontSize("font_size");
		return font.GetStringSize (text, HorizontalAlignment.Left, -1, fontSize).X;
	}

	public Vector2 GetOffsetForText(string text)
	{
		var textWidth = GetLabelTextWidth(Label, text);

		// the cursor itself is about 16px wide, so we need to offset by appropriate amounts
		if (InputManager.GetMouseScreenPosition().X + textWidth + 16f > GetViewportRect().Size.X)
		{
			return new Vector2(-textWidth - 16f, 16f);
		}
		else
		{
			return new Vector2(16f, Label.GetMinimumSize().Y + 16f);
		}
	}

	public async Task ShowLeftAligned(string text, float width)
	{
		// The caller supplies the width, so the box ends 16 pixels left of the cursor without
		// measuring the text.
		var offset = new Vector2(-width - 16f, 16f);

		await Show(text, InputManager.GetMouseScreenPosition() + offset);
	}

	public async Task Show(string text)
	{
		var offset = GetOffsetForText(text);

		await Show(text, InputManager.GetMouseScreenPosition() + offset);
	}

	private void FitPanelToLabel()
	{
		var size = Label.Size;
		var padding = new Vector2(16, 16);
		Panel.Size = size + padding;
	}

	public async Task Show(string text, Vector2 position, Vector2? extra = null)
	{
		Label.Text = text;
		Label.Size = Label.GetMinimumSize();
		GlobalPosition = position;
		Visible = true;
		this.CallDeferred(nameof(FitPanelToLabel));
	}

	public void Hide()
	{
		Visible = false;
	}
}
