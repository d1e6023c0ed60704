/*
 * Abstract window contract: Init returns the window itself, plus open, close, localization and
 * per-frame hooks.
 */
using Godot;

namespace Atomcraft;

public abstract partial class UIWindow : Control
{
    public abstract UIWindow Init();
    public abstract WindowId ID { get; }

    public abstract void OnOpen();

    public abstract void OnClose();

    public abstract void OnLocalizationChanged();

    public abstract void Process(float delta);
}
