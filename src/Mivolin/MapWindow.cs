/*
 * Runs the map tab of a hub window, where a scroll container holds a WorldMap that the user can
 * pan by dragging, zoom with buttons or by holding them, filter with toggle buttons and search by
 * material. Init must run first: it looks up every child node, subscribes all handlers and returns
 * the instance, and OnOpen, Refresh and Process rely on those fields. The static ScrollContainer
 * and Zoom are shared by all instances. Each zoom step goes through ApplyZoom, which rescales the
 * map and defers recentering to RecenterAfterZoom. A search sends the sorted matching material
 * type ids to WorldMap.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

[ScriptPath("res://Scripts/UI/MapWindow.cs")]
public partial class MapWindow : Control, IHubTabWindow
{
    private Control MapHolder;
    private VScrollBar VScroll;
    private HScrollBar HScroll;
    public WorldMap WorldMap { get; private set; }

    private FilterButton TogglePlayersButton;
    private FilterButton ToggleShipsButton;
    private FilterButton ToggleSimLoaderButton;

    private LocalizedLineEdit SearchLineEdit;
    private Button TextureButtonClearSearch;
    private Button TextureButtonSearch;

    private TextureButton TextureButtonZoomOut;
    private TextureButton TextureButtonZoomIn;

    /// <summary>
    /// Static, so the most recent Init call decides which container every instance and ApplyZoom
    /// use.
    /// </summary>
    public static ScrollContainer ScrollContainer { get; private set; }
    /// <summary>
    /// The zoom buttons keep the value between 1.1 and 5.0. For example, zooming in at 4.95 gives
    /// Min(5.05, 5.0) = 5.0.
    /// </summary>
    public static float Zoom { get; private set; } = 1f;

    /// <summary>
    /// Set while the left mouse button is held over the container, and only then does mouse motion
    /// pan.
    /// </summary>
    private bool IsDragging = false;

    private Timer ZoomInTimer;
    private Timer ZoomOutTimer;

    void IHubTabWindow.Show() => Show();
    void IHubTabWindow.Hide() => Hide();

    private const float ZOOM_HOLD_INITIAL_DELAY = 0.01f;
    private const float ZOOM_HOLD_REPEAT_RATE = 0.01f;
    /// <summary>
    /// Added or subtracted on each click and on each timer tick while a zoom button is held.
    /// </summary>
    private const float ZOOM_SPEED = 0.1f;

    public MapWindow Init()
    {
        ScrollContainer = GetNode<ScrollContainer>("ScrollContainer");
        MapHolder = ScrollContainer.GetNode<Control>("MapHolder");
        WorldMap = MapHolder.GetNode<WorldMap>("WorldMap").Init();

        TogglePlayersButton = GetNode<FilterButton>("ButtonPlayers").Init("HUB_WINDOW_MAP_TOGGLE_PLAYERS_TOOLTIP");
        ToggleShipsButton = GetNode<FilterButton>("ButtonShips").Init("HUB_WINDOW_MAP_TOGGLE_SHIPS_TOOLTIP");
        ToggleSimLoaderButton = GetNode<FilterButton>("ButtonSimLoader").Init("HUB_WINDOW_MAP_TOGGLE_SIM_LOADER_TOOLTIP");
        TextureButtonClearSearch = GetNode<Button>("ButtonClearSearch");
        TextureButtonSearch = GetNode<Button>("ButtonSearch");
        SearchLineEdit = GetNode<LocalizedLineEdit>("SearchLineEdit").Init("");

        // Enable drag scroll
        ScrollContainer.HorizontalScrollMode = ScrollContainer.ScrollMode.ShowNever;
        ScrollContainer.VerticalScrollMode = ScrollContainer.ScrollMode.ShowNever;
        // The container's own bars are hidden, so panning comes from OnMapGuiInput and the
        // separate VScroll/HScroll bars.
        ScrollContainer.GuiInput += OnMapGuiInput;

        VScroll = GetNode<VScrollBar>("VScrollBar");
        HScroll = GetNode<HScrollBar>("HScrollBar");

        // The external bars drive the container, and the container's internal bars below write
        // back to them, keeping both in step.
        VScroll.ValueChanged += (double v) =>
        {
            ScrollContainer.ScrollVertical = (int)v;
        };

        HScroll.ValueChanged += (double v) =>
        {
            ScrollContainer.ScrollHorizontal = (int)v;
        };

        ScrollContainer.GetVScrollBar().ValueChanged += (double v) =>
        {
            VScroll.Value = v;
        };

        ScrollContainer.GetHScrollBar().ValueChanged += (double v) =>
        {
            HScroll.Value = v;
        };

        TextureButtonClearSearch.Pressed += OnClearSearchButtonPressed;
        TextureButtonSearch.Pressed += OnSearchButtonPressed;

        // The players and ships filters start pressed and their visuals are refreshed to match,
        // while the sim loader filter keeps its scene default.
        TogglePlayersButton.ButtonPressed = true;
        TogglePlayersButton.UpdateVisuals();
        ToggleShipsButton.ButtonPressed = true;
        ToggleShipsButton.UpdateVisuals();

        TogglePlayersButton.Pressed += OnTogglePlayersButtonPressed;
        ToggleShipsButton.Pressed += OnToggleShipsButtonPressed;
        ToggleSimLoaderButton.Pressed += OnToggleSimLoaderButtonPressed;

        TextureButtonZoomOut = GetNode<TextureButton>("TextureButtonZoomOut");
        TextureButtonZoomIn = GetNode<TextureButton>("TextureButtonZoomIn");
        TextureButtonZoomOut.Pressed += OnButtonZoomOut;
        TextureButtonZoomIn.Pressed += OnButtonZoomIn;

        // Initialize hold timers
        ZoomInTimer = GetNode<Timer>("ZoomInTimer");
        ZoomOutTimer = GetNode<Timer>("ZoomOutTimer");

        // The timers repeat, so holding a button keeps firing the same handler a single click
        // uses.
        ZoomInTimer.OneShot = false;
        ZoomOutTimer.OneShot = false;

        ZoomInTimer.Timeout += OnButtonZoomIn;
        ZoomOutTimer.Timeout += OnButtonZoomOut;

        TextureButtonZoomIn.ButtonDown += () => StartHoldZoom(ZoomInTimer);
        TextureButtonZoomIn.ButtonUp += () => StopHoldZoom(ZoomInTimer);

        TextureButtonZoomOut.ButtonDown += () => StartHoldZoom(ZoomOutTimer);
        TextureButtonZoomOut.ButtonUp += () => StopHoldZoom(ZoomOutTimer);

        // Sizes the bars from the current content and viewport before any zoom has happened.
        UpdateScrollbars();

        return this;
    }

    private void OnMapGuiInput(InputEvent @event)
    {
        if (@event is InputEventMouseButton mb && mb.ButtonIndex == MouseButton.Left)
        {
            IsDragging = mb.Pressed;
        }
        else if (@event is InputEventMouseMotion mm && IsDragging)
        {
            // Subtracting the motion makes the content follow the cursor, so dragging right by 10
            // px lowers ScrollHorizontal by 10. SetValueNoSignal then syncs the bars without
            // firing their ValueChanged handlers.
            ScrollContainer.ScrollHorizontal -= (int)mm.Relative.X;
            ScrollContainer.ScrollVertical -= (int)mm.Relative.Y;

            // Sync scrollbars
            HScroll.SetValueNoSignal(ScrollContainer.ScrollHorizontal);
            VScroll.SetValueNoSignal(ScrollContainer.ScrollVertical);
        }
    }

    private void StartHoldZoom(Timer timer)
    {
        // The first repeat comes after one repeat interval. The timer keeps ticking until ButtonUp
        // stops it.
        timer.WaitTime = ZOOM_HOLD_REPEAT_RATE;
        timer.Start();
    }

    private void StopHoldZoom(Timer timer)
    {
        timer.Stop();
    }

    /// <summary>
    /// Finds the viewport centre in unscaled map coordinates, applies the new scale and resizes the
    /// holder. It then defers recentering until layout has updated. Example: scroll (100,50),
    /// viewport (400,300) and Zoom 2 give a centre of ((100+200)/2, (50+150)/2) = (150,100).
    /// </summary>
    private void ApplyZoom(float newZoom)
    {
        var viewportSize = ScrollContainer.Size;

        // Get center point BEFORE zoom (in unscaled coordinates)
        Vector2 centerUnscaled = (new Vector2(
            ScrollContainer.ScrollHorizontal,
            ScrollContainer.ScrollVertical
        ) + viewportSize / 2f) / Zoom;

        // Apply zoom
        Zoom = newZoom;
        WorldMap.Scale = Zoom * Vector2.One;
        WorldMap.Position = Vector2.Zero;
        // The holder's minimum size is the scaled map size, so the scroll range covers the whole
        // zoomed map.
        MapHolder.CustomMinimumSize = WorldMap.Size * Zoom;

        // Defer scrollbar update and recentering until after layout updates
        CallDeferred(nameof(RecenterAfterZoom), centerUnscaled, viewportSize);
    }

    // Runs after layout has been updated so Page/MaxValue are accurate
    private void RecenterAfterZoom(Vector2 centerUnscaled, Vector2 viewportSize)
    {
        // Rescales the saved centre and scrolls so it sits in the middle of the viewport.
        // Continuing the example at Zoom 2.5, (150,100) becomes (375,250), and taking off half the
        // viewport (200,150) gives a scroll of (175,100).
        UpdateScrollbars();

        var scaledCenter = centerUnscaled * Zoom;
        Vector2 scrollPos = scaledCenter - viewportSize / 2f;

        // Clamps the scroll to [0, content − viewport]. The Max(0, …) gives 0 when the content is
        // smaller than the viewport.
        scrollPos.X = Mathf.Clamp(scrollPos.X, 0,
            Mathf.Max(0, MapHolder.CustomMinimumSize.X - viewportSize.X));
        scrollPos.Y = Mathf.Clamp(scrollPos.Y, 0,
            Mathf.Max(0, MapHolder.CustomMinimumSize.Y - viewportSize.Y));

        ScrollContainer.ScrollHorizontal = (int)scrollPos.X;
        ScrollContainer.ScrollVertical = (int)scrollPos.Y;

        // No signal is sent here, so the bars' ValueChanged handlers do not write the position to
        // the container a second time.
        HScroll.SetValueNoSignal(scrollPos.X);
        VScroll.SetValueNoSignal(scrollPos.Y);
    }

    private void OnButtonZoomOut()
    {
        ApplyZoom(Mathf.Max(Zoom - ZOOM_SPEED, .1f * 11));
    }

    private void OnButtonZoomIn()
    {
        ApplyZoom(Mathf.Min(Zoom + ZOOM_SPEED, .1f * 50));
    }

    private void UpdateScrollbars()
    {
        Vector2 viewport = ScrollContainer.Size;
        Vector2 contentSize = MapHolder.CustomMinimumSize;

        // With MaxValue set to the content size and Page to the viewport size, the bar can scroll
        // across content minus viewport.
        VScroll.MaxValue = contentSize.Y;
        VScroll.Page = viewport.Y;

        HScroll.MaxValue = contentSize.X;
        HScroll.Page = viewport.X;
    }

    private void OnSearchButtonPressed()
    {
        // Empty or whitespace-only text is ignored, and any search already shown stays on the map.
        if (SearchLineEdit.Text.Trim() == "")
        {
            return;
        }

        var matchingMaterials = GetMaterialTypeIdsMatchingSearch();
        WorldMap.ShowMaterialSearch(matchingMaterials);
    }

    private void OnClearSearchButtonPressed()
    {
        WorldMap.ClearMaterialSearch();
        // Clears the highlight on the map before emptying the text box.
        SearchLineEdit.Text = "";
    }

    private List<short> GetMaterialTypeIdsMatchingSearch()
    {
        // The text is trimmed and lower-cased before being passed to the filter.
        string searchText = SearchLineEdit.Text.Trim().ToLower();
        List<short> matches = [];

        // Every index from 0 to below the dictionary's count is tested as a material type id.
        for (var i = 0; i < Materials.BaseMaterialsDict.Count; i++)
        {
            if (Utils.FilterMaterialTypeId(((short)i), searchText))
            {
                matches.Add((short)i);
            }
        }

        // Matches are sorted alphabetically before WorldMap gets them.
        return Utils.SortMaterialTypeIds(matches, InventorySortStyle.Alphabetical, ShipInventorySortTarget.Player);
    }

    public void OnOpen()
    {
        // Runs in this order: localization, then a data refresh, then focus on the search box.
        GD.Print("MapWindow->OnOpen");
        // Localization
        OnLocalizationChanged();
        // Gather data
        Refresh();
        // Focus search bar
        SearchLineEdit.GrabFocus();
    }

    private void OnTogglePlayersButtonPressed()
    {
        // Toggles the map layer first and then updates the button visuals to match.
        WorldMap.ToggleShowPlayers();
        TogglePlayersButton.UpdateVisuals();
    }

    private void OnToggleShipsButtonPressed()
    {
        WorldMap.ToggleShowShips();
        ToggleShipsButton.UpdateVisuals();
    }

    private void OnToggleSimLoaderButtonPressed()
    {
        WorldMap.ToggleShowSimLoader();
        ToggleSimLoaderButton.UpdateVisuals();
    }

    public void OnLocalizationChanged()
    {
        SearchLineEdit.OnLocalizationChanged();
    }

    public void Refresh()
    {
        // The sim loader filter is shown only while the local player has this upgrade, and it is
        // checked again on each Refresh.
        ToggleSimLoaderButton.Visible = Game.LocalPlayerSaveData.HasUpgrade("MaterialCategoryExperimental");
        WorldMap.Refresh();
    }

    public void Process(float delta)
    {
        // The search shortcut focuses the search box while the window is processing.
        if (Input.IsActionJustPressed("KB_Focus_Search_Text_Box"))
        {
            SearchLineEdit.GrabFocus();
        }

        WorldMap.Process(delta);
        
        // Each check is separate, so every frame a tooltip appears for each hovered button.
        if (TogglePlayersButton.IsHovered())
        {
            Gameplay.Tooltip.Show(Tr("TAB_WORLDMAP_PLAYER"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
        }

        if (ToggleShipsButton.IsHovered())
        {
            Gameplay.Tooltip.Show(Tr("TAB_WORLDMAP_SPACESHIP"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
        }
        
        if (ToggleSimLoaderButton.IsHovered())
        {
            Gameplay.Tooltip.Show(Tr("TAB_WORLDMAP_SIM_LOADER_PIXEL_AREAS"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
        }
        
        if (TextureButtonClearSearch.IsHovered())
        {
            Gameplay.Tooltip.Show(Tr("TAB_WORLDMAP_CLEAR"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
        }

        if (TextureButtonSearch.IsHovered())
        {
            Gameplay.Tooltip.Show(Tr("TAB_WORLDMAP_SEARCH"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
        }
    }
}
