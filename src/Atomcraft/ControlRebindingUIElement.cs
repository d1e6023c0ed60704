/*
 * Shows one input action's localized name and its bound key as a settings row, and lets the player
 * capture a new key for it. Init caches the child nodes and hooks the button. A press hands this
 * row to InputManager as the listening target. _UnhandledInput then takes the first pressed key,
 * Bind stores it, and the same event is passed to SettingsPageControls.UnbindInputEvent together
 * with this row. Edits live only in BindingData until Apply writes them into Godot's InputMap.
 */
using Godot;

namespace Atomcraft;

public partial class ControlRebindingUIElement : Control
{
    public string ActionName => BindingData.ActionName;
    public string LocID_DisplayName => BindingData.LocID_DisplayName;
    public InputEvent BoundInputEvent => BindingData.BoundInputEvent;
    public ControlBindingData BindingData { get; private set; }

    private Label LabelActionName;
    private Button ButtonRebind;
    private Label LabelBoundInputEvent;

    /// <summary>
    /// Must run before any other member, because the labels stay null until here; returns this so
    /// creation and setup can be chained.
    /// </summary>
    public ControlRebindingUIElement Init(ControlBindingData bindingData)
    {
        BindingData = bindingData;

        LabelActionName = GetNode<Label>("LabelActionName");
        ButtonRebind = GetNode<Button>("ButtonRebind");
        // The bound-key label is a child of the button, so the key text appears on the button
        // itself.
        LabelBoundInputEvent = ButtonRebind.GetNode<Label>("LabelBoundInputEvent");

        ButtonRebind.Pressed += OnPressedRebind;

        Refresh();

        return this;
    }

    /// <summary>
    /// Copies the action name and event into the existing BindingData instance instead of replacing
    /// it; the display-name ID is left unchanged.
    /// </summary>
    public void UpdateFromBinding(ControlBindingData binding)
    {
        BindingData.ActionName = binding.ActionName;
        BindingData.BoundInputEvent = binding.BoundInputEvent;
        Refresh();
    }

    private void OnPressedRebind()
    {
        InputManager.StartListeningForRebind(this);
        // This prompt stays until Refresh overwrites it once a key is bound.
        LabelBoundInputEvent.Text = Tr("MENU_CONTROL_PRESS_A_KEY");
    }

    public void ResetToDefault()
    {
        BindingData.BoundInputEvent = InputDefaults.GetDefaultEvent(ActionName);
        Refresh();
    }

    public void Refresh()
    {
        LabelActionName.Text = Tr(LocID_DisplayName);
        // A null binding shows as empty text.
        LabelBoundInputEvent.Text = BoundInputEvent != null ? BoundInputEvent.AsText() : "";
    }

    public void Bind(InputEvent @event)
    {
        BindingData.BoundInputEvent = @event;
        Refresh();

        SettingsPageControls.UnbindInputEvent(@event, this);
    }

    public void Unbind()
    {
        GD.Print($"Unbound input event from action: {ActionName}");

        BindingData.BoundInputEvent = null;
        Refresh();
    }

    public void Apply()
    {
        // Both branches erase first, so the action ends with zero events when unbound or exactly
        // one otherwise.
        if (BoundInputEvent == null)
        {
            InputMap.ActionEraseEvents(ActionName);
        }
        else
        {
            InputMap.ActionEraseEvents(ActionName);
            InputMap.ActionAddEvent(ActionName, BoundInputEvent);
        }
    }

    public void OnLocalizationChanged()
    {
        LabelActionName.Text = Tr(LocID_DisplayName);
    }

    public override void _UnhandledInput(InputEvent @event)
    {
        if (!InputManager.IsListeningForRebind) return;
        // Only the row that started listening reacts; every other row returns here.
        if (InputManager.ListeningForRebindUIElement != this) return;

        // Key releases and non-key events are ignored, so listening continues until a key is
        // pressed down.
        if (@event is InputEventKey keyEvent && keyEvent.Pressed)
        {
            Bind(@event);
            InputManager.StopListeningForRebind();
        }
    }
}
