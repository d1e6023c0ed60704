/*
 * Shows a scrollable list of blueprint results and keeps a growing pool of entry nodes. Init
 * registers the single static Instance and must run before SetBlueprints, because it fetches the
 * container that new entries are added to. SetBlueprints reuses pooled entries, creates more only
 * when the results outnumber them, and hides any leftovers. Leftover entries are never freed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace Atomcraft;

public partial class BlueprintsList : ScrollContainer
{
    public static BlueprintsList Instance { get; private set; }

    public VBoxContainer VBoxContainer { get; private set; }

    public List<UIBlueprintEntry> BlueprintEntries { get; private set; } = new();

    public BlueprintsList Init()
    {
        if (Instance != null)
        {
            GD.PrintErr("BlueprintsList instance already exists!");
            // A second instance gets null back and never looks up its VBoxContainer.
            return null;
        }

        Instance = this;
        VBoxContainer = GetNode<VBoxContainer>("VBoxContainer");
        return this;
    }

    public void OnLocalizationChanged()
    {
        foreach (UIBlueprintEntry blueprintEntry in BlueprintEntries)
        {
            blueprintEntry.OnLocalizationChanged();
        }
    }

    public void SetBlueprints(List<BlueprintResult> blueprintResults)
    {
        // hide all blueprint entries for now
        foreach (UIBlueprintEntry blueprintEntry in BlueprintEntries)
        {
            blueprintEntry.Hide();
        }

        // create a new blueprint entry for each blueprint result
        int index = 0;
        // index always equals i here. For example, with 3 pooled entries and 5 results, entries 0
        // to 2 are reused and 2 new ones are created; with 2 results, entry 2 stays hidden.
        for (int i = 0; i < blueprintResults.Count; i++)
        {
            BlueprintResult blueprintResult = blueprintResults[i];

            // create a new blueprint entry
            if (i >= BlueprintEntries.Count)
            {
                UIBlueprintEntry blueprintEntry = Prefabs.UIBlueprintEntry.Instantiate<UIBlueprintEntry>();
                blueprintEntry.Init();
                VBoxContainer.AddChild(blueprintEntry);
                BlueprintEntries.Add(blueprintEntry);
            }

            BlueprintEntries[index].SetBlueprintResult(blueprintResult);
            BlueprintEntries[index].Show();

            index += 1;
        }
    }

    public void Refresh()
    {
        foreach (UIBlueprintEntry blueprintEntry in BlueprintEntries)
        {
            // Hidden pooled entries are skipped here, but Process still ticks every entry, hidden
            // or not.
            if (blueprintEntry.Visible)
            {
                blueprintEntry.Refresh();
            }
        }
    }

    public void Process(float elapsed)
    {
        foreach (UIBlueprintEntry blueprintEntry in BlueprintEntries)
        {
            blueprintEntry.Process(elapsed);
        }
    }
}
