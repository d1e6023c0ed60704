/*
 * Drives a human avatar drawn as three stacked animated sprites (suit, limbs and extremities),
 * which Init finds as child nodes, so Init must run before any other call. ApplySettings tints the
 * suit and darkens the limbs from the same color. Eight-way facing animations reach all three
 * layers. Walk and jump animations change only limbs and extremities, leaving the suit on its last
 * facing animation.
 */
using Godot;

namespace Atomcraft
{
	public partial class AvatarBodyHuman : Node2D, IAvatarBody
	{
		private AnimatedSprite2D Spacesuit;
		private AnimatedSprite2D Limbs;
		private AnimatedSprite2D Extremities;

		private AvatarSettings Settings;

		public IAvatarBody Init()
		{
			Spacesuit = GetNode<AnimatedSprite2D>("Spacesuit");
			Limbs = GetNode<AnimatedSprite2D>("Limbs");
			Extremities = GetNode<AnimatedSprite2D>("Extremities");

			return this;
		}

		public void ApplySettings(AvatarSettings settings) {
			Settings = settings;
			// Limbs get the suit color blended with black at weight 0.33, so they stay a darker
			// shade of the suit.
			Limbs.Modulate = Utils.GetInterpolatedColor(Settings.SpacesuitColor, Colors.Black, 0.33f);
			Spacesuit.Modulate = Settings.SpacesuitColor;
		}

		public void PlayEightWayAnimOnSpacesuit(EightWayDirection direction) {
			Utils.PlayEightWayAnim(Spacesuit, direction);
		}

		public void PlayEightWayAnim(EightWayDirection direction) {
			Utils.PlayEightWayAnim(Limbs, direction);
			Utils.PlayEightWayAnim(Extremities, direction);
			Utils.PlayEightWayAnim(Spacesuit, direction);
		}

		public void PlayWalkAnim(bool isRight, float distAlongLateralAccelerationCurve) {
			PlayWalkAnim(Limbs, isRight, distAlongLateralAccelerationCurve);
			PlayWalkAnim(Extremities, isRight, distAlongLateralAccelerationCurve);
		}

		public void PlayAndStopWalkAnim(bool isRight, float distAlongLateralAccelerationCurve) {
			PlayAndStopWalkAnim(Limbs, isRight, distAlongLateralAccelerationCurve);
			PlayAndStopWalkAnim(Extremities, isRight, distAlongLateralAccelerationCurve);
		}

		public void PlayJumpAnim(bool isRight) {
			PlayJumpAnim(Limbs, isRight);
			PlayJumpAnim(Extremities, isRight);
		}

		public void StopWalkAnim() {
			StopWalkAnim(Limbs);
			StopWalkAnim(Extremities);
		}

		public void Process(float elapsed) { }

		#region private methods
		private void PlayAndStopWalkAnim(AnimatedSprite2D sprite, bool isRight, float distAlongLateralAccelerationCurve) {
			// Leaves the sprite set to the chosen walk animation but stopped.
			PlayWalkAnim(sprite, isRight, distAlongLateralAccelerationCurve);
			StopWalkAnim(sprite);
		}

		private void PlayJumpAnim(AnimatedSprite2D sprite, bool isRight) {
			if (isRight) {
				sprite.Play("jump right");
			} else {
				sprite.Play("jump left");
			}
		}

		private void StopWalkAnim(AnimatedSprite2D sprite) {
			// SpeedScale is reset to 1 so a later animation does not inherit the walk speed.
			sprite.Stop();
			sprite.SpeedScale = 1;
		}

		private void PlayWalkAnim(AnimatedSprite2D sprite, bool isRight, float distAlongLateralAccelerationCurve) {
			if (isRight) {
				sprite.Play("walk right");
			} else {
				sprite.Play("walk left");
			}
			// Walk playback speed scales with progress along the acceleration curve. For example,
			// 0.5 gives 3x speed, and 0 freezes the animation.
			float speedScale = distAlongLateralAccelerationCurve * 6;

			sprite.SpeedScale = speedScale;
		}
		#endregion
	}
}
