/*
 * Holds one player's simulated state and the operations that query and change it: name and id, a
 * growable list of inventory stacks, fixed arrays of 8 tool, 3 gear and 32 equipment slots, and
 * the set of discovered element atomic numbers. Three constructors build it: from a save record,
 * from a full network state, or as a copy of another snapshot. The save path remaps material and
 * equipment ids through the save's lookup tables when present, then merges duplicate stacks.
 * Adding material by type goes through AddMaterialPrioritizingExistingStacks, which also records
 * newly held elements here and in the world save data. Spending goes through the cost checks and
 * Remove, and equipment is addressed either by row/slot pairs through GetToolSlot or by
 * ToolboxSlotId through GetContents and SetContents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;


namespace Atomcraft
{
    /// <summary>
    /// Every constructor fills each entry of the slot arrays with a slot object, so the methods
    /// below read entries without null checks. An empty slot carries ToolTypeId -1 or
    /// MaterialTypeId -1; it is not a null entry.
    /// </summary>
    public class SimPlayerSnapshot
    {
        /// <summary>
        /// Used to find this player's record in the world save data when a new element is
        /// discovered.
        /// </summary>
        public string PlayerName;
        /// <summary>
        /// Compared with Avatars.LocalPlayerId by IsLocal, and matched by
        /// SimSnapshot.GetPlayerSnapshot.
        /// </summary>
        public int PlayerId;

        /// <summary>
        /// Neither index is set by the constructors below, so both start at 0, and the copy
        /// constructor does not carry them over.
        /// </summary>
        public int CurrentMaterialSlotIndex;
        public int CurrentToolSlotIndex;

        /// <summary>
        /// Stacks of materials, where MaterialTypeId -1 marks an empty slot. The list has no fixed
        /// length: it takes the saved or received slot count, and
        /// AddMaterialPrioritizingExistingStacks appends a slot when no existing one accepts the
        /// material.
        /// </summary>
        public List<SimInventorySlot> InventorySlots;
        /// <summary>
        /// Fixed at 8 entries by every constructor; this is row 0 for GetToolSlot.
        /// </summary>
        public SimToolSlot[] ToolSlots;
        /// <summary>
        /// Fixed at 3 entries. Entry 0 is the headgear slot read by GetHeadgearTypeId and
        /// GetEquippedHatTypeName, and SetContents runs equip side effects when this array changes.
        /// </summary>
        public SimToolSlot[] GearSlots;
        /// <summary>
        /// Fixed at 32 entries, which GetToolSlot addresses as four rows of 8 (rows 1 to 4).
        /// </summary>
        public SimToolSlot[] EquipmentSlots;

        /// <summary>
        /// Only the save-data constructor fills these 90-entry arrays; the network and copy
        /// constructors leave them null.
        /// </summary>
        public string[] InventorySlotMaterialNames;
        public bool[] InventorySlotLockStatuses;

        /// <summary>
        /// Atomic numbers of the elements this player has held. It is filled from the save and from
        /// inventory contents, and extended when AddMaterialPrioritizingExistingStacks first adds
        /// an element.
        /// </summary>
        public HashSet<int> ElementDiscovery;


        /// <summary>
        /// Maps a toolbar position to a slot. Row 0 indexes ToolSlots directly, and each later row
        /// is a block of 8 in EquipmentSlots, so slot 3 on row 2 gives 3 + (2 - 1) * 8 = 11. For
        /// every row, slotIndex must be 0 to 7 or null is returned with no log. An equipment index
        /// outside 0 to 31, such as row 5 slot 0 giving 32, logs an error and also returns null.
        /// </summary>
        public SimToolSlot GetToolSlot(int slotIndex, int toolbeltRow)
        {
            if (slotIndex < 0 || slotIndex >= ToolSlots.Length)
            {
                return null;
            }

            if (toolbeltRow == 0)
            {
                return ToolSlots[slotIndex];
            }
            else
            {
                int i = slotIndex + (toolbeltRow - 1) * 8;

                if (i < 0 || i >= EquipmentSlots.Length)
                {
                    GD.PrintErr($"GetToolSlot: Invalid equipment slot index {i} calculated from toolbeltRow {toolbeltRow} and slotIndex {slotIndex}");
                    return null;
                }
                return EquipmentSlots[i];
            }
        }


        /// <summary>
        /// True when this snapshot belongs to the player on this machine; SetContents uses it to
        /// limit gear side effects to the local avatar.
        /// </summary>
        public bool IsLocal
        {
            get => PlayerId == Avatars.LocalPlayerId;
        }


        //Returns -1 for an empty slot, otherwise returns the equipment type id for the
        //item in the slot.
        public int GetContents(ToolboxSlotId slotId)
        {
            // SlotIndex is not range-checked, so an index outside its array throws. Only an
            // unrecognised slot type yields -1 without reading a slot.
            switch (slotId.SlotType)
            {
                case ToolboxSlotType.Tool:
                    {
                        return ToolSlots[slotId.SlotIndex].ToolTypeId;
                    }
                case ToolboxSlotType.Gear:
                    {
                        int hatIndex = slotId.SlotIndex;
                        return GearSlots[hatIndex].ToolTypeId;
                    }
                case ToolboxSlotType.Equipment:
                    {
                        return EquipmentSlots[slotId.SlotIndex].ToolTypeId;
                    }
                default:
                    {
                        return -1;
                    }
            }
        }

        /// <summary>
        /// Replaces the slot object rather than changing it, so a SimToolSlot reference taken
        /// earlier (for example from GetToolSlot) no longer refers to the stored slot. Slot types
        /// other than the three handled change nothing.
        /// </summary>
        public void SetContents(ToolboxSlotId slotId, int equipmentTypeId)
        {
            switch (slotId.SlotType)
            {
                case ToolboxSlotType.Tool:
                {
                        ToolSlots[slotId.SlotIndex] = new SimToolSlot(equipmentTypeId);
                        break;
                    }
                case ToolboxSlotType.Gear:
                    {
                        int hatIndex = slotId.SlotIndex;
                        GearSlots[hatIndex] = new SimToolSlot(equipmentTypeId);
                        // For the local player only, gear takes effect at once. A type id that
                        // resolves is used on the local player and avatar. An id that resolves to
                        // nothing in gear slot 0 removes the avatar's headgear and refreshes the
                        // toolbox window. For other players only the array changes.
                        ToolType equipmentType = Data.ToolTypes.Get(equipmentTypeId);
                        if (IsLocal)
                        {

                            if (equipmentType != null)
                            {
                                GD.Print($"SimPlayerSnapshot: equipping gear {equipmentType.Name} in slot {slotId.SlotIndex}");
                                equipmentType.TryUse(Players.Local, Avatars.LocalAvatar);
                               
                            }
                            else if (slotId.SlotIndex == 0)
                            {
                                
                                Avatars.LocalAvatar.SetHeadgear(null);
                                ToolboxWindow.Refresh();
                            }
                        }

                        break;
                    }
                        
                case ToolboxSlotType.Equipment:
                    {
                        EquipmentSlots[slotId.SlotIndex] = new SimToolSlot(equipmentTypeId);
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads gear slot 0, the headgear slot; an empty slot yields -1.
        /// </summary>
        public int GetHeadgearTypeId()
        {
            return GearSlots[0].ToolTypeId;
        }


        /// <summary>
        /// Builds the snapshot from a saved player record. When the save carries lookup tables from
        /// saved ids to names, each saved id is turned into a name and resolved against the types
        /// loaded now, so the stored ids become the ids currently in use; without tables, ids are
        /// taken as saved. The steps end with element discovery and then CombineSimilarMaterials.
        /// </summary>
        public SimPlayerSnapshot(SaveData_Player saveData, int playerId)
        {
            PlayerName = saveData.PlayerName;
            PlayerId = playerId;

            // The capacity of 90 matches the name and lock arrays below, but the list takes
            // exactly as many slots as the save holds.
            InventorySlots = new List<SimInventorySlot>(90);

            //if we have mod data then we need to translate the material type ids
            if (saveData.BaseMaterialIdLookupTable != null)
            {
                // Each saved slot adds exactly one slot in every outcome. A saved id missing from
                // the table gives an empty slot with no log; a name that no current material
                // matches gives an empty slot and an error.
                for (int i = 0; i < saveData.InventorySlots.Length; i++)
                {
                    short materialTypeId = saveData.InventorySlots[i].MaterialTypeId;
                    
                    
                    if (saveData.BaseMaterialIdLookupTable.ContainsKey(materialTypeId))
                    {
                        string materialTypeName = saveData.BaseMaterialIdLookupTable[materialTypeId];

                        
                        if (Materials.TryGetBaseMaterialId(materialTypeName, out short convertedMaterialTypeId))
                        {
                            InventorySlots.Add(new SimInventorySlot(convertedMaterialTypeId, saveData.InventorySlots[i].Amount));
                        }
                        else
                        {
                            InventorySlots.Add(new SimInventorySlot());
                            GD.PrintErr($"SimPlayerSnapshot: could not find converted materialTypeId for MaterialTypeName {materialTypeName} from save data!");
                        }
                    }
                    else
                    {
                        InventorySlots.Add(new SimInventorySlot());
                    }
                    

                }

             
            }
            else
            {
                // With no table, each saved slot is copied with its id unchanged.
                for (int i = 0; i < saveData.InventorySlots.Length; i++)
                {
                    InventorySlots.Add(new SimInventorySlot(saveData.InventorySlots[i]));
                }

               
            }

            // Exactly 90 entries are copied, so the save's arrays must hold at least 90 or the
            // copy throws; any extra entries are ignored. The lock statuses below follow the same
            // rule.
            InventorySlotMaterialNames = new string[90];
            for (int i = 0; i < 90; i++)
            {
                InventorySlotMaterialNames[i] = saveData.InventorySlotMaterialNames[i];
            }

            InventorySlotLockStatuses = new bool[90];
            for (int i = 0; i < 90; i++)
            {
                InventorySlotLockStatuses[i] = saveData.InventorySlotLockStatuses[i];
            }

            
            //if we have mod data then we need to translate the equipment type ids
            if (saveData.EquipmentTypeIdLookupTable != null)
            {
                // In this branch the loops run over the saved array lengths while the target
                // arrays are fixed at 8, 3 and 32. A save with longer arrays throws, and entries
                // beyond the saved length are filled with empty slots.
                ToolSlots = new SimToolSlot[8];
                // Only tool slots have a fallback. An id absent from the table is kept as saved
                // when it names a tool type loaded now; otherwise the slot is emptied. Gear and
                // equipment ids absent from the table are emptied.
                for (int equipSlotIndex = 0; equipSlotIndex < saveData.ToolSlots.Length; equipSlotIndex++)
                {
                    int saveDataEquipmentTypeId = saveData.ToolSlots[equipSlotIndex].ToolTypeId;
                    if (saveData.EquipmentTypeIdLookupTable.ContainsKey(saveDataEquipmentTypeId))
                    {
                        string equipmentTypeName = saveData.EquipmentTypeIdLookupTable[saveDataEquipmentTypeId];
                        if (Data.ToolTypes.TryGetID(equipmentTypeName, out int equipmentTypeId))
                        {
                            ToolSlots[equipSlotIndex] = new SimToolSlot(equipmentTypeId);
                        }
                        else
                        {
                            ToolSlots[equipSlotIndex] = new SimToolSlot();
                            GD.PrintErr($"SimPlayerSnapshot: could not find converted equipmentTypeId for EquipmentTypeName {equipmentTypeName} from save data!");
                        }
                    }
                    else
                    {

                        ToolType equipmentType;
                        if (Data.ToolTypes.TryGet(saveDataEquipmentTypeId, out equipmentType))
                        {
                            ToolSlots[equipSlotIndex] = new SimToolSlot(saveDataEquipmentTypeId);
                        }
                        else
                        {
                            ToolSlots[equipSlotIndex] = new SimToolSlot();
                            if (equipmentType != null)
                            {
                                GD.PrintErr($"SimPlayerSnapshot: could not find absolute equipmentTypeId for EquipmentTypeName {equipmentType.Name} from save data!");
                            }
                           
                        }
                    }
                }

                // Pads the tail when the save held fewer than 8 tool slots, so no entry stays
                // null.
                for (int equipSlotIndex = saveData.ToolSlots.Length; equipSlotIndex < ToolSlots.Length; equipSlotIndex++)
                {
                    ToolSlots[equipSlotIndex] = new SimToolSlot();
                }

                GearSlots = new SimToolSlot[3];
                // Same name-based mapping as the tool slots, without the direct-id fallback.
                for (int equipSlotIndex = 0; equipSlotIndex < saveData.GearSlots.Length; equipSlotIndex++)
                {
                    int saveDataEquipmentTypeId = saveData.GearSlots[equipSlotIndex].ToolTypeId;
                    if (saveData.EquipmentTypeIdLookupTable.ContainsKey(saveDataEquipmentTypeId))
                    {
                        string equipmentTypeName = saveData.EquipmentTypeIdLookupTable[saveDataEquipmentTypeId];
                        if (Data.ToolTypes.TryGetID(equipmentTypeName, out int equipmentTypeId))
                        {
                            GearSlots[equipSlotIndex] = new SimToolSlot(equipmentTypeId);
                        }
                        else
                        {
                            GearSlots[equipSlotIndex] = new SimToolSlot();
                            GD.PrintErr($"SimPlayerSnapshot: could not find converted equipmentTypeId for EquipmentTypeName {equipmentTypeName} from save data!");
                        }
                    }
                    else
                    {

                        GearSlots[equipSlotIndex] = new SimToolSlot();
                    }
                }


                // Pads gear slots the save did not cover.
                for (int equipSlotIndex = saveData.GearSlots.Length; equipSlotIndex < GearSlots.Length; equipSlotIndex++)
                {
                    GearSlots[equipSlotIndex] = new SimToolSlot();
                }

                EquipmentSlots = new SimToolSlot[32];
                for (int equipSlotIndex = 0; equipSlotIndex < saveData.EquipmentSlots.Length; equipSlotIndex++)
                {
                    int saveDataEquipmentTypeId = saveData.EquipmentSlots[equipSlotIndex].ToolTypeId;
                    if (saveData.EquipmentTypeIdLookupTable.ContainsKey(saveDataEquipmentTypeId))
                    {
                        string equipmentTypeName = saveData.EquipmentTypeIdLookupTable[saveDataEquipmentTypeId];
                        if (Data.ToolTypes.TryGetID(equipmentTypeName, out int equipmentTypeId))
                        {
                            EquipmentSlots[equipSlotIndex] = new SimToolSlot(equipmentTypeId);
                        }
                        else
                        {
                            EquipmentSlots[equipSlotIndex] = new SimToolSlot();
                            GD.PrintErr($"SimPlayerSnapshot: could not find converted equipmentTypeId for EquipmentTypeName {equipmentTypeName} from save data!");
                        }
                    }
                    else
                    {

                        EquipmentSlots[equipSlotIndex] = new SimToolSlot();
                    }
                }
                // Pads equipment slots the save did not cover, up to 32.
                for (int equipSlotIndex = saveData.EquipmentSlots.Length; equipSlotIndex < EquipmentSlots.Length; equipSlotIndex++)
                {
                    EquipmentSlots[equipSlotIndex] = new SimToolSlot();
                }
            }

            //otherwise we can just load directly from the save data into the sim data
            else
            {
                // Copies min(saved length, 8) slots and fills the rest with empty ones, so saved
                // entries past 8 are dropped. Gear (3) and equipment (32) below follow the same
                // pattern.
                ToolSlots = new SimToolSlot[8];
                for (int i = 0; i < ToolSlots.Length; i++)
                {
                    if (i < saveData.ToolSlots.Length)
                    {
                        ToolSlots[i] = new SimToolSlot(saveData.ToolSlots[i]);
                    }
                    else
                    {
                        ToolSlots[i] = new SimToolSlot();
                    }
                }

                GearSlots = new SimToolSlot[3];
                for (int i = 0; i < GearSlots.Length; i++)
                {
                    if (i < saveData.GearSlots.Length)
                    {
                        GearSlots[i] = new SimToolSlot(saveData.GearSlots[i]);
                    }
                    else
                    {
                        GearSlots[i] = new SimToolSlot();
                    }
                }

                EquipmentSlots = new SimToolSlot[32];
                for (int i = 0; i < EquipmentSlots.Length; i++)
                {
                    if (i < saveData.EquipmentSlots.Length)
                    {
                        EquipmentSlots[i] = new SimToolSlot(saveData.EquipmentSlots[i]);
                    }
                    else
                    {
                        EquipmentSlots[i] = new SimToolSlot();
                    }
                }
            }


           

            // A null discovery list in the save is treated as empty.
            ElementDiscovery = new HashSet<int>();
            if (saveData.ElementDiscovery != null)
            {
                foreach(int atomicNumber in saveData.ElementDiscovery)
                {
                    ElementDiscovery.Add(atomicNumber);
                }
            }

            //ensure all materials in inventory are registered in the element discovery
            foreach (SimInventorySlot slot in InventorySlots)
            {
                // Materials with no name are skipped. A named material counts only when its name
                // is an element name, and the set ignores atomic numbers it already holds.
                string materialName = Materials.ToMaterialName(slot.MaterialTypeId);

                if (materialName == null)
                    continue;

                //if its an element add it to the discovery
                if (Atoms.ElementNameToAtomicNumber.TryGetValue(materialName, out int atomicNumber))
                {
                    ElementDiscovery.Add(atomicNumber);
                }
            }

            // Runs last, so the merge works on the already remapped slots. It keeps the slot count
            // but moves stacks to the first free slots, so saved positions are not kept, and the
            // 90-entry name and lock arrays are not reordered with them.
            CombineSimilarMaterials();
        }

        /// <summary>
        /// Logs each tool slot's type id in slot order and changes no state.
        /// </summary>
        public void PrintOutToolSlots()
        {
            foreach (var slot in ToolSlots)
            {
                GD.Print($"SimPlayerSnapshot->ToolSlot: ToolTypeId={slot.ToolTypeId}");
            }
        }

        /// <summary>
        /// Merges stacks of the same material. It totals the amounts per material id, skipping
        /// empty -1 slots, clears every slot, then refills from the first empty slot onward, with
        /// AddMaterial deciding how much each slot takes. For slots [A 30, B 5, A 20] the totals
        /// are A 50 and B 5; if one slot accepts 50, the result is [A 50, B 5, empty]. The slot
        /// count never changes.
        /// </summary>
        private void CombineSimilarMaterials()
        {
            Dictionary<short, int> materialCounts = new Dictionary<short, int>();

            for (int i = 0; i < InventorySlots.Count; i++)
            {
                short materialTypeId = InventorySlots[i].MaterialTypeId;
                int amount = InventorySlots[i].Amount;

                if (materialTypeId != -1)
                {
                    if (!materialCounts.ContainsKey(materialTypeId))
                    {
                        materialCounts[materialTypeId] = 0;
                    }
                    materialCounts[materialTypeId] += amount;
                }
            }

            // clear all inventory slots
            for (int i = 0; i < InventorySlots.Count; i++)
            {
                // Slots are cleared rather than removed, so the list keeps its length for the
                // refill below.
                InventorySlots[i].Clear();
            }

            // add materials back to inventory
            foreach (KeyValuePair<short, int> materialCount in materialCounts)
            {
                short materialTypeId = materialCount.Key;
                int amount = materialCount.Value;

                // loop to ensure all materials are added (careful to avoid loops when information is wrong)
                // also handles case where one material has a huge amount of stacks
                while (amount > 0)
                {
                    // search for open slot
                    int emptySlotIndex = -1;
                    for (int i = 0; i < InventorySlots.Count; i++)
                    {
                        if (InventorySlots[i].IsEmpty())
                        {
                            emptySlotIndex = i;
                            break;
                        }
                    }

                    // if no slot remaining we simply won't add them
                    if (emptySlotIndex == -1)
                    {
                        // Whatever is still unplaced for this material is dropped once no slot is
                        // empty.
                        GD.PrintErr($"SimPlayerSnapshot: Not enough inventory slots to combine materials!");
                        break;
                    }

                    // add materials
                    InventorySlotAddResult result = InventorySlots[emptySlotIndex].AddMaterial(materialTypeId, amount);
                    // AmountAdded is what this slot accepted. The loop repeats with the remainder,
                    // so one material can span several slots when its total is more than one slot
                    // holds.
                    amount -= result.AmountAdded;
                }
            }
        }

        /// <summary>
        /// Counts matching slots across all three arrays; passing -1 counts the empty slots.
        /// </summary>
        public int GetCountOfEquipmentType(int equipmentTypeId)
        {
            int count = 0;
            foreach(var slot in ToolSlots)
            {
                if(slot.ToolTypeId == equipmentTypeId)
                {
                    count++;
                }
            }
            foreach (var slot in GearSlots)
            {
                if(slot.ToolTypeId == equipmentTypeId)
                {
                    count++;
                }
            }
            foreach (var slot in EquipmentSlots)
            {
                if(slot.ToolTypeId == equipmentTypeId)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Builds from a full network state. Exactly 8 tool, 3 gear and 32 equipment entries are
        /// read, so the incoming arrays must be at least that long, while the inventory takes the
        /// incoming length. Unlike the save path, no ids are remapped, stacks are not merged,
        /// discovery starts empty and the name and lock arrays stay null.
        /// </summary>
        public SimPlayerSnapshot(NetPlayerFullState netPlayerFullState)
        {
            PlayerName = netPlayerFullState.Username;
            PlayerId = netPlayerFullState.PlayerID;

            InventorySlots = new List<SimInventorySlot>();
            for (int i = 0; i < netPlayerFullState.InventorySlots.Length; i++)
            {
                InventorySlots.Add(new SimInventorySlot(netPlayerFullState.InventorySlots[i]));
            }

            ToolSlots = new SimToolSlot[8];
            for (int i = 0; i < 8; i++)
            {
                ToolSlots[i] = new SimToolSlot(netPlayerFullState.ToolSlots[i]);
            }

            GearSlots = new SimToolSlot[3];
            for (int i = 0; i < 3; i++)
            {
                GearSlots[i] = new SimToolSlot(netPlayerFullState.GearSlots[i]);
            }

            EquipmentSlots = new SimToolSlot[32];
            for (int i = 0; i < 32; i++)
            {
                EquipmentSlots[i] = new SimToolSlot(netPlayerFullState.EquipmentSlots[i]);
            }

            ElementDiscovery = new HashSet<int>();
        }

        /// <summary>
        /// Copies another snapshot slot by slot through each slot type's copy constructor, filling
        /// the fixed arrays with empty slots up to 8, 3 and 32 if the source is shorter. The
        /// discovery set is rebuilt, so later changes to one snapshot's set do not reach the other.
        /// The current slot indices and the name and lock arrays are not carried over.
        /// </summary>
        public SimPlayerSnapshot(SimPlayerSnapshot snapshot)
        {
            PlayerName = snapshot.PlayerName;
            PlayerId = snapshot.PlayerId;

            InventorySlots = new List<SimInventorySlot>();
            for (int i = 0; i < snapshot.InventorySlots.Count; i++)
            {
                if (i < snapshot.InventorySlots.Count)
                {
                    InventorySlots.Add(new SimInventorySlot(snapshot.InventorySlots[i]));
                }
                else
                {
                    InventorySlots.Add(new SimInventorySlot());
                }
            }

            ToolSlots = new SimToolSlot[8];
            for (int i = 0; i < 8; i++)
            {
                if (i < snapshot.ToolSlots.Length)
                {
                    ToolSlots[i] = new SimToolSlot(snapshot.ToolSlots[i]);
                }
                else
                {
                    ToolSlots[i] = new SimToolSlot();
                }
            }

            GearSlots = new SimToolSlot[3];
            for (int i = 0; i < 3; i++)
            {
                if (i < snapshot.GearSlots.Length)
                {
                    GearSlots[i] = new SimToolSlot(snapshot.GearSlots[i]);
                }
                else
                {
                    GearSlots[i] = new SimToolSlot();
                }
            }

            EquipmentSlots = new SimToolSlot[32];
            for (int i = 0; i < 32; i++)
            {
                if (i < snapshot.EquipmentSlots.Length)
                {
                    EquipmentSlots[i] = new SimToolSlot(snapshot.EquipmentSlots[i]);
                }
                else
                {
                    EquipmentSlots[i] = new SimToolSlot();
                }
            }

            ElementDiscovery = new HashSet<int>();

            foreach (int atomicNumber in snapshot.ElementDiscovery)
            {
                ElementDiscovery.Add(atomicNumber);
            }
        }

        /// <summary>
        /// Scans from index 0 and returns the first empty tool slot, or -1 when all 8 are full.
        /// </summary>
        public int GetFirstEmptyToolSlotIndex()
        {
            for (int i = 0; i < ToolSlots.Length; i++)
            {
                if (ToolSlots[i].IsEmpty())
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Scans from index 0 and returns the first empty equipment slot, or -1 when all 32 are
        /// full.
        /// </summary>
        public int GetFirstEmptyEquipmentSlotIndex()
        {
            for (int i = 0; i < EquipmentSlots.Length; i++)
            {
                if (EquipmentSlots[i].IsEmpty())
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Short forms of the two searches above.
        /// </summary>
        public bool HasSpaceForEquipment()
        {
            return GetFirstEmptyEquipmentSlotIndex() != -1;
        }

        public bool HasSpaceForTool()
        {
            return GetFirstEmptyToolSlotIndex() != -1;
        }

        /// <summary>
        /// Looks at gear slot 0 only. Returns null when that slot is empty (-1) or when its id no
        /// longer resolves to a tool type.
        /// </summary>
        public string GetEquippedHatTypeName()
        {
            SimToolSlot hatSlot = GearSlots[0];
            if (hatSlot.ToolTypeId == -1)
            {
                return null;
            }
            else
            {
                ToolType hatType = Data.ToolTypes.Get(hatSlot.ToolTypeId);
                if (hatType == null)
                {
                    return null;
                }
                else
                {
                    return hatType.Name;
                }
            }
        }

        /// <summary>
        /// Searches equipment, then tool, then gear slots and stops at the first match. Gear counts
        /// here, while IsPlayerWearing checks only gear.
        /// </summary>
        public bool HasEquipment(int equipmentTypeId)
        {
            foreach (var slot in EquipmentSlots)
            {
                if (slot.ToolTypeId == equipmentTypeId)
                {
                    return true;
                }
            }

            foreach (var slot in ToolSlots)
            {
                if (slot.ToolTypeId == equipmentTypeId)
                {
                    return true;
                }
            }

            foreach (var slot in GearSlots)
            {
                if (slot.ToolTypeId == equipmentTypeId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any tool or equipment slot is empty; gear slots are not considered. Tool slots
        /// count for every item, so a true result does not by itself mean GiveEquipment will place
        /// a non-toolbar item, which uses only equipment slots.
        /// </summary>
        public bool IsThereRoomForEquipment()
        {
            for (int i = 0; i < ToolSlots.Length; i++)
            {
                if (ToolSlots[i].IsEmpty())
                {
                    return true;
                }
            }
            for (int i = 0; i < EquipmentSlots.Length; i++)
            {
                if (EquipmentSlots[i].IsEmpty())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Places one item of the given type. Toolbar items take the first empty tool slot and fall
        /// back to equipment slots when the toolbar is full; other slot types go straight to
        /// equipment slots. Gear slots are never filled here. Returns false for an id with no tool
        /// type or when no suitable slot is free.
        /// </summary>
        public bool GiveEquipment(int equipmentTypeId)
        {
            ToolType equipmentType = Data.ToolTypes.Get(equipmentTypeId);
            if (equipmentType == null)
            {
                return false;
            }

            //if we can put it in a tool slot then check for one
            if (equipmentType.SlotType == EquipmentSlotType.Toolbar)
            {
                //check for first empty tool slot
                int toolSlotIndex = GetFirstEmptyToolSlotIndex();

                //if found then put the equipment in the slot
                if (toolSlotIndex != -1)
                {
                    ToolSlots[toolSlotIndex] = new SimToolSlot(equipmentTypeId);
                    return true;
                }
            }

            //get the first empty equipment slot index
            int equipmentSlotIndex = GetFirstEmptyEquipmentSlotIndex();

            //if we found one then put the equipment in the slot
            if (equipmentSlotIndex != -1)
            {
                EquipmentSlots[equipmentSlotIndex] = new SimToolSlot(equipmentTypeId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears only the first matching slot, looking in tool, then equipment, then gear slots.
        /// Unlike SetContents, it sets the existing slot's contents to -1 instead of replacing the
        /// slot object.
        /// </summary>
        public bool RemoveEquipmentType(int equipmentTypeId)
        {
            //check tool slots
            for (int i = 0; i < ToolSlots.Length; i++)
            {
                if (ToolSlots[i].ToolTypeId == equipmentTypeId)
                {
                    ToolSlots[i].SetContents(-1);
                    return true;
                }
            }

            //check equipment slots
            for (int i = 0; i < EquipmentSlots.Length; i++)
            {
                if (EquipmentSlots[i].ToolTypeId == equipmentTypeId)
                {
                    EquipmentSlots[i].SetContents(-1);
                    return true;
                }
            }

            //check gear slots
            for (int i = 0; i < GearSlots.Length; i++)
            {
                if (GearSlots[i].ToolTypeId == equipmentTypeId)
                {
                    GearSlots[i].SetContents(-1);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Empties the slot that GetToolSlot resolves for this slot/row pair and reports whether it
        /// held anything. The pair must resolve to a slot, since the result is used without a null
        /// check.
        /// </summary>
        public bool RemoveEquipment(int toolbarSlot, int toolbeltRow)
        {
            SimToolSlot slot = GetToolSlot(toolbarSlot, toolbeltRow);
            if (slot.ToolTypeId != -1)
            {
                slot.SetContents(-1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Currency is stored as an ordinary material, so it stacks and can spill into new slots
        /// like any other; the add result is discarded.
        /// </summary>
        public void AddCurrency(int amount)
        {
            AddMaterialPrioritizingExistingStacks(Materials.CURRENCY, amount);
        }

        /// <summary>
        /// Passes -1 for no selected slot, so the search goes straight from the existing stack to
        /// the other slots.
        /// </summary>
        public InventorySlotAddResult AddMaterialPrioritizingExistingStacks(short materialTypeId, int amount)
        {
            return AddMaterialPrioritizingExistingStacks(materialTypeId, amount, -1);
        }

        /// <summary>
        /// Places material in this order: the first slot already holding it, then the selected slot
        /// unless it is -1, then every other slot from index 0, and finally a new slot appended to
        /// the list. Each step subtracts what it placed. For 100 units where the existing stack
        /// takes 40 and no other slot accepts any, 60 land in a new slot and the returned
        /// AmountAdded is 60, not 100, because the result describes the last step only.
        /// </summary>
        public InventorySlotAddResult AddMaterialPrioritizingExistingStacks(short materialTypeId, int amount, int selectedInventorySlotId)
        {
            InventorySlotAddResult result = new InventorySlotAddResult() { Type = InventorySlotAddResultType.Failed_InventorySlotFull, AmountAdded = 0, InventorySlotId = -1 };

            //search for an inventory slot that already contains a stake of the material
            int currentContainerSlotIndex = -1;
            for (int i = 0; i < InventorySlots.Count; i += 1)
            {
                if (InventorySlots[i].MaterialTypeId == materialTypeId)
                {
                    currentContainerSlotIndex = i;
                    break;
                }
            }

            // if this material is an element add it too element collection  log
            string materialName = Materials.ToMaterialName(materialTypeId);
            // Discovery is recorded before placement and does not depend on how much is added.
            if(materialName != null)
            {
                if (Atoms.ElementNameToAtomicNumber.TryGetValue(materialName, out int atomicNumber))
                {
                    if (!ElementDiscovery.Contains(atomicNumber))
                    {
                        ElementDiscovery.Add(atomicNumber);

                        // update local player simple state so if save happens it is up to date
                        if(Game.SaveData_World.GetPlayer(PlayerName, out SaveData_Player playerData))
                        {
                            playerData.ElementDiscovery.Add(atomicNumber);
                        }

                        // The popup and the Discord presence update run only on the local host;
                        // other machines record the discovery silently.
                        if (Game.IsLocalHost)
                        {
                            Gameplay.AchievementPopUp.ShowPopUpForDiscoveringElement(materialTypeId);

                            //update our discord rich presense when player finds a new element
                            DiscordIntegration.UpdatePresence();
                        }

                    }
                }
            }
            

            //if we found a stack of the material then add to it if it's not full
            if (currentContainerSlotIndex != -1)
            {
                // The existing stack may take only part of the amount; the remainder carries on to
                // the next step.
                result = InventorySlots[currentContainerSlotIndex].AddMaterial(materialTypeId, amount);
                amount -= result.AmountAdded;

                //if that is the case then we are done
                if (result.Type == InventorySlotAddResultType.Success)
                {
                    return result;
                }

                //otherwise we need to place the rest in another slot
            }

            //check if there's a selected inventory slot
            if (selectedInventorySlotId != -1)
            {
                //then add the material to that position if possible
                result = InventorySlots[selectedInventorySlotId].AddMaterial(materialTypeId, amount);
                // selectedInventorySlotId is used as a list index without a range check, so it
                // must be -1 or a valid slot.
                amount -= result.AmountAdded;

                //if that is the case then we are done
                if (result.Type == InventorySlotAddResultType.Success)
                {
                    return result;
                }

                //otherwise we need to place the rest in another slot
            }

            //otherwise find an empty slot for the material
            for (int i = 0; i < InventorySlots.Count; i++)
            {
                //skip the slots we've already tried
                if (i == currentContainerSlotIndex || i == selectedInventorySlotId)
                    continue;

                //otherwise try to add to the slot
                result = InventorySlots[i].AddMaterial(materialTypeId, amount);
                amount -= result.AmountAdded;

                if (result.Type == InventorySlotAddResultType.Success)
                {
                    return result;
                }

                //otherwise try the next slot
            }

            //otherwise we need to create a new slot
            InventorySlots.Add(new SimInventorySlot(materialTypeId, amount));
            // The appended slot takes all that remains, and InventorySlotId is its index, the new
            // last one. The list can therefore grow past its saved length.
            return new InventorySlotAddResult { Type = InventorySlotAddResultType.Success, AmountAdded = amount, InventorySlotId = InventorySlots.Count - 1 };
        }

        /// <summary>
        /// Matches on id only, so a slot holding the id with amount 0 is still returned; -1 if none
        /// matches. GetFirstInventorySlotIdWithMaterial does the same search.
        /// </summary>
        public int GetSlotIndexContainingMaterial(short materialTypeId)
        {
            for (int i = 0; i < InventorySlots.Count; i++)
            {
                if (InventorySlots[i].MaterialTypeId == materialTypeId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Sums amounts over every stack of the material, giving the same result as
        /// GetAmountOfMaterial.
        /// </summary>
        public int GetAmountOfMaterialType(short materialTypeId)
        {
            int count = 0;
            for (int i = 0; i < InventorySlots.Count; i++)
            {
                if (InventorySlots[i].MaterialTypeId == materialTypeId)
                {
                    count += InventorySlots[i].Amount;
                }
            }
            return count;
        }

        /// <summary>
        /// The index is not range-checked, and neither is the index in GetAmountOfMaterialInSlot
        /// below.
        /// </summary>
        public short GetMaterialIdInSlot(int inventorySlotId)
        {
            return InventorySlots[inventorySlotId].MaterialTypeId;
        }

        /// <summary>
        /// Checks gear slots only.
        /// </summary>
        public bool IsPlayerWearing(int equipmentTypeId)
        {
            foreach (var slot in GearSlots)
            {
                if(slot.ToolTypeId == equipmentTypeId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the total over all stacks is above 0.
        /// </summary>
        public bool Contains(short materialTypeId)
        {
            return GetAmountOfMaterial(materialTypeId) > 0;
        }

        public int GetFirstInventorySlotIdWithMaterial(short materialTypeId)
        {
            for (int i = 0; i < InventorySlots.Count; i++)
            {
                if (InventorySlots[i].MaterialTypeId == materialTypeId)
                {
                    return i;
                }
            }

            return -1;
        }

        public int GetAmountOfMaterial(short materialTypeId)
        {
            int count = 0;
            for (int i = 0; i < InventorySlots.Count; i++)
            {
                if (InventorySlots[i].MaterialTypeId == materialTypeId)
                {
                    count += InventorySlots[i].Amount;
                }
            }

            return count;
        }

        public int GetAmountOfMaterialInSlot(int inventorySlotId)
        {
            return InventorySlots[inventorySlotId].Amount;
        }

        /// <summary>
        /// Returns the distinct non-empty material ids. The list order follows HashSet enumeration
        /// and should not be relied on.
        /// </summary>
        public List<short> GetAllMaterialTypeIdsInInventory()
        {
            HashSet<short> materialTypes = new HashSet<short>();

            for (int i = 0; i < InventorySlots.Count; i++)
            {
                if (InventorySlots[i].MaterialTypeId != -1)
                {
                    materialTypes.Add(InventorySlots[i].MaterialTypeId);
                }
            }

            return new List<short>(materialTypes);
        }

        /// <summary>
        /// Uses the total over all stacks, so stacks of 30 and 25 cover a cost of 50 (55 - 50 = 5
        /// &gt;= 0).
        /// </summary>
        public bool CanAffordMaterialCost(MaterialCost cost)
        {
            return (GetAmountOfMaterial(cost.MaterialTypeId) - cost.Amount) >= 0;

        }
        /// <summary>
        /// Counts the costs that are affordable one by one and succeeds once numberRequired of them
        /// are; -1 means all. Each cost is checked against the full inventory without subtracting
        /// earlier costs, so 60 units cover two separate 50-unit costs of the same material. An
        /// empty list, or numberRequired of 0, returns true.
        /// </summary>
        public bool CanAffordMaterialCosts(List<MaterialCost> costs, int numberRequired = -1)
        {
            
            if (numberRequired == -1)
            {
                numberRequired = costs.Count;
            }

            //check that all the costs can be afforded
            foreach (MaterialCost cost in costs)
            {
                if (CanAffordMaterialCost(cost) == true)
                {
                    numberRequired -= 1;

                    if (numberRequired <= 0)
                        break;
                }
            }

            if (numberRequired > 0)
                return false;

            return true;
        }

        /// <summary>
        /// After the affordability check passes, spends the first numberRequired costs that are
        /// affordable when reached. Each is rechecked after earlier removals, and -1 again means
        /// all. Removal goes through Remove, which takes from stacks in slot order.
        /// </summary>
        public bool TrySpendMaterialCosts(List<MaterialCost> costs, int numberRequired = -1)
        {
            //check that we can afford the costs
            if (CanAffordMaterialCosts(costs, numberRequired) == false)
            {
                return false;
            }

            if (numberRequired == -1)
            {
                numberRequired = costs.Count;
            }

            //spend the costs
            foreach (MaterialCost cost in costs)
            {
                if (CanAffordMaterialCost(cost) == true)
                {
                    Remove(cost.MaterialTypeId, cost.Amount);
                    numberRequired -= 1;

                    if (numberRequired <= 0)
                        break;
                }
                
            }

            return true;
        }

        /// <summary>
        /// Takes from one slot only; the bool comes from the slot's own RemoveMaterial.
        /// </summary>
        public bool RemoveMaterial(int inventorySlotId, int amount)
        {
            return InventorySlots[inventorySlotId].RemoveMaterial(amount);
        }

        public void ClearInventorySlot(int inventorySlotId)
        {
            InventorySlots[inventorySlotId].Clear();
        }

        /// <summary>
        /// Takes from matching stacks in slot order until the amount is covered. With stacks of 30
        /// and 25 and 40 to remove, the first drops to 0 (10 left) and the second drops to 15. If
        /// the stacks hold less than requested, all are taken and the shortfall is not reported.
        /// </summary>
        public void Remove(int materialTypeId, int amountToRemove)
        {
            for (int i = 0; i < InventorySlots.Count; i++)
            {
                if (InventorySlots[i].MaterialTypeId == materialTypeId)
                {
                    if (InventorySlots[i].Amount >= amountToRemove)
                    {
                        InventorySlots[i].RemoveMaterial(amountToRemove);
                        amountToRemove = 0;
                    }
                    else
                    {
                        int amountOfMaterial = InventorySlots[i].Amount;

                        InventorySlots[i].RemoveMaterial(amountOfMaterial);
                        amountToRemove -= amountOfMaterial;
                    }

                    if (amountToRemove <= 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears every stack of the material and returns the total it held, or 0 when there is
        /// none.
        /// </summary>
        public int RemoveAllOfMaterial(short materialTypeId)
        {
            int amountRemoved = 0;
            
            for (int i = 0; i < InventorySlots.Count; i++)
            {
                if (InventorySlots[i].MaterialTypeId == materialTypeId)
                {
                    amountRemoved += InventorySlots[i].Amount;
                    InventorySlots[i].Clear();
                }
            }
            return amountRemoved;
        }

        /// <summary>
        /// Sums Weight times amount per slot; slots whose id has no base material add nothing.
        /// Under C#'s default unchecked arithmetic, a wrap shows as the total dropping below its
        /// previous value, and the total is then clamped to int.MaxValue.
        /// </summary>
        public Weight GetTotalWeightOfInventory()
        {
            int weight = 0;

            for(int i = 0; i < InventorySlots.Count; i++)
            {
                short materialTypeId = InventorySlots[i].MaterialTypeId;
                int amount = InventorySlots[i].Amount;

                BaseMaterial material = Materials.TryGetBaseMaterial(materialTypeId);
                if (material != null)
                {
                    int oldWeight = weight;
                    weight += material.Weight * amount;

                    //if we've wrapped around then set it to max
                    if(weight < oldWeight)
                    {
                        weight = int.MaxValue;
                    }
                }
            }

            return new Weight(weight);
        }

        /// <summary>
        /// Returns the first form of the element that the inventory holds with a positive amount.
        /// Forms are tried in the order Atoms lists their names, not in slot order. Returns -1 when
        /// the atomic number has no entry or no form is held.
        /// </summary>
        public short GetFirstMaterialTypeIdInInventoryToMatchAtomicNumber(int atomicNumber)
        {
            //get the material name with the correct atomic number
            Atoms.AtomicNumberToMaterialNames.TryGetValue(atomicNumber, out string[] materialNames);
            
            //for each material name
            if(materialNames != null)
            foreach(string materialName in materialNames)
            {
                 //get the base material id
                short baseMaterialTypeId = Materials.GetBaseMaterialId(materialName);

                //loop through each of the inventory slots to check for a match
                for (int i = 0; i < InventorySlots.Count; i++)
                {
                        //if we find this base material in the inventory return this material type
                        if (InventorySlots[i].MaterialTypeId == baseMaterialTypeId && InventorySlots[i].Amount > 0)
                        {
                            return baseMaterialTypeId;
                        }
                }
            }

            //if we didn't find anything then return -1
            return -1;
        }

        /// <summary>
        /// Adds up the inventory amounts of every material form listed for the atomic number;
        /// returns 0 when the number has no entry.
        /// </summary>
        public int GetAmountOfElementInAnyForm(int atomicNumber)
        {
            int amountOfElement = 0;

            //get the material name with the correct atomic number
            Atoms.AtomicNumberToMaterialNames.TryGetValue(atomicNumber, out string[] materialNames);

            //for each material name
            if (materialNames != null)
            {
                foreach (string materialName in materialNames)
                {
                    //get the base material id
                    short baseMaterialTypeId = Materials.GetBaseMaterialId(materialName);

                    //add to the total amount of that element
                    amountOfElement += GetAmountOfMaterial(baseMaterialTypeId);
                }
            }

            return amountOfElement;
        }
    }
}
