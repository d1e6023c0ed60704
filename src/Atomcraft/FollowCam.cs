using Godot;

namespace Atomcraft;

public partial class FollowCam : Camera2D
{
	static FollowCam Instance;


	static Background Background;

	/// <summary> The number of units per cell of the simulation. </summary>
	const int WORLD_UNITS_PER_CELL = 8;

	/// <summary> The height in cells of the factions / inventory bar at the bottom and top of the world. </summary>
	const int CELL_HEIGHT_OF_HUD = 11;

	/// <summary> The speed that the camera zooms in and out at. </summary>
	const float CAMERA_ZOOM_SPEED = 2.0f;

	/// <summary> The maximum zoom the camera can zoom out. </summary>
	const float CAMERA_MAX_ZOOM = 1.5f;

	const int SAFEZONE_PADDING = 50;

	static float CameraMinZoom = 0.75f;


	/// <summary>
	/// The bounds keep half a view at minimum zoom between the centre and each world edge. They
	/// assume the world is at least one such view wide and tall.
	/// </summary>
	public static float Min_X => CameraCellWidth * 0.5f * WORLD_UNITS_PER_CELL;
	public static float Min_Y => CameraCellHeight * 0.5f * WORLD_UNITS_PER_CELL;
	public static float Max_X => (Simulation.WorldWidth - (CameraCellWidth * 0.5f)) * WORLD_UNITS_PER_CELL;
	/// <summary>
	/// Max_Y extends by the HUD rows so the bottom bar stays reachable.
	/// </summary>
	public static float Max_Y => (Simulation.WorldHeight - (CameraCellHeight * 0.5f) + CELL_HEIGHT_OF_HUD) * WORLD_UNITS_PER_CELL;


	public float ZoomSquared { get; private set; }


	static float TargetZoom;

	/// <summary> The height in cells of the view at minimum zoom. </summary>
	static int CameraCellHeight => (int)(GameConstants.Game_HeightInCells / CameraMinZoom);
	/// <summary> The width in cells of the view at minimum zoom. </summary>
	static int CameraCellWidth => (int)(GameConstants.Game_WidthInCells / CameraMinZoom);

	const int Y_OFFSET = 80;


	/// <summary>
	/// Calculates the minimum zoom needed to see the whole map.
	/// </summary>
	public static void RecalculateMinZoom(SimulationArea newArea)
	{
		// The padding is taken off each side of the area, so the minimum zoom shows slightly less
		// than the whole map. An area no wider or taller than the padding gives a zero or negative
		// size and a zero or negative zoom.
		Vector2I NewArea = new Vector2I((int)newArea.GetWidth() - SAFEZONE_PADDING, (int)newArea.GetHeight() - SAFEZONE_PADDING);

		float mapWidthInCells = NewArea.X;
		float mapHeightInCells = NewArea.Y;

		float xZoom = GameConstants.Game_WidthInCells / mapWidthInCells;
		float yZoom = GameConstants.Game_HeightInCells / mapHeightInCells;
		// The larger of the two ratios is taken so neither axis shows past the map. For example, a
		// 100x50 view of a 200x200 map gives 0.5 and 0.25, so 0.5 is used.
		CameraMinZoom = Mathf.Max(xZoom, yZoom);

		// Scale is divided by the minimum zoom so the backdrop keeps covering the view when fully
		// zoomed out; the 2.62 and 2.82 factors are kept as given.
		Background.Scale = new Vector2(2.62f / CameraMinZoom, 2.82f / CameraMinZoom);

		Instance.Zoom = new Vector2(CameraMinZoom, CameraMinZoom);
		if (TargetZoom < CameraMinZoom)
			TargetZoom = CameraMinZoom;
	}

	/// <summary> Camera smoothly zooms in. </summary>
	public void IncreaseZoom(float elapsed)
	{
		float newZoom = TargetZoom + (CAMERA_ZOOM_SPEED * elapsed);
		if (newZoom > CAMERA_MAX_ZOOM)
			newZoom = CAMERA_MAX_ZOOM;

		TargetZoom = newZoom;
	}
	/// <summary> Camera smoothly zooms out. </summary>
	public void DecreaseZoom(float elapsed)
	{
		float newZoom = TargetZoom - (CAMERA_ZOOM_SPEED * elapsed);
		if (newZoom < CameraMinZoom)
			newZoom = CameraMinZoom;

		TargetZoom = newZoom;
	}

	public void Init()
	{
		Instance = this;
		Background = GetNode<Background>("Background");
		TargetZoom = Zoom.X;
	}

	private Vector2 GetTargetGlobalPosition()
	{
		if (!GodotObject.IsInstanceValid(Avatars.LocalAvatar))
			return GlobalPosition;

		Vector2 position = Avatars.LocalAvatar.GlobalPosition;

		// +80 moves the camera target to focus a bit above the LG, so that the LG's inventory is further down the screen (as its the main
		// input device)
		position += new Vector2(0, Y_OFFSET);

		return new Vector2(Mathf.Clamp(position.X, Min_X, Max_X), Mathf.Clamp(position.Y, Min_Y, Max_Y));
	}

	public void Process(float delta)
	{
		if (Game.Server.IsPaused)
			return;

		// Update zoom.
		Zoom = Zoom.Lerp(new Vector2(TargetZoom, TargetZoom), 0.1f);

		// Zoom squared used for batch culling.
		ZoomSquared = Zoom.X * Zoom.X;

		// Update position
		Vector2 target = GetTargetGlobalPosition();
		if (Game.DeviceSettings.HardAttachCamera)
		{
			GlobalPosition = target;
		}
		else
		{
			// Each frame closes 3% of the gap, so following speed depends on frame rate.
			GlobalPosition = GlobalPosition.Lerp(target, 0.03f);
		}


		// Screenshake Offset
		GlobalPosition += ScreenshakeManager.TotalOffset;

		// If the camera breaks 200 units away from the target, pull it back to within 200 units (in case someone spawns away from the LG).
		if (GlobalPosition.DistanceTo(target) > 200)
		{
			GlobalPosition = target + (GlobalPosition - target).Normalized() * 200;
		}

		// Clamp camera to the world bounds to stop accidentally showing the void.
		GlobalPosition = new Vector2(
			Mathf.Clamp(GlobalPosition.X, Min_X, Max_X),
			Mathf.Clamp(GlobalPosition.Y, Min_Y, Max_Y)
		);
	}
}
