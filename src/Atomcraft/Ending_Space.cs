/*
 * Runs the space ending scene: it shows the lead ship plus whichever of the other eight ships the
 * save data marks as friendly, recenters the fleet by how many there are, and plays the coda text,
 * music and achievement. Init must run once before EnterScene, and Process is then called every
 * frame; once the crawl finishes, pressing accept fades out and returns to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace Atomcraft;

public partial class Ending_Space : TextureRect
{
    private TextCrawlWithSizeFitter TextCrawl;

    private Control ShipParentNode;
    private List<EndingShip> Ships;
    private const float PARENT_NODE_X_OFFSET = -75.0f;

    public void Init()
    {
        TextCrawl = GetNode<TextCrawlWithSizeFitter>("TextCrawl");
        TextCrawl.Init();

        ShipParentNode = GetNode<Control>("Ships");
        Ships = new List<EndingShip>();
        // Ships[i] holds the node Spaceship_{i+1}, so list index 0 is Spaceship_1.
        for (int i = 1; i <= 9; i++)
        {
            EndingShip ship = ShipParentNode.GetNode<EndingShip>($"Spaceship_{i}");
            ship.Init();
            Ships.Add(ship);
        }

        Hide();
    }

    public void EnterScene()
    {
        InterplanetaryTravel.SetFadeInDuration(1.0f);

        Ships[0].Show();
        int[] friendlyShipIndices = Game.SaveData_World.GetIndicesOfFriendlyShips();
        // Index 0 stays visible regardless of the friendly list; every other ship shows only if
        // its list index is returned.
        for (int i = 1; i < Ships.Count; i++)
        {
            Ships[i].Visible = friendlyShipIndices.Contains(i);
        }

        // Example: 4 returned indices gives 3 / 9 * -75 = -25, and 1 index gives no shift.
        float parentOffsetX = (friendlyShipIndices.Length - 1) / 9.0f * PARENT_NODE_X_OFFSET;
        Vector2 newParentOffsetVector = new Vector2(parentOffsetX, ShipParentNode.Position.Y);
        ShipParentNode.Position = newParentOffsetVector;


        Show();

        TextCrawl.StartReadingInCrawlText(Tr("ENDING_ESCAPE_WITH_FRIENDS_CODA"));

        Achievements.Grant(Achievements.ENDING_2);

        Audio.Play(AudioCueTypes.MUSIC_ENDTHEME_PART3_ESCAPE);
    }

    public void Process(float delta)
    {
        foreach (EndingShip ship in Ships)
        {
            ship.Process(delta);
        }


        if (!TextCrawl.IsTextFinished)
        {
            TextCrawl.Process(delta);
        }
        else if (Input.IsActionJustPressed("UI_ACCEPT"))
        {
            // The one-second timer matches the one-second fade, so the menu loads after the screen
            // has gone dark, and the timer frees itself once fired.
            InterplanetaryTravel.SetFadeOutDuration(1.0f);
            Timer fadeoutTimer = new Timer
            {
                OneShot = true,
                WaitTime = 1,
            };
            AddChild(fadeoutTimer);
            fadeoutTimer.Start();
            fadeoutTimer.Timeout += () =>
            {
                Game.Instance.ExitToMainMenu();
                fadeoutTimer.QueueFree();
            };
        }
    }
}
