/*
 * Shows an off-screen arrow pointing from the local avatar toward the spaceship, with a blinking
 * icon beside it. Init must run before Process because it caches the two child nodes that Process
 * uses. Process is meant to be called each frame. It hides both nodes when the world, ship or
 * avatar is missing, when the compass is off, or when the ship is within 200 units. Otherwise it
 * picks an eight-way animation and places the arrow where the direction line from the screen
 * centre meets a 39-pixel inset border.
 */
using System;
using Godot;

namespace Atomcraft;

public partial class CompassArrow : Control
{
    private AnimatedSprite2D Arrow;
    private Sprite2D Icon;


    /// <summary>
    /// Returns this so creation and caching can be chained.
    /// </summary>
    public CompassArrow Init()
    {
        Arrow = GetNode<AnimatedSprite2D>("Arrow");
        Icon = GetNode<Sprite2D>("Icon");
        return this;
    }

    public void Process(float delta)
    {
        if (Game.World == null || Game.World.Spaceship == null || Game.LocalAvatar == null)
        {
            Arrow.Visible = false;
            Icon.Visible = false;
            return;
        }

        if (!InputManager.IsCompassOn)
        {
            Arrow.Visible = false;
            Icon.Visible = false;
            return;
        }

        var direction = Game.World.Spaceship.GlobalPosition - Game.LocalAvatar.GlobalPosition;

        if (direction.Length() < 200f)
        {
            Arrow.Visible = false;
            Icon.Visible = false;
            return;
        }

        Icon.Visible = true;
        Arrow.Visible = true;

        // Blinks the icon on Game.Time: at 3.2 the remainder is 0.2, so it shows, and at 3.7 it
        // hides.
        Icon.Visible = Game.Time % 1f < 0.5f;

        var eightWayDir = Utils.GetEightWayDirection(direction);
        Arrow.Play(eightWayDir.ToString());

        var arrowPos = GetViewportRect().Size / 2f;

        var dirNorm = direction.Normalized();
        var dirNormSlope = dirNorm.Y / dirNorm.X;

        var arrowPos1 = arrowPos;
        // Compares the direction's slope with the viewport's aspect to choose between a side edge
        // and the top or bottom edge. With a 1920x1080 viewport the ratio is 0.5625. A direction
        // with slope 0.2 hits the right edge at X 1881, with Y = 540 + 0.2 * 921 ≈ 724.
        if (Math.Abs(dirNormSlope) < GetViewportRect().Size.Y / GetViewportRect().Size.X)
        {
            if (dirNorm.X > 0)
            {
                arrowPos1.X = GetViewportRect().Size.X - 39f;
                arrowPos1.Y += dirNormSlope * (arrowPos1.X - arrowPos.X);
            }
            else
            {
                arrowPos1.X = 39f;
                arrowPos1.Y += dirNormSlope * (arrowPos1.X - arrowPos.X);
            }
        }
        else
        {
            if (dirNorm.Y > 0)
            {
                arrowPos1.Y = GetViewportRect().Size.Y - 39f;
                arrowPos1.X += (arrowPos1.Y - arrowPos.Y) / dirNormSlope;
            }
            else
            {
                arrowPos1.Y = 39f;
                arrowPos1.X += (arrowPos1.Y - arrowPos.Y) / dirNormSlope;
            }
        }

        Arrow.Position = arrowPos1;

        var iconPos = arrowPos1;
        // A negative radius moves the icon 85 pixels from the arrow back toward the screen centre.
        var radius = -85f;
        iconPos += (iconPos - arrowPos).Normalized() * radius;

        Icon.Position = iconPos;
    }
}
