/*
 * Serializable per-character-type settings for breathing and damage rules, death behaviour, liquid
 * and surface behaviour, and the spaceship, portrait and hat visuals. Most flags default to true,
 * so a type opts out by clearing them.
 */
namespace Atomcraft;

using Godot;

[System.Serializable]
public class CharacterTypeSettings
{
    public bool NeedsToBreathe = true;
    public bool DisappearOnDeath;
    public bool TakesHeatDamage = true;
    public bool TakesHeatContactDamage = true;
    public bool TakesColdDamage = true;
    public bool TakesAcidDamage = true;
    public bool TakesToxicDamage = true;
    public bool ShowSkeletonOnDeath = true;
    public int HeatDamageModifier = 1;
    public bool SinksToBottomOfLiquid;
    public bool IsSlippery;
    public short DeathDropMaterialTypeId = -1;

    public Texture2D SpaceshipInWorld;
    public Texture2D SpaceshipRepairIcon;
    public SpriteFrames Portrait;
    public FontFile PortraitFont;
    public Vector2 HatOffset;
}
