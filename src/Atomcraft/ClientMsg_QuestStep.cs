/*
 * Reports a quest step, and handles GotArtifactDetector apart from every other step. For that
 * step, Receive gives the artifact detector to the local player's snapshot and updates the local
 * quest step, toolbar, HUD visibility and audio without touching the simulation. Every other step
 * goes to Simulation.ReceiveSimInput.
 */
using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_QuestStep : NetMsg
    {
        public SimInput SimInput;
        public QuestStep QuestStep;

        public ClientMsg_QuestStep()
        {
            OP = NetOP.CL_QuestStep;
        }

        public ClientMsg_QuestStep(SimInput simInput, QuestStep questStep)
        {
            OP = NetOP.CL_QuestStep;
            SimInput = simInput;
            QuestStep = questStep;
        }

        public static void SendMessage(QuestStep questStep, int serverPlayerId, int tick)
        {
            // The SimInput carries only the QuestStep command, the player and the tick; the step
            // itself travels in the separate QuestStep field.
            SimInput simInput = new() { Command = SimCommand.QuestStep, PlayerID = serverPlayerId, Tick = tick };
            // The second argument is true only for GotArtifactDetector.
            Client.SendMessage(new ClientMsg_QuestStep(simInput, questStep), questStep == QuestStep.GotArtifactDetector);
        }

        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_QuestStep)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_QuestStep->Receive: couldn't deserialize!");
                return;
            }
            if (thisMsg.QuestStep == QuestStep.GotArtifactDetector)
            {
                // Uses the local player's snapshot, not the PlayerID in the message.
                if (!Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out SimPlayerSnapshot localPlayerSnapshot))
                {
                    GD.PrintErr("ClientMsg_QuestStep->Receive: couldn't get local player snapshot!");
                    return;
                }
                // If no tool type is named "Artifact Detector", an error is logged and the
                // equipment, quest step, HUD and sound all stay unchanged.
                if (!Data.ToolTypes.TryGetID("Artifact Detector", out int toolTypeId))
                {
                    GD.PrintErr("ClientMsg_QuestStep->Receive: couldn't find artifact detector tool type id!");
                }
                else
                {
                    localPlayerSnapshot.GiveEquipment(toolTypeId);
                    Game.LocalQuestStep = QuestStep.GotArtifactDetector;
                    ToolbarHUD.Refresh();
                    Gameplay.RefreshHUDElementVisibility();
                    Audio.Play(AudioCueTypes.CHIME_SUCCESS, true, -1f, false);
                }
                // Returns in both branches, so this step never reaches the simulation.
                return;
            }

            Simulation.ReceiveSimInput(thisMsg.SimInput);
        }
    }
}
