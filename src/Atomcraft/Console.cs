/*
 * Runs a drop-down developer console: a panel slides down from above the screen, takes a typed
 * line, splits it into a command word and arguments, and dispatches it to game systems such as
 * cheats, weather, world generation, data export and audio. Init must run first, because it binds
 * the static node references and the history list that every other static member reads. Each frame
 * the host calls ProcessInput to toggle the console or walk the history, and Process to advance
 * the slide animation. Submitted text flows from the LineEdit signal through ProcessCommand into a
 * five-entry history shown in the label. State and timers are static, so all instances share them,
 * and Instance holds whichever one ran Init last.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Atomcraft;

public partial class Console : Control
{
    // ---------------------------------------------------------------------------------------
    public static Console Instance { get; private set; }
    /// <summary>
    /// These node references are static but are set only by Init, so calling Toggle, Process or
    /// ProcessInput before Init would dereference null.
    /// </summary>
    static Godot.Control Panel;
    static Godot.Label Label;
    static Godot.LineEdit LineEdit;

    // PARAMS
    const float PANEL_HEIGHT = 300;
    /// <summary>
    /// Seconds each slide takes. Process divides the remaining time by these to get a 0..1 progress
    /// value, so they must stay above zero.
    /// </summary>
    const float SLIDE_IN_DURATION = 0.185f;
    const float SLIDE_OUT_DURATION = 0.185f;

    // STATE
    static float SlideInTimeRemaining;
    /// <summary>
    /// Counts down from SLIDE_OUT_DURATION to zero while the state is SlidingOut. Together with the
    /// slide-in timer, it is the only input Process uses to position the panel.
    /// </summary>
    static float SlideOutTimeRemaining;
    /// <summary>
    /// Holds typed commands and their '&gt;&gt; ' response lines, oldest first, capped at five
    /// entries by AddToCommandHistory.
    /// </summary>
    static List<string> CommandHistory;

    /// <summary>
    /// True while opening or fully open. A console that is sliding out already counts as closed
    /// here, even though it is still visible.
    /// </summary>
    public static bool IsOpen => State == ConsoleState.Open || State == ConsoleState.SlidingIn;
    /// <summary>
    /// Slide lifecycle: OnOpen and OnClose start the SlidingIn and SlidingOut phases, and Process
    /// finishes them by moving to Open or Hidden.
    /// </summary>
    static ConsoleState State;
    /// <summary>
    /// Cursor into CommandHistory for the history keys. After each logged submission it is set to
    /// Count, one past the newest entry, so the first step back lands on the newest line.
    /// </summary>
    static int CommandHistoryIndex;
    // ---------------------------------------------------------------------------------------
    // GAME EVENTS
    // ---------------------------------------------------------------------------------------
    public void Init()
    {
        // Must run before any static member is used. The node paths expect a child named Panel
        // holding a Label and a LineEdit, and the history starts empty on every Init.
        Instance = this;
        Panel = GetNode<Control>("Panel");
        Label = Panel.GetNode<Label>("Label");
        LineEdit = Panel.GetNode<LineEdit>("LineEdit");
        CommandHistory = new();
        // Every edit passes through OnTextChanged, and pressing Enter hands the text to
        // OnTextEntered.
        LineEdit.TextChanged += OnTextChanged;
        LineEdit.TextSubmitted += OnTextEntered;
        // Starts hidden, as State does, so the first toggle opens it.
        Hide();
    }
    // ---------------------------------------------------------------------------------------
    public static void Toggle()
    {
        // Visibility, not State, picks the branch. The control stays visible until the slide-out
        // finishes, so a toggle during a slide-out calls OnClose again and restarts that slide
        // rather than reopening.
        if (Instance.Visible)
            Instance.OnClose();
        else
            Instance.OnOpen();
    }
    // ---------------------------------------------------------------------------------------
    public void OnOpen()
    {
        // Parks the panel one full height above the top edge before Show, so the slide-in starts
        // off-screen. Process then moves it down to y = 0.
        Panel.GlobalPosition = new(0, -PANEL_HEIGHT);
        SlideInTimeRemaining = SLIDE_IN_DURATION;
        State = ConsoleState.SlidingIn;
        // Clears leftover text and focuses the input so typing goes straight to the console.
        LineEdit.Clear();
        LineEdit.GrabFocus();
        Show();
    }
    // ---------------------------------------------------------------------------------------
    public void OnClose()
    {
        // Only starts the slide-out; the control stays visible until Process hides it. Process
        // recomputes the position from this timer alone, so closing mid slide-in makes the panel
        // jump to y = 0 and slide up from there.
        SlideOutTimeRemaining = SLIDE_OUT_DURATION;
        State = ConsoleState.SlidingOut;
        // Releases keyboard focus while the panel is still animating out.
        LineEdit.ReleaseFocus();
    }
    // ---------------------------------------------------------------------------------------
    void AddToCommandHistory(string command)
    {
        // Appends, then trims to the newest five. Each logged submission adds two entries, so
        // after three submissions (c1 r1 c2 r2 c3 r3) c1 is dropped, and the oldest line shown is
        // a response whose command is gone.
        CommandHistory.Add(command);
        if (CommandHistory.Count > 5)
            CommandHistory.RemoveAt(0);
        // Rebuilds the label from scratch, joining entries with newlines and adding no leading or
        // trailing newline.
        Label.Text = "";
        for (int i = 0; i < CommandHistory.Count; i++)
            Label.Text += (i == 0 ? "" : "\n") + CommandHistory[i];
    }
    // ---------------------------------------------------------------------------------------
    public void OnTextChanged(string text)
    {
        // remove backtic if it exists
        if (text.Contains("`"))
        {
            // Strips every backtick and writes the cleaned string back into the field.
            text = text.Replace("`", "");
            LineEdit.Text = text;
        }
    }
    // ---------------------------------------------------------------------------------------
    public void OnTextEntered(string text)
    {
        // Only Success and Error results are logged. A Failure_UnknownCommand result leaves the
        // history, the label and the cursor untouched.
        var on = ProcessCommand(text);

        if (on.Type == ConsoleCommandResultType.Success)
        {
            AddToCommandHistory(text);
            AddToCommandHistory(">> " + on.Message);
            // Resetting the cursor to Count means the next step back shows the response line just
            // added.
            CommandHistoryIndex = CommandHistory.Count;
        }

        if (on.Type == ConsoleCommandResultType.Error)
        {
            AddToCommandHistory(text);
            AddToCommandHistory(">> " + on.Message);
            CommandHistoryIndex = CommandHistory.Count;
        }

        // Clearing runs for every result type, so unknown input disappears from the field without
        // reaching history.
        LineEdit.Clear();
    }
    // ---------------------------------------------------------------------------------------
    ConsoleCommandResult ProcessCommand(string text)
    {
        // Splits on single spaces and keeps empty entries, so 'set_rems  5' gives ['set_rems', '',
        // '5'], which is two arguments. The first part is the command name, matched
        // case-sensitively by the switch below. Empty input gives [''] and falls to default.
        String[] parts = text.Split(" ");
        if (parts.Length == 0)
        {
            GD.Print("No command entered");
            return new()
            {
                Type = ConsoleCommandResultType.Failure_UnknownCommand,
                Message = "No known command entered"
            };
        }

        var command = parts[0];
        // Copies everything after the command word into args. A bare command gets an empty array.
        var args = new string[parts.Length - 1];
        for (int i = 1; i < parts.Length; ++i)
        args[i - 1] = parts[i];

        switch (command)
        {
            // The toggle cheats flip a static flag, mark the world save as having used cheats, and
            // report the new flag value. Free mode also calls RepairCraftingSystem right after the
            // flip.
            case "free":
                {
                    Cheats.FreeMode = !Cheats.FreeMode;
                    Spaceship.RepairCraftingSystem();
                    Game.SaveData_World.CheatsUsed = true;

                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Free mode set to " + Cheats.FreeMode
                    };
                }

            // Same toggle pattern as free, without the crafting repair.
            case "god":
                {
                    Cheats.God = !Cheats.God;
                    Game.SaveData_World.CheatsUsed = true;
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Invincibility set to " + Cheats.God
                    };
                }

            case "editor":
                {
                    Cheats.EditorEnabled = !Cheats.EditorEnabled;
                    Game.SaveData_World.CheatsUsed = true;
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Editor mode set to " + Cheats.EditorEnabled
                    };
                }

            case "energy":
                {
                    Cheats.Energy = !Cheats.Energy;
                    Game.SaveData_World.CheatsUsed = true;

                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Infinite energy set to " + Cheats.Energy
                    };
                }

            case "count_materials":
                {
                    // Read-only query: reports the size of BaseMaterialsDict and does not mark
                    // cheats as used.
                    var materialCount = Materials.BaseMaterialsDict.Count;
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Total materials: " + materialCount
                    };
                }

            case "give":
                // CheatsUsed is set before the item lookup, so even a give with an unknown name
                // marks the save.
                Game.SaveData_World.CheatsUsed = true;
                string itemString = "";
                // Rejoins the arguments with single spaces so multi-word names survive the split,
                // for example 'give liquid water' yields 'liquid water'. With no arguments the
                // name stays empty.
                for (int i = 0; i < args.Length; ++i)
                {
                    if (i == 0)
                        itemString += args[i];
                    else
                        itemString = itemString + " " + args[i];
                }

                // Materials are tried first, and -1 means none matched. Only then is the tool
                // table searched, so a name found in both resolves to the material.
                var materialTypeId = Materials.ToMaterialTypeId(itemString);

                // The grant goes out as a client message carrying the item kind and id, the
                // selected inventory slot, the local player's id and the current tick. The reply
                // text is built from InventorySlotAddResultType.Success whatever becomes of that
                // message.
                if (materialTypeId != -1)
                {
                    // Play client msg
                    ClientMsg_ConsoleCommand_Give.SendMessage(ConsoleCommandGiveType.Material, materialTypeId, Inventory.CurrentSlotIndex, Client.LocalPlayer.PlayerId, Game.Tick);

                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = Utils.ToString(InventorySlotAddResultType.Success, materialTypeId)
                    };
                }

                // Looks the tool up by name. The id is narrowed to short for the message and used
                // again to fetch the ToolType whose Name goes into the reply.
                if (Data.ToolTypes.TryGetIDFromName(itemString, out int equipmentId)) // Check for tool
                {
                        // Play client msg
                        ClientMsg_ConsoleCommand_Give.SendMessage(ConsoleCommandGiveType.Equipment, (short)equipmentId, Inventory.CurrentSlotIndex, Client.LocalPlayer.PlayerId, Game.Tick);

                        ToolType element = Data.ToolTypes.Get(equipmentId);

                        return new()
                        {
                            Type = ConsoleCommandResultType.Success,
                            Message = element.Name + " added to inventory"
                        };
                }

                // Neither table matched, so this returns Failure_UnknownCommand and OnTextEntered
                // does not log it.
                return new()
                {
                    Type = ConsoleCommandResultType.Failure_UnknownCommand,
                    Message = "Unknown material or tool: " + itemString
                };

            // The three heat commands share one shape: exactly one argument, parsed as a 16-bit
            // integer. A wrong count, a non-number or a value outside -32768..32767 returns Error,
            // which, unlike an unknown item, is logged to history.
            case "heat_conductance_solid":
                if (args.Length != 1)
                {
                    return new()
                    {
                        Type = ConsoleCommandResultType.Error,
                        Message = "Usage: heat_conductance_solid <value>"
                    };
                }
                else
                {
                    if (!short.TryParse(args[0], out var heatConductanceTicksSolid))
                    {
                        return new()
                        {
                            Type = ConsoleCommandResultType.Error,
                            Message = "Invalid value for heat_conductance_solid"
                        };
                    }
                    else
                    {
                        // The parsed value goes straight to Heat with no range check here.
                        Heat.SetHeatConductanceRateSolid(heatConductanceTicksSolid);
                        return new()
                        {
                            Type = ConsoleCommandResultType.Success,
                            Message = $"Set heat solid conductance rate to {heatConductanceTicksSolid}"
                        };
                    }
                }

            // Same handling as heat_conductance_solid, feeding SetHeatConductanceRateAir instead.
            case "heat_conductance_air":
                if (args.Length != 1)
                {
                    return new()
                    {
                        Type = ConsoleCommandResultType.Error,
                        Message = "Usage: heat_conductance_air <value>"
                    };
                }
                else
                {
                    if (!short.TryParse(args[0], out var heatConductanceTicksAir))
                    {
                        return new()
                        {
                            Type = ConsoleCommandResultType.Error,
                            Message = "Invalid value for heat_conductance_air"
                        };
                    }
                    else
                    {
                        Heat.SetHeatConductanceRateAir(heatConductanceTicksAir);
                        return new()
                        {
                            Type = ConsoleCommandResultType.Success,
                            Message = $"Set heat air conductance rate to {heatConductanceTicksAir}"
                        };
                    }
                }

            // Same argument handling as the two conductance commands, feeding SetHeatReturnRate.
            case "heat_return_rate":
                if (args.Length != 1)
                {
                    return new()
                    {
                        Type = ConsoleCommandResultType.Error,
                        Message = "Usage: heat_return_rate <value>"
                    };
                }
                else
                {
                    if (!short.TryParse(args[0], out var heatReturnRate))
                    {
                        return new()
                        {
                            Type = ConsoleCommandResultType.Error,
                            Message = "Invalid value for heat_return_rate"
                        };
                    }
                    else
                    {
                        Heat.SetHeatReturnRate(heatReturnRate);
                        return new()
                        {
                            Type = ConsoleCommandResultType.Success,
                            Message = $"Set heat return rate to {heatReturnRate}"
                        };
                    }
                }

            // Each ending command first moves the local avatar to the spaceship's global position,
            // then triggers its ending. The three commands differ only in the EndingType passed.
            case "ending_1":
                {
                    Game.LocalAvatar.GlobalPosition = Game.World.Spaceship.GlobalPosition;
                    EndingManager.TriggerEnding(EndingType.CrashLanding);
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Triggered ending sequence"
                    };
                }

            case "ending_2":
                {
                    Game.LocalAvatar.GlobalPosition = Game.World.Spaceship.GlobalPosition;
                    EndingManager.TriggerEnding(EndingType.EscapeWithFriends);
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Triggered ending sequence"
                    };
                }

            case "ending_3":
                {
                    Game.LocalAvatar.GlobalPosition = Game.World.Spaceship.GlobalPosition;
                    EndingManager.TriggerEnding(EndingType.Party);
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Triggered ending sequence"
                    };
                }

            // Time and weather commands call Simulation directly and, unlike the toggle cheats, do
            // not set CheatsUsed.
            case "day":
                {
                    Simulation.SetTimeToSunrise();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Time set to day"
                    };
                }
            case "night":
                {
                    Simulation.SetTimeToSunset();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Time set to night"
                    };
                }

            // Each weather command starts one weather mode in Simulation and returns a fixed
            // message.
            case "sunny":
                {
                    Simulation.StartSunny();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Weather set to sunny"
                    };
                }
            
            case "rain":
                {
                    Simulation.StartRainstorm();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Weather set to rain"
                    };
                }
            case "snow":
                {
                    Simulation.StartSnowstorm();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Weather set to snow"
                    };
                }
            case "fog":
                {
                    Simulation.StartFoggy();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Weather set to fog"
                    };
                }
            case "firestorm":
                {
                    Simulation.StartFirestorm();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Weather set to firestorm"
                    };
                }

            case "acid_rain":
                {
                    Simulation.StartAcidRain();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Weather set to acid rain"
                    };
                }

            // Runtime biome generation: one command per biome index 0 to 5, each calling its own
            // ProcGen_3 method.
            case "generate_biome_0":
                {
                    ProcGen_3.GenerateBiome0AtRuntime();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Generated biome 0"
                    };
                }

            case "generate_biome_1":
                {
                    ProcGen_3.GenerateBiome1AtRuntime();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Generated biome 1"
                    };
                }

            case "generate_biome_2":
                {
                    ProcGen_3.GenerateBiome2AtRuntime();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Generated biome 2"
                    };
                }

            case "generate_biome_3":
                {
                    ProcGen_3.GenerateBiome3AtRuntime();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Generated biome 3"
                    };
                }

            case "generate_biome_4":
                {
                    ProcGen_3.GenerateBiome4AtRuntime();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Generated biome 4"
                    };
                }

            case "generate_biome_5":
                {
                    ProcGen_3.GenerateBiome5AtRuntime();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Generated biome 5"
                    };
                }

            // Delegates to Simulation.Test_GiveAllElements and reports success unconditionally.
            case "give_all_elements":
                {
                    Simulation.Test_GiveAllElements();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Gave all elements"
                    };
                }

            // Export commands call one FileManager save method and return a fixed message. The
            // file names in the messages are text only and are not passed to the save calls.
            case "export_all_blueprints":
                {
                    FileManager.SaveBlueprintsToMasterJsonFile();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Exported blueprints to AllBlueprints.json"
                    };
                }

            case "export_all_materials":
                {
                    FileManager.SaveMaterialTypesToMasterJsonFile();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Exported materials to AllMaterials.json"
                    };
                }

            case "export_all_reactions":
                {
                    FileManager.SaveReactionsToMasterJsonFile();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Exported reactions to AllReactions.json"
                    };
                }

            case "export_all_rooms":
                {
                    FileManager.SaveProcGenRoomsToMasterJsonFile();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Exported rooms to AllProcGenRooms.json"
                    };
                }

            // The built and indiv export commands call the user-directory save methods rather than
            // the single master JSON ones.
            case "export_built_materials":
                {
                    FileManager.SaveBuiltMaterialTypesToUserDirectory();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Exported individual built material files to user directory"
                    };
                }

            case "export_indiv_materials":
                {
                    FileManager.SaveMaterialTypesToUserDirectory();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Exported individual material files to user directory"
                    };
                }

            case "export_indiv_reactions":
                {
                    FileManager.SaveReactionsToUserDirectory();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Exported individual reaction files to user directory"
                    };
                }

            case "export_indiv_rooms":
                {
                    FileManager.SaveProcGenRoomsToUserDirectory();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Exported individual room files to user directory"
                    };
                }

            case "map":
                {
                    // Flips the full-map flag, then refreshes the map so the change shows. The
                    // message reads the flag after the flip.
                    WorldMap.ToggleShowEntireMap();
                    WorldMap.Refresh();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Show entire map set to " + WorldMap.ShowEntireMap
                    };
                }

            case "next_music":
                {
                    Audio.PlayNextMusicTrack();
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "playing next music track"
                    };
                }

            case "reload_sounds":
                {
                    GD.Print("Reloading all audio streams for material audio types...");
                    // Logs the two audio-type values before the reload.
                    GD.Print("MaterialAudioTypes.SOLID_MATERIAL: " + MaterialAudioTypes.SOLID_MATERIAL);
                    GD.Print("MaterialAudioTypes.LIQUID_MATERIAL: " + MaterialAudioTypes.LIQUID_MATERIAL);
                    FileManager.UpdateMaterialAudioTypeFromFilePath("user://Sounds/SolidMaterialAudioType.json", MaterialAudioTypes.SOLID_MATERIAL);
                    FileManager.UpdateMaterialAudioTypeFromFilePath("user://Sounds/LiquidMaterialAudioType.json", MaterialAudioTypes.LIQUID_MATERIAL);
                    Audio.UpdateAudioStreamsForMaterialAudioType(MaterialAudioTypes.SOLID_MATERIAL);
                    Audio.UpdateAudioStreamsForMaterialAudioType(MaterialAudioTypes.LIQUID_MATERIAL);
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = "Reloaded all audio streams"
                    };
                }

            case "report_duplicate_formulas":
                {
                    // Material ids grouped by formula. An empty result gets its own message and
                    // returns early.
                    var dupFormulaMaterialIdsDict = Materials.GetMaterialsWithSameFormula();
                    if (dupFormulaMaterialIdsDict.Count == 0)
                    {
                        GD.Print("No duplicate formulas found");
                        return new()
                        {
                            Type = ConsoleCommandResultType.Success,
                            Message = "No duplicate formulas found"
                        };
                    }

                    string message = "";
                    foreach (var pair in dupFormulaMaterialIdsDict)
                    {
                        var id = pair.Key;
                        var materialIds = pair.Value;
                        // Only groups with more than one material are listed. Each line reads
                        // 'key: nameA, nameB' and ends in a newline, using
                        // GetLocalizedNameWithBackup names. If every group holds one material, the
                        // message stays empty.
                        if (materialIds.Count > 1)
                        {
                            // comma separate the material names
                            var materialNames = new List<string>();
                            foreach (var materialId in materialIds)
                            {
                                materialNames.Add(Utils.ToMaterial(materialId).GetLocalizedNameWithBackup());
                            }
                            message += $"{id}: {string.Join(", ", materialNames)}" + "\n";
                        }
                    }
                    GD.Print("Duplicate formulas found: " + message);
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = message
                    };
                }

            case "report_dead_ends":
                {
                    // Names of materials that appear only as reaction outputs, sorted in place and
                    // comma-joined. An empty list gives an empty message.
                    var outputOnlyMaterialNames = ReactionTypes.GetOutputOnlyMaterialNames();
                    outputOnlyMaterialNames.Sort();
                    var message = string.Join(", ", outputOnlyMaterialNames);
                    GD.Print("Output-only materials: " + message);
                    return new()
                    {
                        Type = ConsoleCommandResultType.Success,
                        Message = message
                    };
                }

            case "set_rems":
                {
                    // Takes exactly one argument parsed as a float. float.TryParse without a
                    // format provider follows the current culture's decimal separator.
                    if (args.Length != 1)
                    {
                        return new()
                        {
                            Type = ConsoleCommandResultType.Error,
                            Message = "Usage: set_rems <value>"
                        };
                    }
                    else
                    {
                        if (!float.TryParse(args[0], out var rems))
                        {
                            return new()
                            {
                                Type = ConsoleCommandResultType.Error,
                                Message = "Invalid value for set_rems"
                            };
                        }
                        else
                        {
                            // The parsed value goes unchanged to Gameplay.SetCurrentREMS.
                            Gameplay.SetCurrentREMS(rems);
                            return new()
                            {
                                Type = ConsoleCommandResultType.Success,
                                Message = $"Set current REMS to {rems}"
                            };
                        }
                    }
                }

            // Any other word lands here and returns Failure_UnknownCommand, which OnTextEntered
            // does not log.
            default:
                {
                    return new()
                    {
                        Type = ConsoleCommandResultType.Failure_UnknownCommand,
                        Message = "No known command entered"
                    };
                }
        }
    }
    // ---------------------------------------------------------------------------------------
    static void GetPreviousCommand()
    {
        // Focus is taken before the empty check, so the key focuses the field even with no
        // history.
        LineEdit.GrabFocus();

        if (CommandHistory.Count == 0)
            return;

        // Steps back and clamps at 0, so repeated presses stay on the oldest entry. Example: with
        // Count 5 and the cursor at 5 after a submission, one press shows entry 4, the latest
        // response line.
        CommandHistoryIndex--;
        if (CommandHistoryIndex < 0)
            CommandHistoryIndex = 0;

        LineEdit.Text = CommandHistory[CommandHistoryIndex];
    }
    // ---------------------------------------------------------------------------------------
    static void GetNextCommand()
    {
        LineEdit.GrabFocus();

        if (CommandHistory.Count == 0)
            return;

        // Steps forward. Going past the newest entry clamps the cursor to Count - 1 and empties
        // the field. Example: with Count 5 and the cursor at 4, a press clears the field and
        // leaves the cursor at 4, so the next step back shows entry 3.
        CommandHistoryIndex++;
        if (CommandHistoryIndex >= CommandHistory.Count)
        {
            CommandHistoryIndex = CommandHistory.Count - 1;
            LineEdit.Clear();
            return;
        }

        LineEdit.Text = CommandHistory[CommandHistoryIndex];
    }
    // ---------------------------------------------------------------------------------------
    static void CompleteConsoleCommand()
    {
    }
    // ---------------------------------------------------------------------------------------
    public static void ProcessInput()
    {
        // ---------------------------------------------------------------------------------------
        // NON-GAME CONTROLS
        // ---------------------------------------------------------------------------------------
        // OPEN CONSOLE
        if (Input.IsActionJustPressed("ToggleConsole", false))
            Toggle();

        // GO TO PREVIOUS COMMAND IN HISTORY
        if (Input.IsActionJustPressed("PreviousConsoleCommand", false))
            GetPreviousCommand();

        // GO TO NEXT COMMAND IN HISTORY
        if (Input.IsActionJustPressed("NextConsoleCommand", false))
            GetNextCommand();
    }
    // ---------------------------------------------------------------------------------------
    public static void Process(float delta)
    {
        // Called each frame with delta in seconds. The switch counts down the active timer, and
        // once it reaches zero it clamps the timer, snaps the panel to its end position and moves
        // to Open or Hidden. Only the slide-out finish hides the control.
        switch (State)
        {
            case ConsoleState.SlidingIn:
                SlideInTimeRemaining -= delta;
                if (SlideInTimeRemaining <= 0)
                {
                    SlideInTimeRemaining = 0;
                    Panel.GlobalPosition = new(0, 0);
                    State = ConsoleState.Open;
                }
                break;

            case ConsoleState.SlidingOut:
                SlideOutTimeRemaining -= delta;
                if (SlideOutTimeRemaining <= 0)
                {
                    SlideOutTimeRemaining = 0;
                    Panel.GlobalPosition = new(0, -PANEL_HEIGHT);
                    State = ConsoleState.Hidden;
                    // This is the only place the control is hidden, so Toggle's Visible check
                    // keeps treating the console as shown until the slide-out completes.
                    Instance.Hide();
                }
                break;
        }

        // slide console
        if (State == ConsoleState.SlidingIn)
        {
            // 0.0 to 1.0
            var t = 1 - (SlideInTimeRemaining / SLIDE_IN_DURATION);
            // Maps progress to y from -PANEL_HEIGHT up to 0. Example: with 0.0925 s of 0.185 s
            // left, t = 0.5 and y = -300 + 150 = -150. The switch above already handled the
            // finish, so t here stays below 1.
            Panel.GlobalPosition = new(0, -PANEL_HEIGHT + (PANEL_HEIGHT * t));
        }
        else if (State == ConsoleState.SlidingOut)
        {
            // 1.0 to 0.0
            var t = SlideOutTimeRemaining / SLIDE_OUT_DURATION;
            // Same mapping in reverse: t runs from 1 to 0 as the timer drains, so y moves from 0
            // to -PANEL_HEIGHT. Example: with 0.046 s left, t ≈ 0.25 and y ≈ -225.
            Panel.GlobalPosition = new(0, -PANEL_HEIGHT + (PANEL_HEIGHT * t));
        }
    }
    // ---------------------------------------------------------------------------------------
}
