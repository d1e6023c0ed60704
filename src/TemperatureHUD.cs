/*
 * Shows the temperature at the local avatar's tile as an animation frame and a text label, but
 * only while the local player has the "Thermometer" upgrade. Init stores this instance and the two
 * child nodes in static fields and must run before Process.
 */
using Atomcraft;
using Godot;

public partial class TemperatureHUD : Control
{
    public static TemperatureHUD Instance { get; private set; }
    private static AnimatedSprite2D AnimatedSprite;
    private static LocalizedLabel Label;

    private int LastKelvinTemperature = -1;

    private const float MIN_TEMP = 273f;
    private const float MAX_TEMP = 413f;

    public TemperatureHUD Init()
    {
        Instance = this;
        AnimatedSprite = GetNode<AnimatedSprite2D>("AnimatedSprite2D");
        Label = GetNode<LocalizedLabel>("Label");

        return this;
    }

    public void Process(float elapsed)
    {
        if (Avatars.LocalAvatar == null) return;

        // 檢查玩家是否擁有所需的升級（溫度計）
        if (!Game.LocalPlayerSaveData.HasUpgrade("Thermometer"))
        {
            Hide();
            return;
        }
        else
        {
            Show();
        }

        float temp = Simulation.CurrentState.Field.GetHeatmap(Avatars.LocalAvatar.TilePos);
        temp = Mathf.Clamp(temp, MIN_TEMP, MAX_TEMP);

        // Maps the clamped range to frames 0 to 14; 343 K gives 70 / 140 * 14 = 7, named by its
        // number string.
        int frame = (int)((temp - MIN_TEMP) / (MAX_TEMP - MIN_TEMP) * 14);
        AnimatedSprite.Play(Strings.GetNumberString(frame));

        //update temperature text
        if (LastKelvinTemperature != (int)temp)
        {
            // The label is rebuilt only when the whole kelvin value changes, and the initial -1
            // forces the first update.
            LastKelvinTemperature = (int)temp;
            var newTemp = new Temperature((int)temp);
            Label.Text = newTemp.ToString();
        }
    }
}
