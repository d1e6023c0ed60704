/*
 * Moves the ship node through idle hovering, player-steered local flight, a timed take-off and a
 * landing. The owner calls Process each frame. Process first eases the ship toward
 * TargetGlobalPosition when one is set, then either applies momentum in LocalFlying or bobs the
 * ship around HomeGlobalPosition in Idle. TakeOff and Land set the state and, directly or through
 * a timer, the target. Reaching the target either opens the travel page after a fade or returns
 * the ship to Idle. Init has to run before any method that touches Ship or Frame.
 */
using System;
using Godot;

namespace Atomcraft;

public partial class Spaceship : Node2D
{
	public static Spaceship Instance => Game.World.Spaceship;
	public bool IsTakingOff => State == SpaceshipState.TakingOff;
	public static Vector2I TilePos
	{
		get
		{
			// Falls back to the origin tile when no world ship exists yet.
			if(Instance == null) { return new Vector2I(0, 0);}
			return Utils.GlobalToTileposI(Instance.GlobalPosition);
		}
	}

	
	private AnimatedSprite2D Ship;
	private AnimatedSprite2D Frame;
	public Vector2? TargetGlobalPosition { get; private set; } = null;
	
	private SpaceshipState State = SpaceshipState.Idle;
	private Vector2 HomeGlobalPosition;
	public Vector2 Momentum {get; private set;} = Vector2.Zero;

	/// <summary>
	/// Periods divide elapsed seconds inside Sin, so a larger period gives slower bobbing.
	/// </summary>
	const float Hover_X_Period = 2f;
	const float Hover_Y_Period = 3f;
	const float Hover_Amplitude = 15f; // Max distance from home position
	
	const float ROTATION_SPEED = 2f;
	const float ACCELERATION = 500f;

	float FlyDurationElapsed = 0;

	public void Init()
	{
		Ship = GetNode<AnimatedSprite2D>("Ship");
		Frame = GetNode<AnimatedSprite2D>("Frame");
		HomeGlobalPosition = GlobalPosition;
		TargetGlobalPosition = null;
	}

	/// <summary>
	/// Every check must pass. It fails with no local avatar, when that avatar is already using the
	/// ship, when entering is globally off, off the gameplay page, or during take-off.
	/// </summary>
	public static bool CanEnter()
	{
		if(Avatars.LocalAvatar == null){return false;}
		if(Avatars.LocalAvatar.SpaceshipActive){ return false;}
		if(Game.ALLOW_ENTERING_SPACESHIP == false){return false;}
		if(UI.CurrentPageId != PageId.Gameplay){return false;}
		if(Game.World.Spaceship.IsTakingOff){return false;}
		return true;
	}
	
	public void SetHomePosition(Vector2 position)
	{
		HomeGlobalPosition = position;
		GlobalPosition = HomeGlobalPosition;
	}

	/// <summary>
	/// Sets the flag in both the live simulation snapshot and the world save data so the two stay
	/// in agreement.
	/// </summary>
	public static void RepairCraftingSystem()
	{
		Simulation.CurrentState.SpaceshipSnapshot.SystemsState.IsCraftingFunctional = true;
		Game.SaveData_World.Spaceship.SystemsState.IsCraftingFunctional = true;
	}

	public void UpdateFrameVisibility()
	{
		var visible = GetSpaceshipFrameVisibility();
		SetFrameVisibility(visible);
	}

	/// <summary>
	/// The frame shows only when entering is currently allowed and a valid local avatar stands near
	/// the ship.
	/// </summary>
	private bool GetSpaceshipFrameVisibility()
	{
		if(CanEnter() == false){ return false;}
		if(IsInstanceValid(Avatars.LocalAvatar) && Avatars.LocalAvatar.NearSpaceship){ return true;}
		return false;
	}

	public void SetFrameVisibility(bool visible)
	{
		// The early return makes "open" play only on the change to visible, not restart on every
		// call.
		if(Frame.Visible == visible){ return;}

		Frame.Visible = visible;
		if(visible == true){ Frame.Play("open");}
	}
	
	public void HideFrame()
	{
		if(Frame.Visible == false){return;}
		Frame.Visible = false;
	}
	
	public void SetFlyingMode()
	{
		State = SpaceshipState.LocalFlying;
		Momentum = Vector2.Zero;
	}
	
	public void SetIdleMode()
	{
		State = SpaceshipState.Idle;
		Momentum = Vector2.Zero;
	}
	
	public void TurnLeft(float delta) { Ship.Rotation -= ROTATION_SPEED * delta; }

	public void TurnRight(float delta) { Ship.Rotation += ROTATION_SPEED * delta; }
	
	/// <summary>
	/// Rotation 0 maps to (cos(-π/2), sin(-π/2)) = (0, -1), which is up on Godot's y-down screen.
	/// At delta 1/60 each call adds about 8.33 to the speed.
	/// </summary>
	public void Accelerate(float delta)
	{
		// Convert rotation (angle) into a forward direction vector
		Momentum += new Vector2(Mathf.Cos(Ship.Rotation - Mathf.Pi / 2), Mathf.Sin(Ship.Rotation - Mathf.Pi / 2)) * ACCELERATION * delta;
	}

	public void Decelerate(float delta)
	{
		// Convert rotation (angle) into a forward direction vector
		Momentum -= new Vector2(Mathf.Cos(Ship.Rotation - Mathf.Pi / 2), Mathf.Sin(Ship.Rotation - Mathf.Pi / 2)) * ACCELERATION * delta;
	}

	public void ResetShip()
	{
		State = SpaceshipState.Idle;
		Ship.Play("default");
		TargetGlobalPosition = null;
	}

	/// <summary>
	/// Resetting the elapsed time restarts the easing from its slow start.
	/// </summary>
	public void Land()
	{
		State = SpaceshipState.Landing;
		TargetGlobalPosition = HomeGlobalPosition;
		FlyDurationElapsed = 0;
	}

	private void OnLandingTimerTimeout()
	{
		Client.SetMidCinematic(false);
		Avatars.LocalAvatar.Show();
	}

	/// <summary>
	/// The state change stops idle bobbing, but no target is set until the 0.75 s timer fires, so
	/// the ship holds still while its wings open.
	/// </summary>
	public void TakeOff()
	{
		Client.SetMidCinematic(true);
		Avatars.LocalAvatar.Hide();
		State = SpaceshipState.TakingOff;
		
		Ship.Play("open wings");

		Audio.Play(AudioCueTypes.VENT,true);

		FlyDurationElapsed = 0;

		var timer = new Godot.Timer(){OneShot = true, WaitTime = 0.75f};
		timer.Connect("timeout", new Callable(this, "OnTakeOffTimerTimeout"));
		AddChild(timer);
		timer.Start();
	}

	private void OnTakeOffTimerTimeout()
	{
		Ship.Play("fly");
		// Flies straight up from the home X position to y = -100.
		TargetGlobalPosition = new Vector2(HomeGlobalPosition.X,-100);
		Audio.Play(AudioCueTypes.TAKEOFF,true);
	}

	public void Process(float delta)
	{
		if(TargetGlobalPosition != null) //  Targeting functionality (For flying to a fixed position).
		{
			var target = (Vector2)TargetGlobalPosition;

			// Time runs at a quarter speed and is divided by 3, so normalizedTime is seconds/12.
			// The Lerp factor is applied to the current position each frame, so each step covers a
			// fraction of the remaining distance.
			FlyDurationElapsed += delta * 0.25f;
			float normalizedTime = FlyDurationElapsed / 3.0f;
			normalizedTime = Mathf.Clamp(normalizedTime, 0.0f, Mathf.Pi); // Ensure range 0 → π

			// Smooth interpolation between 0 and 1 using Cosine Interpolation
			float smoothFactor = Utils.CosineInterpolate(0.0f, 1.0f, normalizedTime);

			// Linear interpolation between current position and target
			GlobalPosition = GlobalPosition.Lerp(target, smoothFactor);

			// Within 10 units counts as arrival. Clearing the target below makes this branch run
			// once.
			if(GlobalPosition.DistanceTo(target) < 10)
			{
				if(State == SpaceshipState.TakingOff)
				{
					Gameplay.SetFadeOutDuration(1);
					var fadeoutTimer = new Godot.Timer(){OneShot = true, WaitTime = 1f};
					AddChild(fadeoutTimer);
					fadeoutTimer.Start();
					fadeoutTimer.Timeout += ()=>
					{
						Game.UI.SetUIPage(PageId.InterplanetaryTravel);
						fadeoutTimer.QueueFree();
					};
				}
				else if(State == SpaceshipState.Landing)
				{
					// Snaps exactly home, since the Lerp approach stops short of the target.
					GlobalPosition = HomeGlobalPosition;
					State = SpaceshipState.Idle;
					Ship.Play("close wings");

					Audio.Play(AudioCueTypes.VENT,true);

					var timer = new Godot.Timer(){OneShot = true, WaitTime = 0.75f};
					timer.Connect("timeout", new Callable(this, "OnLandingTimerTimeout"));
					AddChild(timer);
					timer.Start();
				}

				TargetGlobalPosition = null;
			}
		}

		if(State == SpaceshipState.LocalFlying)
		{
			GlobalPosition += Momentum * delta;
			// Damping is 0.99 per 1/60 s and independent of frame rate: at delta 1/30 the factor
			// is 0.99² = 0.9801.
			Momentum *= Mathf.Pow(0.99f,delta*60);
		}

		if(State == SpaceshipState.Idle) // Oscillation functionality (For slow bobbing when on the home position).
		{
			// Different X and Y periods trace a wandering loop within ±15 units of home.
			float offsetX = HomeGlobalPosition.X + Hover_Amplitude * Mathf.Sin((Time.GetTicksMsec()/1000f) / Hover_X_Period);
			float offsetY = HomeGlobalPosition.Y + Hover_Amplitude * Mathf.Sin((Time.GetTicksMsec()/1000f) / Hover_Y_Period);
			GlobalPosition = new Vector2(offsetX,offsetY);
		}
	}
}
