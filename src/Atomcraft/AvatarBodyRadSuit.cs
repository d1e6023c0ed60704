/*
 * Plays a single-sprite avatar body: the node is itself the animated sprite, so eight-way facing
 * maps directly onto its named animations. Walk and jump requests do nothing, and settings are
 * only stored.
 */
using Godot;

namespace Atomcraft
{
	public partial class AvatarBodyRadSuit : AnimatedSprite2D, IAvatarBody
	{
		private AvatarSettings Settings;

		public IAvatarBody Init()
		{
			return this;
		}

		public void ApplySettings(AvatarSettings settings) {
			Settings = settings;
		}

		/// <summary>
		/// Since PlayWalkAnim is empty, only the stop and the speed reset take effect.
		/// </summary>
		public void PlayAndStopWalkAnim(bool isRight, float distAlongLateralAccelerationCurve) {
			PlayWalkAnim(isRight, distAlongLateralAccelerationCurve);
			StopWalkAnim();
		}

		/// <summary>
		/// With one sprite there is no separate suit layer, so this matches the full eight-way
		/// call.
		/// </summary>
		public void PlayEightWayAnimOnSpacesuit(EightWayDirection direction) {
			PlayEightWayAnim(direction);
		}

		public void PlayEightWayAnim(EightWayDirection direction) {
			switch (direction) {
				case EightWayDirection.None: {
						Play("default");
						break;
					}
				case EightWayDirection.Up: {
						Play("up");
						break;
					}
				case EightWayDirection.Down: {
						Play("down");
						break;
					}
				case EightWayDirection.Left: {
						Play("left");
						break;
					}
				case EightWayDirection.Right: {
						Play("right");
						break;
					}
				case EightWayDirection.UpLeft: {
						Play("up left");
						break;
					}
				case EightWayDirection.UpRight: {
						Play("up right");
						break;
					}
				case EightWayDirection.DownLeft: {
						Play("down left");
						break;
					}
				case EightWayDirection.DownRight: {
						Play("down right");
						break;
					}
				// Unlisted direction values keep whatever animation is already playing.
				default: {
						break;
					}
			}
		}

		public void PlayWalkAnim(bool isRight, float distAlongLateralAccelerationCurve) { }

		public void PlayJumpAnim(bool isRight) { }

		public void StopWalkAnim() {
			Stop();
			SpeedScale = 1;
		}

		public void Process(float elapsed) { }
	}
}
