/*
 * Drives a body drawn as three stacked animated sprites: a spacesuit, plus limbs and extremities
 * that carry the walk and jump cycles. Init must run first, because every other method uses the
 * three child sprites it looks up. Eight-way animations go to all three sprites or to the
 * spacesuit alone. Walk, jump and stop calls go only to limbs and extremities, so the spacesuit
 * keeps whatever eight-way animation it last got.
 */
using Godot;

namespace Atomcraft {
  // The Snowman avatar is made of three sprites
  // One for the main spacesuit body, the others for the walking limbs and
  // extremities
  [GlobalClass]
  public partial class AvatarBodySnowman : Node2D, IAvatarBody {
    AnimatedSprite2D Spacesuit;
    AnimatedSprite2D Limbs;
    AnimatedSprite2D Extremities;

    AvatarSettings Settings;

    public IAvatarBody Init() {
      Spacesuit = GetNode<AnimatedSprite2D>("Spacesuit");
      Limbs = GetNode<AnimatedSprite2D>("Limbs");
      Extremities = GetNode<AnimatedSprite2D>("Extremities");

      return this;
    }

    /// <summary>
    /// The tints are fixed colors, the same whatever settings are passed in.
    /// </summary>
    public void ApplySettings(AvatarSettings settings) {
      Settings = settings;

      Limbs.Modulate = Colors.Gray;
      Extremities.Modulate = Colors.Gray;
      Spacesuit.Modulate = Colors.White;
    }

    public void PlayEightWayAnimOnSpacesuit(EightWayDirection direction) {
      Utils.PlayEightWayAnim(Spacesuit, direction);
    }

    public void PlayEightWayAnim(EightWayDirection direction) {
      Utils.PlayEightWayAnim(Limbs, direction);
      Utils.PlayEightWayAnim(Extremities, direction);
      Utils.PlayEightWayAnim(Spacesuit, direction);
    }

    public void PlayWalkAnim(
        bool isRight,
        float distAlongLateralAccelerationCurve) {
      PlayWalkAnim(
          Limbs,
          isRight,
          distAlongLateralAccelerationCurve);
      PlayWalkAnim(
          Extremities,
          isRight,
          distAlongLateralAccelerationCurve);
    }

    /// <summary>
    /// Play followed at once by Stop leaves each sprite on the chosen walk animation without
    /// advancing it, with SpeedScale back at 1.
    /// </summary>
    public void PlayAndStopWalkAnim(
        bool isRight,
        float distAlongLateralAccelerationCurve) {
      PlayAndStopWalkAnim(
          Limbs,
          isRight,
          distAlongLateralAccelerationCurve);
      PlayAndStopWalkAnim(
          Extremities,
          isRight,
          distAlongLateralAccelerationCurve);
    }

    public void PlayJumpAnim(bool isRight) {
      PlayJumpAnim(Limbs, isRight);
      PlayJumpAnim(Extremities, isRight);
    }

    public void StopWalkAnim() {
      StopWalkAnim(Limbs);
      StopWalkAnim(Extremities);
    }

    /* SetVisible is defined in Godot base class */

    public void Process(float elapsed) {
    }

    private void PlayAndStopWalkAnim(
        AnimatedSprite2D sprite, 
        bool isRight,
        float distAlongLateralAccelerationCurve) {
      PlayWalkAnim(
          sprite,
          isRight,
          distAlongLateralAccelerationCurve);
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
      sprite.Stop();
      // SpeedScale goes back to 1 because PlayJumpAnim never sets it, and a jump would otherwise
      // run at the last walk speed.
      sprite.SpeedScale = 1f;
    }

    private void PlayWalkAnim(
        AnimatedSprite2D sprite, bool isRight, 
        float distAlongLateralAccelerationCurve) { 
      if (isRight) {
        sprite.Play("walk right");
      } else {
        sprite.Play("walk left");
      }
      // Speed grows linearly with the curve distance: 0.5 gives SpeedScale 3, and 0 gives 0, which
      // freezes the walk cycle.
      float footAnimSpeed = distAlongLateralAccelerationCurve * 6;
      sprite.SpeedScale = footAnimSpeed;
    }
  }
}
