/*
 * Holds a spaceship kind's name, animation frames, broken and repaired textures, and repair cost
 * table.
 */
using Godot;
using System.Collections.Generic;
using MessagePack;

namespace Atomcraft
{
    public class NPCSpaceshipType
    {
        public string SpaceshipTypeName;
        public SpriteFrames SpriteFrames;
        public Texture2D Broken;
        public Texture2D Repaired;
        public Dictionary<short, int> RepairCost;
    }
}
