/*
 * A non-player avatar that never takes damage, turns to face the local player, and carries NPC
 * type and spaceship data set after creation. AssignNPCData must run before GetNPCPingColor, which
 * reads NPCType's actor type name to pick a ping colour. On death it hides each of its visual
 * parts; the local host also puts the death-drop material into the simulation at its tile
 * position, and then the node frees itself.
 */
using Godot;
using System.Runtime.CompilerServices;

namespace Atomcraft;

public partial class NPC : Avatar
{
    public NPCType NPCType { get; private set; }
    public NPCSpaceship NPCSpaceship { get; private set; }

    public override bool CanTakeDamage()
    {
        return false;
    }

    public Color GetNPCPingColor()
    {
        // Maps the actor type name to a ping colour; Slug and Bee share yellow, and any unlisted
        // name gets white.
        switch (NPCType.NPCActorTypeName)
        {
            case "Slug NPC":
                return Colors.Yellow;
            case "Robot NPC":
                return Colors.Magenta;
            case "Fire NPC":
                return Colors.OrangeRed;
            case "Snowman NPC":
                return Colors.LightBlue;
            case "Bee NPC":
                return Colors.Yellow;
            case "Reaper NPC":
                return Colors.Red;
            case "Mushroom NPC":
                return Colors.Green;
            case "Dog NPC":
                return Colors.Brown;
            default: return Colors.White;
        }
    }

    public override void Init(ActorType type)
    {
        base.Init(type);
    }

    public void AssignNPCData(NPCType npcType, NPCSpaceship npcSpaceship)
    {
        NPCType = npcType;
        NPCSpaceship = npcSpaceship;
    }

    public override void Process(float elapsed)
    {
        // Dead or invalid NPCs skip both facing updates and the base processing.
        if (!IsAliveAndValid()) return;

        if (Avatars.LocalAvatar != null)
        {
            var diff = Avatars.LocalAvatar.GlobalPosition - GlobalPosition;
            // Turns only when the local avatar is more than 64 units away, e.g. a difference of
            // (30, 40) has length 50 and leaves the facing unchanged.
            if (diff.Length() > 64)
            {
                var direction = Utils.GetEightWayDirection(diff);
                SetHeadFacingDirection(direction);
                // The body faces left when the player lies to the left, i.e. the X difference is
                // negative, otherwise right.
                SetBodyFacingDirection(diff.X < 0 ? LeftOrRight.Left : LeftOrRight.Right);
            }
            
        }
        base.Process(elapsed);
    }

    public override void OnDeath(CauseOfHealthChange cause = CauseOfHealthChange.None,
        short materialTypeId = -1)
    {
        CurrentBody.SetVisible(false);
        CurrentHead.SetVisible(false);
        Helmet.Visible = false;
        Visor.Visible = false;
        AvatarJetpack.Visible = false;
        Skeleton3D.Visible = false;
        // Only the local host writes the death-drop material into the simulation field; other
        // peers only hide the model.
        if (Game.IsLocalHost)
        {
            var worldPosition = Utils.GlobalToTilepos(GlobalPosition);
            int lifeTime = 1000;
            Simulation.PutPixels(Simulation.CurrentState.Field, CurrentCharacterTypeSettings.DeathDropMaterialTypeId, 26, lifeTime, worldPosition);
        }
        // The node is removed at the end of the frame, after the pixels have been placed.
        QueueFree();
    }
}
