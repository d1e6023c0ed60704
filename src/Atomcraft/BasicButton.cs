/*
 * A button that shows its text through a LocalizedLabel or a plain Label child, reports mouse
 * hover to HoverSystem, greys the label when disabled and can tint it with shifting colours. Init
 * must run before the other methods because it resolves the label and connects the mouse signals.
 */
using Godot;

namespace Atomcraft;

public partial class BasicButton : Button
{
	private LocalizedLabel LocalizedLabel;
	private Label Label;
	private string LocId;
	private bool LabelFlashing = false;

	public void SetLabelFlashing(bool flashing)
	{
		LabelFlashing = flashing;
	}


	private void OnMouseEntered()
	{
		HoverSystem.SetHoveredControl(this);
	}

	private void OnMouseExited()
	{
		HoverSystem.UnhoverControl(this);
	}

	public BasicButton Init(string loc_id = null)
	{
		LocId = loc_id;
		// The LocalizedLabel is preferred. The plain Label is looked up only when the child is not
		// a LocalizedLabel, so at most one of the two fields is set.
		LocalizedLabel = GetNodeOrNull<LocalizedLabel>("Label");
		if (LocalizedLabel != null) LocalizedLabel.Init(LocId);
		else
		{
			Label = GetNodeOrNull<Label>("Label");
			if (Label != null) Label.Text = Tr(LocId);
		}

		bool DUsingLocLabel = LocalizedLabel != null;
		LocalizedLabel?.SetVisible(DUsingLocLabel);
		Label?.SetVisible(!DUsingLocLabel);

		Connect(SignalName.MouseEntered, new Callable(this, MethodName.OnMouseEntered));
		Connect(SignalName.MouseExited, new Callable(this, MethodName.OnMouseExited));
		
		OnLocalizationChanged();
		return this;
	}

	public void OnLocalizationChanged()
	{
		if (LocalizedLabel != null) LocalizedLabel.OnLocalizationChanged();
		if (Label != null) Label.Text = Tr(LocId);
	}

	public bool SetEnabled(bool enabled)
	{
		Disabled = !enabled;
		if (LocalizedLabel != null)
		{
			LocalizedLabel.Modulate = enabled ? Colors.White : Colors.DarkGray;
		}
		if (Label != null)
		{
			Label.Modulate = enabled ? Colors.White : Colors.DarkGray;
		}

		// Returns its argument unchanged so callers can use the call inline.
		return enabled;
	}

	public void Process(float delta)
	{
		// Three sine waves of different frequencies run on the engine's millisecond clock, each
		// mapped from -1..1 into 0..1, so the colour keeps cycling. This overrides the grey set by
		// SetEnabled.
		float time = Time.GetTicksMsec();

		float colorA = (Mathf.Sin(time * .005f) * .5f) + .5f;
		float colorB = (Mathf.Sin(time * .0065f) * .5f) + .5f;
		float colorC = (Mathf.Sin(time * .008f) * .5f) + .5f;

		if (LocalizedLabel != null) LocalizedLabel.Modulate = new Color(colorA, colorB, colorC);
		if (Label != null) Label.Modulate = new Color(colorA, colorB, colorC);
	}

}
