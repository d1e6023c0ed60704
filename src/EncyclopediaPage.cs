/*
 * Abstract Godot Control base for encyclopedia pages: an ID, setup, and open/close/per-frame
 * hooks.
 */
using Godot;

public abstract partial class EncyclopediaPage : Control
{
    public abstract EncyclopediaPage Init();

    public abstract EncyclopediaPageId ID { get; set; }

    public abstract void OnOpen();
    public abstract void OnClose();
    public abstract void Process(float delta);
}
