/*
 * One tick of player input flags, serialized with MessagePack using member names as keys.
 */
using MessagePack;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public struct InputFrame : IHasTick
{
	public int Tick { readonly get; set; }
	public bool Up, Down, Left, Right;
	public bool JumpHeld, JumpJustPressed;

	public bool LeftOrRight => Left || Right;

	public EightWayDirection Direction
	{
		get
		{
			// Opposite keys cancel out. With Left and Right both held, x is 0, so adding Up gives
			// Up and no key at all gives None.
			var x = (Left ? -1 : 0) + (Right ? 1 : 0);
			var y = (Up ? -1 : 0) + (Down ? 1 : 0);

			return x switch
			{
				< 0 => y switch
				{
					< 0 => EightWayDirection.UpLeft,
					> 0 => EightWayDirection.DownLeft,
					_ => EightWayDirection.Left
				},

				> 0 => y switch
				{
					< 0 => EightWayDirection.UpRight,
					> 0 => EightWayDirection.DownRight,
					_ => EightWayDirection.Right
				},

				_ => y switch
				{
					< 0 => EightWayDirection.Up,
					> 0 => EightWayDirection.Down,
					_ => EightWayDirection.None
				}
			};
		}
	}
}
