/*
 * Binds eight avatar child nodes to friend character types, then starts them jumping and ticks
 * them all each frame. Init must run before EnterScene or Process, because FriendAvatars is only
 * created there.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class EndingFriends : Control
{
    private List<EndingAvatar> FriendAvatars;
    /// <summary>
    /// This array is paired by position with FriendNPCTypeNames, even though the two lists are in
    /// different orders.
    /// </summary>
    private string[] FriendActorTypeNames = new string[] {
        "Bee NPC", "Dog NPC", "Fire NPC", "Mushroom NPC", "Reaper NPC", "Robot NPC", "Slug NPC", "Snowman NPC"
    };

    private CharacterTypeIndex[] FriendNPCTypeNames = new CharacterTypeIndex[] {
        CharacterTypeIndex.Slug, CharacterTypeIndex.Robot, CharacterTypeIndex.Fire, CharacterTypeIndex.Mushroom,
        CharacterTypeIndex.Snowman, CharacterTypeIndex.Dog, CharacterTypeIndex.Bee, CharacterTypeIndex.Reaper
    };
    public void Init()
    {
        FriendAvatars = new List<EndingAvatar>();

        // Get avatars Avatar1 through Avatar8
        for (int i = 1; i <= 8; i++)
        {
            EndingAvatar avatar = GetNode<EndingAvatar>($"Avatar{i}");
            // Avatar{i} takes entry i-1 from both arrays. Avatar1 gets "Bee NPC" together with
            // CharacterTypeIndex.Slug.
            avatar.Init(FriendActorTypeNames[i - 1], FriendNPCTypeNames[i - 1]);
            FriendAvatars.Add(avatar);
        }
    }

    public void EnterScene()
    {
        foreach (EndingAvatar avatar in FriendAvatars)
        {
            avatar.StartJumpingToNewTarget();
        }
    }

    public void Process(float delta)
    {
        foreach (EndingAvatar avatar in FriendAvatars)
        {
            avatar.Process(delta);
        }
    }

}
