/*
 * Builds blueprint search results, either by filtering local blueprints by name or by querying the
 * Steam Workshop on a background task, and passes them to the BlueprintsList. Neither path touches
 * the list directly: each replaces SearchResults and raises SearchResultsHaveChanged. Process,
 * called each frame, pushes the results into the list and clears the flag. Init must run once
 * before anything else, because it wires up the buttons and the search box.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Steamworks;

namespace Atomcraft;

public partial class BlueprintsPanel : Control
{
	public static BlueprintsPanel Instance
	{
		get;
		private set;
	}

	public static BlueprintsList BlueprintsList
	{
		get;
		private set;
	}

	private static TextureButton TextureButtonSearchUGC;
	private static TextureButton TextureButtonFilterDisk;
	private static TextureButton TextureButtonFilterCloud;

	private static Button ButtonClearSearch;
	private static LocalizedLineEdit LineEditSearch;

	/// <summary>
	/// The local filter and the workshop task both write this, and whichever writes last is what
	/// Process shows next.
	/// </summary>
	private static List<BlueprintResult> SearchResults;
	/// <summary>
	/// A dirty flag read by Process, so results built off the main thread reach the list only
	/// through the per-frame update.
	/// </summary>
	private static bool SearchResultsHaveChanged = false;
	
	private static Dictionary<Steamworks.Data.PublishedFileId, Steamworks.Ugc.Item> WorkshopItems;

	/// <summary>
	/// Set when the button is pressed and cleared when the workshop task ends, whether or not a
	/// page came back; here it only picks the tooltip text.
	/// </summary>
	private static bool IsUGCSearchInProgress = false;

	/// <summary>
	/// Search text captured on the main thread before the workshop task starts.
	/// </summary>
	private static string UGCSearchText = "";

	/// <summary>
	/// Forces the list to rebuild on the next Process call; the return value is always true.
	/// </summary>
	public static bool MarkSearchResultsAsChanged()
	{
		SearchResultsHaveChanged = true;
		return true;
	}

	public BlueprintsPanel Init()
	{
		// A second Init logs an error and returns null without touching the static state, so the
		// statics keep pointing at the first panel.
		if (Instance is not null)
		{
			GD.PrintErr("BlueprintsPanel instance already exists!");
			return null;
		}

		Instance = this;

		BlueprintsList = GetNode<BlueprintsList>("BlueprintsList").Init();

		TextureButtonFilterDisk = GetNode<TextureButton>("TextureButtonFilterDisk");
		TextureButtonFilterDisk.Visible = false;

		TextureButtonFilterCloud = GetNode<TextureButton>("TextureButtonFilterCloud");
		TextureButtonFilterCloud.Visible = false;

		TextureButtonSearchUGC = GetNode<TextureButton>("TextureButtonSearchUGC");
		TextureButtonSearchUGC.Pressed += OnSearchUGCButtonPressed;

		ButtonClearSearch = GetNode<Button>("ButtonClearSearch");
		ButtonClearSearch.Pressed += OnButtonClearSearchPressed;

		LineEditSearch = GetNode<LocalizedLineEdit>("SearchLineEdit").Init();
		LineEditSearch.TextChanged += OnSearchTextChanged;

		// This handler only logs the download result.
		SteamUGC.OnDownloadItemResult += (Result r) => 
		{
			GD.Print($"UGC download result: result={r}");
		};

		return this;
	}
	
	private void OnButtonClearSearchPressed()
	{
		LineEditSearch.Text = "";
		OnSearchTextChanged(LineEditSearch.Text);
	}

	private void OnSearchTextChanged(string newText)
	{
		RefreshSearch();
	}

	private void RefreshSearch()
	{
		// A new list is built rather than clearing the old one, so the list already handed to
		// SetBlueprints is not changed here.
		SearchResults = new List<BlueprintResult>();

		foreach (Blueprint b in Blueprints.Dict.Values)
		{
			// Empty text keeps every local blueprint, but whitespace-only text still filters.
			// Otherwise the test is a case-insensitive substring match on the name, e.g. "ore"
			// matches "Core Drill".
			if (string.IsNullOrEmpty(LineEditSearch.Text))
				// If there's no search text, include all blueprints!
				SearchResults.Add(new BlueprintResult()
				{
					Blueprint = b,
					Status = UIBlueprintEntryStatus.Local,
					WorkshopItem = null
				});
			else
				// Else, do the usual check!
				if (b.Name.ToLower().Contains(LineEditSearch.Text.ToLower()))
					SearchResults.Add(new BlueprintResult()
					{
						Blueprint = b,
						Status = UIBlueprintEntryStatus.Local,
						WorkshopItem = null
					});
		}

		SearchResultsHaveChanged = true;
	}

	private void OnSearchUGCButtonPressed()
	{
		GD.Print($"Search UGC button pressed, Steam App Id: {Atomcraft.Game.SteamAppId}!");
		IsUGCSearchInProgress = true;
		UGCSearchText = LineEditSearch.Text;
		// The query runs on a thread-pool task, and the search text was copied just before so the
		// task never reads the line edit.
		Task.Run(GetWorkshopItemsForApp);
	}

	public static async Task GetWorkshopItemsForApp()
	{
		var query = Steamworks.Ugc.Query.Items;
		
		// Filter by Search Text, if necessary
		string searchText = UGCSearchText;
		// Unlike the local filter, whitespace-only text counts as empty here and falls back to
		// trending items.
		if (!String.IsNullOrWhiteSpace(searchText))
			query = query.WhereSearchText(searchText).RankedByTextSearch();
		else
			query = query.RankedByTrend();  // fallback

		// Only the first result page is fetched.
		var result = await query.GetPageAsync(1);

		// With no page, the current results stay as they are and only the progress flag is
		// cleared.
		if (!result.HasValue)
		{
			IsUGCSearchInProgress = false;
			return;
		}
		
		var workshopResults = new List<BlueprintResult>();

		foreach (var item in result.Value.Entries)
		{
			GD.Print($"CreatorAppId: {item.CreatorApp}");
			GD.Print($"Title: {item.Title}");
			GD.Print($"FileId: {item.Id}");
			GD.Print($"Owner: {item.Owner}");
			GD.Print($"Updated: {item.Updated}");
			GD.Print("----");

			workshopResults.Add(new BlueprintResult()
			{
				Blueprint = null,
				Status = UIBlueprintEntryStatus.WorkshopBrowsing,
				WorkshopItem = item
			});
		}

		// Workshop results replace local ones entirely; their Blueprint is null, so each entry is
		// identified by its workshop item.
		SearchResults = workshopResults;
		SearchResultsHaveChanged = true;
		GD.Print($"Finished fetching {workshopResults.Count} workshop items.");
		IsUGCSearchInProgress = false;
	}

	public void OnOpen()
	{
		// Re-running the local filter means opening the panel shows local blueprints, even after a
		// workshop search.
		OnSearchTextChanged(LineEditSearch.Text);

		BlueprintsList.Refresh();

		LineEditSearch.GrabFocus();
		Visible = true;
	}

	public void OnLocalizationChanged()
	{
		LineEditSearch.OnLocalizationChanged();
		BlueprintsList.OnLocalizationChanged();
	}

	public void Process(float delta)
	{
		if (Input.IsActionJustPressed("KB_Focus_Search_Text_Box"))
			LineEditSearch.GrabFocus();

		// Update the BlueprintsList, basically!!!
		if (SearchResultsHaveChanged)
		{
			GD.Print("Search results have changed, refreshing blueprints list...");
			BlueprintsList.SetBlueprints(SearchResults);
			SearchResultsHaveChanged = false;
		}

		BlueprintsList.Process(delta);

		// Holds the global mouse position, which is what GetGlobalRect is compared against.
		Vector2 localMousePosition = GetGlobalMousePosition();

		if (TextureButtonSearchUGC.GetGlobalRect().HasPoint(localMousePosition))
		{
			// The tooltip is shown on every frame the cursor is over the button, so its text
			// changes as soon as the search flag does.
			string tooltipLocalizationKey = IsUGCSearchInProgress ? "STEAM_WORKSHOP_SEARCH_BUTTON_DELAY" : "STEAM_WORKSHOP_SEARCH_BUTTON";

			Gameplay.Tooltip.Show(tooltipLocalizationKey, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
		}
	}
}
