/*
 * Keeps one pool of craftable buttons in a vertical container and reuses it across category
 * switches. SetCraftables hides every button, then fills and shows one button per material id in
 * the chosen category. It creates new buttons from a prefab only when the pool is too small.
 * Refresh and OnLocalizationChanged forward to every pooled button, hidden ones included.
 */
namespace Atomcraft;

using Godot;
using System;
using System.Collections.Generic;

public partial class CraftablesList : Control
{
    public static CraftablesList Instance { get; private set; }

    public VBoxContainer VBoxContainer { get; private set; }
    public List<CraftableButton> CraftableButtons { get; private set; } = new List<CraftableButton>();

    public CraftablesList Init()
    {
        // A repeat Init leaves the existing Instance in place and returns null to the caller.
        if (Instance != null)
        {
            GD.PrintErr("CraftablesList instance already exists!");
            return null;
        }
        Instance = this;

        VBoxContainer = GetNode<VBoxContainer>("VBoxContainer");
        return this;
    }

    public void OnLocalizationChanged()
    {
        foreach (var craftableBtn in CraftableButtons)
            craftableBtn.OnLocalizationChanged();
    }

    public void Refresh()
    {
        foreach (var craftableBtn in CraftableButtons)
            craftableBtn.Refresh();
    }

    public void SetCraftables(CraftableCategory category)
    {
        foreach (var craftableBtn in CraftableButtons)
            craftableBtn.Hide();

        // Show all CraftableButtons that are in the category
        int shown = 0;
        // Example: with a pool of 3 buttons and a category of 5 ids, ids 0-2 reuse existing
        // buttons and ids 3 and 4 instantiate and append new ones, leaving a pool of 5.
        for (int id = 0; id < category.MaterialTypeIds.Count; id++)
        {
            var craftable = Craftables.Get(category.MaterialTypeIds[id]);

            if (id >= CraftableButtons.Count)
            {
                var craftableBtn = Prefabs.CraftableButton.Instantiate<CraftableButton>();
                craftableBtn.Init();
                VBoxContainer.AddChild(craftableBtn);
                CraftableButtons.Add(craftableBtn);
            }

            CraftableButtons[shown].SetCraftable(craftable);
            CraftableButtons[shown].Show();
            shown++;
        }
    }

    public void PressFirstButton()
    {
        if (CraftableButtons.Count > 0)
            CraftableButtons[0].OnButtonPressed();
    }
}
