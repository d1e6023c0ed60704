using Atomcraft;
using Godot;

/// <summary>
/// Values follow declaration order, so inserting a member shifts every later value.
/// </summary>
public enum HelpGuideNodeId
{
    HelpGuideSystemPage_0,
    HelpGuideSystemPage_1,
    HelpGuideSystemPage_2,
    HelpGuideSystemPage_3,
    Spaceship,
    Spectrum,
    SpaceOverview,
    Collision,
    Atom,
    Collider,

    tmp11,
    tmp12,
    tmp13,
    tmp14,

    tmp21,
    tmp22,
    tmp23,

    Reclamation
}

namespace Atomcraft
{
    public abstract partial class HelpScreen : Control
    {
        /// <summary>
        /// Returns the screen itself, so creating it and calling Init can be chained.
        /// </summary>
        public abstract HelpScreen Init(string locIdTitle);
        public abstract HelpGuideNodeId ID { get; }

        public abstract void OnOpen();
        public abstract void OnClose();

        public abstract void OnLocalizationChanged();

        public abstract void Process(float delta);
    }
}
