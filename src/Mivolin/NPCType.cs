/*
 * Holds the editable settings for one NPC type: actor, spaceship and hat type names, buy and sell
 * lists, avatar, dialogue, four deal category lists and a super deal. The two lookups map category
 * index 0 to 3 onto Deal1 to Deal4, and any other index logs an error.
 */
using Godot;
using MessagePack;
using System.Collections.Generic;

namespace Atomcraft;

// Editable data structure
public class NPCType
{
    public string NPCActorTypeName;
    public string NPCSpaceshipTypeName;
    public string HatToolTypeName;
    public List<NPCBuyable> Buyables;
    public List<NPCSellable> Sellables;
    public CharacterTypeIndex CharacterTypeIndex;
    public AvatarSettings AvatarSettings;
    public DialogueTree DialogueTree;
    public List<NPCDealSettings> Deal1;
    public List<NPCDealSettings> Deal2;
    public List<NPCDealSettings> Deal3;
    public List<NPCDealSettings> Deal4;
    public NPCSuperDealSettings SuperDeal;

    /// <summary>
    /// dealIndex is not checked here, so an index outside the chosen list makes the List indexer
    /// throw.
    /// </summary>
    public NPCDealSettings GetNPCDealSettings(int categoryIndex, int dealIndex)
    {
        switch (categoryIndex)
        {
            case 0:
                return Deal1[dealIndex];
            case 1:
                return Deal2[dealIndex];
            case 2:
                return Deal3[dealIndex];
            case 3:
                return Deal4[dealIndex];
        }

        // An unknown category, for example 4, falls through to here and yields null.
        GD.PrintErr("Invalid deal index: " + categoryIndex.ToString());

        return null;
    }

    /// <summary>
    /// Gives the valid dealIndex bound for GetNPCDealSettings on the same category, or 0 after
    /// logging for an unknown category.
    /// </summary>
    public int GetNPCDealCountForCategory(int categoryIndex)
    {

        switch (categoryIndex)
        {
            case 0:
                return Deal1.Count;
            case 1:
                return Deal2.Count;
            case 2:
                return Deal3.Count;
            case 3:
                return Deal4.Count;
        }

        GD.PrintErr("Invalid deal index: " + categoryIndex.ToString());

        return 0;
    }
}
