/*
 * Keeps the pinned reaction types and the tracked material ids in static lists and shows them
 * through a fixed pool of child UI elements found under VBoxContainer. Init must run first: it
 * collects the elements, wires the unpin-all button and creates both lists, which stay null until
 * then. The two toggle methods add or remove an entry, drop the oldest entry once there are more
 * entries than elements, then call RefreshShared. RefreshShared maps entries onto elements by
 * index, hides unused elements, shows the panel only while something is pinned or tracked, and
 * refreshes the guide windows.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class PinnedReactions : Control
{
    public static List<short> TrackedMaterialTypeIds { get; private set; } = null!;
    public static List<ReactionType> PinnedReactionTypes { get; private set; } = null!;

    private List<TrackedMaterialUIElement> TrackedMaterialUIElements = null!;
    private List<ReactionTypeUIElement> ReactionTypeUIElements = null!;

    private BasicButton ButtonUnpinAll = null!;

    /// <summary>
    /// Checks if <c>materialTypeId</c> is an <b>input</b> of any pinned reactions. 
    /// </summary>
    public static bool InputContains(short materialTypeId)
    {
        // Needs Init to have run, since PinnedReactionTypes is created there; with nothing pinned
        // the loop is skipped and the result is false.
        foreach (var reactionType in PinnedReactionTypes)
        {
            // Reaction inputs are keyed by material name, so the id is converted before the
            // lookup.
            string materialName = Materials.ToMaterialName(materialTypeId);
            if (reactionType.Inputs.Keys.Contains(materialName))
                return true;
        }
        return false;
    }

    public PinnedReactions Init()
    {
        TrackedMaterialUIElements = new List<TrackedMaterialUIElement>();
        ReactionTypeUIElements = new List<ReactionTypeUIElement>();

        var vBoxContainer = GetNode<VBoxContainer>("VBoxContainer");
        // Element order in the container sets slot order, so pinned entry i is always shown by the
        // i-th matching child; children of other types are ignored.
        for (int i = 0; i < vBoxContainer.GetChildCount(); i++)
        {
            var child = vBoxContainer.GetChild(i);
            if (child is TrackedMaterialUIElement trackedMaterialUIElement)
            {
                trackedMaterialUIElement.Init(isPinnedTrackedMaterial: true);
                TrackedMaterialUIElements.Add(trackedMaterialUIElement);
            }
            if (child is ReactionTypeUIElement reactionTypeUIElement)
            {
                reactionTypeUIElement.Init(isPinnedReactionTypeUIElement: true);
                ReactionTypeUIElements.Add(reactionTypeUIElement);
            }
        }

        ButtonUnpinAll = GetNode<BasicButton>("ButtonUnpinAll")
            .Init("HUD_BUTTON_UNPIN_ALL");
        ButtonUnpinAll.Pressed += OnPressed_ButtonUnpinAll;

        // Each Init replaces the shared static lists, so anything pinned before is dropped.
        TrackedMaterialTypeIds = new List<short>();
        PinnedReactionTypes = new List<ReactionType>();

        return this;
    }

    public void OnLocalizationChanged()
    {
        ButtonUnpinAll.OnLocalizationChanged();
        foreach (var reactionTypeUIElement in ReactionTypeUIElements)
            reactionTypeUIElement.OnLocalizationChanged();
    }

    private void OnPressed_ButtonUnpinAll()
    {
        // Hides elements directly instead of going through RefreshShared, so
        // GuideWindow.RefreshAll is not called on this path.
        TrackedMaterialTypeIds.Clear();
        PinnedReactionTypes.Clear();
        foreach (var trackedMaterialUIElement in TrackedMaterialUIElements)
            trackedMaterialUIElement.Visible = false;
        foreach (var reactionTypeUIElement in ReactionTypeUIElements)
            reactionTypeUIElement.Visible = false;
        Visible = false;
    }

    public bool IsPinned(ReactionType reactionType) =>
        PinnedReactionTypes.Contains(reactionType);

    public bool IsTracked(short materialTypeId) =>
        TrackedMaterialTypeIds.Contains(materialTypeId);

    public bool IsTrackingAny() =>
          TrackedMaterialTypeIds.Count > 0;

    /// <summary>
    /// Returns result
    /// </summary>
    public bool SetPinnedReactionType(ReactionType reactionType)
    {
        Audio.Play(AudioCueTypes.HUB_WINDOW_TICK);
           
        // Toggles membership, so calling it twice with the same reaction type unpins it again.
        if (PinnedReactionTypes.Contains(reactionType))
            PinnedReactionTypes.Remove(reactionType);
        else 
            PinnedReactionTypes.Add(reactionType);

        // Evicts the oldest pin: with 3 elements and pins [A,B,C], pinning D gives [A,B,C,D], then
        // A is removed, leaving [B,C,D].
        if (PinnedReactionTypes.Count > ReactionTypeUIElements.Count)
            PinnedReactionTypes.RemoveAt(0);

        RefreshShared();
        // True means the reaction type is now pinned. With no elements at all, a new entry is
        // added and evicted at once, so the result is false.
        return PinnedReactionTypes.Contains(reactionType);
    }

    /// <summary>
    /// Returns result
    /// </summary>
    public bool SetTrackedMaterialTypeId(short materialTypeId)
    {
        Audio.Play(AudioCueTypes.HUB_WINDOW_TICK);

        if (TrackedMaterialTypeIds.Contains(materialTypeId))
            TrackedMaterialTypeIds.Remove(materialTypeId);
        else
            TrackedMaterialTypeIds.Add(materialTypeId);

        // Same eviction as for reactions, bounded by the number of tracked-material elements.
        if (TrackedMaterialTypeIds.Count > TrackedMaterialUIElements.Count)
            TrackedMaterialTypeIds.RemoveAt(0);

        RefreshShared();
        return TrackedMaterialTypeIds.Contains(materialTypeId);
    }

    private void RefreshShared()
    {
        for (int i = 0; i < ReactionTypeUIElements.Count; i++)
        {
            // The null value is never passed on; the element is only updated when i is within the
            // pinned list.
            var reactionType = i < PinnedReactionTypes.Count ? PinnedReactionTypes[i] : null;
            if (i < PinnedReactionTypes.Count)
            {
                ReactionTypeUIElements[i].SetReactionType(reactionType);
                ReactionTypeUIElements[i].Visible = true;
            }
            else
            {
                ReactionTypeUIElements[i].Visible = false;
            }
        }
        for (int i = 0; i < TrackedMaterialUIElements.Count; i++)
        {
            short? materialTypeId = i < TrackedMaterialTypeIds.Count ? TrackedMaterialTypeIds[i] : null;
            if (i < TrackedMaterialTypeIds.Count)
            {
                TrackedMaterialUIElements[i].SetMaterialTypeId(materialTypeId!.Value);
                TrackedMaterialUIElements[i].Visible = true;
            }
            else
            {
                TrackedMaterialUIElements[i].Visible = false;
            }
        }

        // The panel hides itself once both lists are empty.
        Visible = PinnedReactionTypes.Count > 0 ||
                  TrackedMaterialTypeIds.Count > 0;

        GuideWindow.RefreshAll();
    }
}
