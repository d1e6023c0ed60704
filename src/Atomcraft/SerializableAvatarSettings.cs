/*
 * Serializable form of AvatarSettings, wrapping each of the four colors in a SerializableColor and
 * keeping the hair id. The constructor copies from live settings and ToAvatarSettings converts
 * back, so the two are used as a pair for sending and restoring an avatar's look.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class SerializableAvatarSettings 
{
    public SerializableColor HairColor;
    public SerializableColor SkinColor;
    public SerializableColor HelmetColor;
    public SerializableColor SpacesuitColor;
    public int HairId;

    public SerializableAvatarSettings() { }

    public SerializableAvatarSettings(AvatarSettings settings)
    {
        HairColor = new SerializableColor(settings.HairColor);
        SkinColor = new SerializableColor(settings.SkinColor);
        HelmetColor = new SerializableColor(settings.HelmetColor);
        SpacesuitColor = new SerializableColor(settings.SpacesuitColor);
        HairId = settings.HairId;
    }

    /// <summary>
    /// Every color field must be non-null here, since ToColor is called on each one.
    /// </summary>
    public AvatarSettings ToAvatarSettings()
    {
        return new AvatarSettings()
        {
            HairColor = HairColor.ToColor(),
            SkinColor = SkinColor.ToColor(),
            HelmetColor = HelmetColor.ToColor(),
            SpacesuitColor = SpacesuitColor.ToColor(),
            HairId = HairId
        };
    }
}
