/*
 * Loads avatar hair resources and serves them by index. Init fills one list of button textures and
 * one of sprite frame sets. Get and GetButtonTexture return the entry, or log and return null for
 * an index outside their list. A resource that fails to load is skipped, so later entries shift
 * down and the two lists can differ in length.
 */
using Godot;
using System;
using System.Collections.Generic;

/// <summary>
/// HairStyles provides hair styles for avatar customization.
/// </summary>
public static class HairStyles
{
    private static List<Texture2D> ButtonTextures = new List<Texture2D>();
    private static List<SpriteFrames> List = new List<SpriteFrames>();
    
    public static int Count => List.Count;
    
    public static SpriteFrames Get(int index)
    {
        if (index < 0 || index >= List.Count)
        {
            GD.PrintErr($"Index out of range: {index}");
            return null;
        }
        return List[index];
    }
    
    public static Texture2D GetButtonTexture(int index)
    {
        if (index < 0 || index >= ButtonTextures.Count)
        {
            GD.PrintErr($"Index out of range: {index}");
            return null;
        }
        return ButtonTextures[index];
    }    
    
    public static void Init()
    {
        // Load avatar hair button textures
        for (int i = 1; i < 5; i++)
        {
            // Button textures are numbered from 0 while sprite frames are numbered from 1, so
            // button 0 pairs with Avatar_Hair_1 when both load.
            int index = i - 1;
            string path = $"res://Art/Avatar/Hair/player_customization_hair_{index}.png";
            Texture2D texture = (Texture2D)ResourceLoader.Load(path, cacheMode: ResourceLoader.CacheMode.Reuse);
            if (texture == null)
            {
                GD.PrintErr($"Failed to load hair style button texture from path: {path}");
                continue;
            }
            ButtonTextures.Add(texture);
        }

        // Load avatar hair textures
        for (int i = 1; i < 5; i++)
        {
            string path = $"res://Art/Avatar/Hair/Avatar_Hair_{i}.tres";
            SpriteFrames scene = (SpriteFrames)ResourceLoader.Load(path, cacheMode: ResourceLoader.CacheMode.Reuse);
            if (scene == null)
            {
                GD.PrintErr($"Failed to load hair style scene from path: {path}");
                continue;
            }
            List.Add(scene);
        }
    }
}
