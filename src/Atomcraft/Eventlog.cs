/*
 * Shows up to five recent event messages in one label, hiding it VISIBLE_TIME seconds after the
 * last one arrives. Init must run first, because the static methods use the instance and label it
 * stores.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class Eventlog : Control
{
	const float VISIBLE_TIME = 5;

	static Eventlog Instance;
	static LocalizedLabel Label;
	static List<string> History;

	static float VisibleTimeRemaining;

	// ---------------------------------------------

	public Eventlog Init()
	{
		Instance = this;
		Label = GetNode<LocalizedLabel>("Label").Init("");
		History = new();
		return this;
	}

	public void OnLocalizationChanged()
	{
		Label.OnLocalizationChanged();
	}

	public static void Reset()
	{
		GD.Print("Eventlog->Reset: resetting event log");

		if (History == null)
			History = new();

		History.Clear();
		Label.Text = "";
		VisibleTimeRemaining = 0;

		Instance.Hide();
	}

	public static void AddToHistory(string eventMsg)
	{
		History.Add(eventMsg);
		// Capping at five drops the oldest: a sixth message removes History[0] and the rest shift
		// down.
		if (History.Count > 5)
			History.RemoveAt(0);

		Label.Text = "";

		for (int i = 0; i < History.Count; i++)
		{
			Label.Text += (i == 0 ? "" : "\n") + History[i];
		}

		// Each message restarts the full five-second countdown rather than adding to it.
		VisibleTimeRemaining = VISIBLE_TIME;
		Instance.Show();
	}

	public void Post(string text)
	{
		if (!Game.InSession)
		{
			GD.PrintErr("Eventlog->Post: game is not in session, cannot post event");
			return;
		}

		// Clients send to the server and servers broadcast to clients; either way the message is
		// also added locally.
		if (Game.Session.NetworkSide == NetworkSide.Client)
			ClientMsg_Eventlog.Send(text);

		// send to clients
		if (Game.Session.NetworkSide == NetworkSide.Server)
			ServerMsg_Eventlog.SendToClients(text);

		AddToHistory(text);

		Show();
	}

	// -------------------------------------------- continous

	public static void Process(float delta)
	{
		if (VisibleTimeRemaining > 0)
		{
			VisibleTimeRemaining -= delta;
			if (VisibleTimeRemaining <= 0)
				Instance.Hide();
		}
	}
}
