/*
 * Saveable copy of a Blueprint whose pixel grid is re-encoded against a palette built for that
 * blueprint. Each distinct material name gets a small id in NameToInternalId, and Pixels stores
 * those ids, with -1 for cells that map to no material. The parameterless constructor leaves every
 * field unset for deserializers.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using Steamworks;

namespace Atomcraft;

[Serializable]
public class Serializable_Blueprint
{
    public Guid Id;

    public string Name;
    public string Description;
    public string Author;
    public string SteamOwner;
    public DateTime LastEdited;
    public Dictionary<string, short> NameToInternalId;
    public short[,] Pixels; 
    public ulong? SteamOwnerId;

    public Serializable_Blueprint() {}

    public Serializable_Blueprint(Blueprint blueprint)
    {
        // An empty id is replaced by a new Guid only in this copy; the source blueprint keeps its
        // empty id.
        if (blueprint.Id == Guid.Empty)
            Id = Guid.NewGuid();
        else
            Id = blueprint.Id;

        Name = blueprint.Name;
        Description = blueprint.Description;
        Author = blueprint.Author;
        SteamOwnerId = blueprint.SteamOwner?.Id;

        LastEdited = blueprint.LastEdited;

        NameToInternalId = new();

        int width = blueprint.Pixels.GetLength(0);
        int height = blueprint.Pixels.GetLength(1);

        Pixels = new short[width, height];

        // Ids are handed out in first-seen order, scanning x in the outer loop and y in the inner
        // one. If cell (0,0) is Sand and (0,1) is Water, Sand gets 0 and Water gets 1.
        short nextId = 0;

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                short uintMat = blueprint.Pixels[x, y];

                BaseMaterial mat = uintMat.ToMaterial();

                if (mat != null)
                {
                    string matName = mat.Name;

                    if (!NameToInternalId.ContainsKey(matName))
                    {
                        NameToInternalId[matName] = nextId;
                        nextId++;
                    }

                    short myInternalId = NameToInternalId[matName];


                    Pixels[x, y] = myInternalId;
                }
                else
                {
                    //Empty
                    Pixels[x, y] = -1;
                }
            }
        }
    }
}
