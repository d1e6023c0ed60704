/*
 * A registry that maps spawn type names to loaded scenes. Init must run before
 * RegisterSpawnablePrefab, because Init creates the dictionary.
 */
using Godot;
using System.Collections.Generic;

public static class SpawnTypes
{
    private static Dictionary<string, PackedScene> SpawnablePrefabs;
    public static void Init()
    {
        SpawnablePrefabs = new Dictionary<string, PackedScene>();
        RegisterSpawnablePrefab("Slime", "res://Prefabs/AI_Slime.tscn");
    }

    public static void RegisterSpawnablePrefab(string type, string path)
    {
        PackedScene prefab = (PackedScene)ResourceLoader.Load(path);
        // A failed load is only logged, so the type still registers with a null scene.
        if (prefab == null)
        {
            GD.PrintErr($"Failed to load AI Slime scene from path: {path}");
        }
        else
        {
            GD.Print("AI Slime scene loaded successfully.");
        }
        // For a duplicate name the first registration is kept and the newly loaded scene is
        // discarded.
        if (SpawnablePrefabs.ContainsKey(type))
        {
            GD.PrintErr($"Spawnable prefab '{type}' is already registered.");
            return;
        }
        SpawnablePrefabs[type] = prefab;
    }
    
}
