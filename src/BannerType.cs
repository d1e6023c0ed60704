/*
 * Base for banner controls exposing an ID, setup and localization refresh.
 */
using Godot;

public abstract partial class BannerType : Control
{
    public abstract BannerId ID { get; }
    public abstract void Init();
    public abstract void OnLocalizationChanged();
}
