/*
 * Contract for a help page: a caller sets it up with a title key, then drives opening, closing,
 * language changes and frame updates.
 */
using Atomcraft;
using Godot;

namespace Atomcraft
{
    public abstract partial class HelpScreen : Control
    {
        public abstract HelpScreen Init(string locIdTitle);
        public abstract HelpGuideNodeId ID { get; }

        public abstract void OnOpen();
        public abstract void OnClose();

        public abstract void OnLocalizationChanged();

        public abstract void Process(float delta);
    }
}
