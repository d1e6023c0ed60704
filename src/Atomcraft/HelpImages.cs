/*
 * Caches three texture rectangles on Init. SetImage needs Init to have run first and only changes
 * the first rectangle, leaving the other two as the scene set them.
 */
using Godot;

namespace Atomcraft;

public partial class HelpImages : Control
{
    private TextureRect TextureRect_0;
    private TextureRect TextureRect_1;
    private TextureRect TextureRect_2;

    public HelpImages Init()
    {
        TextureRect_0 = GetNode<TextureRect>("TextureRect_0");
        TextureRect_1 = GetNode<TextureRect>("TextureRect_1");
        TextureRect_2 = GetNode<TextureRect>("TextureRect_2");

        return this;
    }

    public void SetImage(Texture2D image)
    {
        TextureRect_0.Texture = image;
    }
}
