/*
 * Fades a white flash on a sprite: Flash sets to_white to full, and Process lowers it over 0.35
 * seconds.
 */
using Godot;

namespace Atomcraft
{
    public class FlashShader
    {
        private ShaderMaterial MyShaderMaterial;
        private AnimatedSprite2D AnimatedSprite2D;

        private float FlashAmount;
        private const float FLASH_DURATION = 0.35F;
        private float FlashDurationRemaining;

        public FlashShader(AnimatedSprite2D animatedSprite2D)
        {
            AnimatedSprite2D = animatedSprite2D;
            MyShaderMaterial = AnimatedSprite2D.Material as ShaderMaterial;
        }

        public void Flash()
        {
            FlashAmount = 1.0F;
            FlashDurationRemaining = FLASH_DURATION;
        }

        public void Process(float delta)
        {
            if (FlashDurationRemaining > 0)
            {
                FlashDurationRemaining -= delta;
                // The amount drops linearly by delta divided by the duration. For example, a 0.1 s
                // frame lowers it by about 0.286. It reaches 0 as the remaining time runs out.
                FlashAmount = Mathf.Clamp(FlashAmount - (delta / FLASH_DURATION), 0.0F, 1.0F);
                MyShaderMaterial.SetShaderParameter("to_white", FlashAmount);
            }
        }
    }
}
