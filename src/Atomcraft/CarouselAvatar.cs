/*
 * Shows one avatar in a carousel slot, and pressing its button advances the carousel to the index
 * stored by Init.
 */
using Godot;


namespace Atomcraft;

public partial class CarouselAvatar : Control
{
  public Avatar Avatar { get; private set; }
  private Button Button;
  private int SpotlightAvatarIndex;

  public void Init(int index)
  {
    SpotlightAvatarIndex = index;
    Avatar = GetNode<Avatar>("Avatar");
    Button = GetNode<Button>("Button");
    Button.Pressed += OnButtonPressed;
  }

  private void OnButtonPressed()
  {
    AvatarCarousel.AdvanceToSpotlightAvatarIndex(SpotlightAvatarIndex);
  }
}
