/*
 * MessagePack-serializable settings for a particle burst at one tile. Each member is required
 * except TargetColor, which can be left null.
 */
using System;
using Godot;
using static Atomcraft.Game;
using static InputHelpers;
using static CursorManager;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.CompilerServices;
using MessagePack;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public struct GridFXSettings {
	public Vector2I TilePos;		// required
	public int ParticleCount;		// required
	public float MaxLifetime;		// required
	public float VelocityMagnitude;	// required
	public float MinVelocityScale;	// required
	public float MaxVelocityScale;	// required
	public Color ParticleColor;		// required
	public Color? TargetColor;		// optional - transition color
}
