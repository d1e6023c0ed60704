using Atomcraft;
using Godot;

public partial class TemperatureGradientControl : Node
{
}
