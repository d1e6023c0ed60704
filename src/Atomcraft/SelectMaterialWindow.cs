/*
 * Shows a Godot window where the player searches base materials by localized name or formula and
 * picks one to write into the simulation field. Init finds the child controls, wires their signals
 * and builds a fixed pool of result rows; each search reuses these rows by showing some and
 * clearing the rest. Callers set the mode, the position and the current material, or fill the
 * shared cell list, before the player presses accept. Accept writes a mode-specific offset id into
 * the field and closes the window. Most fields are static, so their values stay set between
 * openings.
 */
using System.Collections.Generic;

namespace Atomcraft
{
    public partial class SelectMaterialWindow : UIWindow
    {
        public override WindowId ID => WindowId.SelectMaterialWindow;

        private static LocalizedLineEdit SearchLineEdit;
        private static Godot.Button ButtonClearTextEdit;
        /// <summary>
        /// This is the one instance field. Init replaces it with a pool of MAX_SEARCH_RESULTS rows.
        /// </summary>
        private List<MaterialSearchUIElement> MaterialSearchUIElements = new List<MaterialSearchUIElement>();
        private static Godot.Button ButtonAccept;
        private static Godot.TextureButton CloseButton;
        private static Godot.VBoxContainer SearchVBoxContainer;
        private static LocalizedLabel LabelTitle;
        private static LocalizedLabel LabelCurrentMaterial;
        private static LocalizedLabel LabelAcceptButton;

        /// <summary>
        /// Sets both the pool size and the number of matches shown. Once 20 materials match, later
        /// ones stay hidden until the search text narrows the list.
        /// </summary>
        private const int MAX_SEARCH_RESULTS = 20;
        /// <summary>
        /// -1 means no material is chosen yet, and accept does nothing while it stays -1.
        /// </summary>
        private static short CurrentMaterialTypeId = -1;
        private static SelectMaterialWindowMode Mode = SelectMaterialWindowMode.None;
        private static Godot.Vector2I CurrentPosition = Godot.Vector2I.Zero;

        /// <summary>
        /// Created only in Init. ClearList, AddToList and ProgrammableCellCount throw
        /// NullReferenceException if they are called before Init.
        /// </summary>
        private static List<ProgrammableCellAndMode> ProgrammableCellsAndModes;

        public static bool LineEditFocused => SearchLineEdit.HasFocus();

        public static int ProgrammableCellCount => ProgrammableCellsAndModes.Count;

        public static void ClearList()
        {
            ProgrammableCellsAndModes.Clear();
        }

        public static void AddToList(Godot.Vector2I position, SelectMaterialWindowMode mode)
        {
            ProgrammableCellsAndModes.Add(new ProgrammableCellAndMode(position, mode));
        }

        public override SelectMaterialWindow Init()
        {
            SearchLineEdit = GetNode<LocalizedLineEdit>("SearchLineEdit").Init("");
            SearchLineEdit.TextChanged += OnSearchTextChanged;

            SearchVBoxContainer = GetNode<Godot.VBoxContainer>("ScrollContainer/VBoxContainer");

            ButtonClearTextEdit = GetNode<Godot.Button>("ButtonClearTextEdit");
            ButtonClearTextEdit.Pressed += OnPressedButtonClearTextEdit;

            CloseButton = GetNode<Godot.TextureButton>("CloseButton");
            CloseButton.Pressed += OnCloseButtonPressed;

            LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("SELECT_MATERIAL_WINDOW_TITLE");

            LabelCurrentMaterial = GetNode<LocalizedLabel>("LabelCurrentMaterial").Init("SELECT_MATERIAL_WINDOW_CURRENT_MATERIAL");

            ButtonAccept = GetNode<Godot.Button>("ButtonAccept");
            ButtonAccept.Pressed += OnPressedButtonAccept;

            LabelAcceptButton = ButtonAccept.GetNode<LocalizedLabel>("Label").Init("SELECT_MATERIAL_WINDOW_ACCEPT_BUTTON");

            MaterialSearchUIElements = new List<MaterialSearchUIElement>();

            for (int i = 0; i < MAX_SEARCH_RESULTS; i++)
            {
                MaterialSearchUIElement materialSearchUIElement = Prefabs.MaterialSearchUIElement.Instantiate<MaterialSearchUIElement>();
                materialSearchUIElement.Init(MaterialSearchUIElementType.Material);
                SearchVBoxContainer.AddChild(materialSearchUIElement);
                MaterialSearchUIElements.Add(materialSearchUIElement);
            }

            // Mode is still None on first Init, so the title keeps the text of its own Init key.
            OnLocalizationChanged();
            ClearSearchResults();

            ProgrammableCellsAndModes = new List<ProgrammableCellAndMode>();

            return this;
        }

        private void OnSearchTextChanged(string newText)
        {
            // Reads the control's current text rather than newText. When the clear button passes
            // "", the search sees the text it has just emptied.
            string searchText = SearchLineEdit.Text.ToLower().Trim();

            int resultsCount = 0;

            // Visits keys 0 through Count-1, and TryGetValue skips any key that is missing. Keys
            // outside that range are never checked.
            for (int i = 0; i < Materials.BaseMaterialsDict.Count; i++)
            {
                if (Materials.BaseMaterialsDict.TryGetValue((short)i, out BaseMaterial baseMaterial))
                {
                    // An empty search matches every material, so clearing the box lists the first
                    // 20 ids found.
                    bool searchTextIsEmpty = string.IsNullOrEmpty(searchText);

                    string materialName = baseMaterial.GetLocalizedNameWithBackup().ToLower();
                    bool searchTextInMaterialName = materialName.Contains(searchText);

                    // A null formula becomes an empty string, which contains only the empty search
                    // text.
                    string materialFormula = baseMaterial.Formula != null ? baseMaterial.Formula.ToLower() : string.Empty;
                    bool searchTextInMaterialFormula = materialFormula.Contains(searchText);

                    bool addResult = searchTextIsEmpty || searchTextInMaterialName || searchTextInMaterialFormula;

                    if (addResult)
                    {
                        MaterialSearchUIElements[resultsCount].Visible = true;
                        MaterialSearchUIElements[resultsCount].SetMaterial((short)i);
                        resultsCount++;

                        // Stops scanning once every pooled row holds a result.
                        if (resultsCount >= MaterialSearchUIElements.Count)
                            break;
                    }
                }
            }

            // Hides the rows left over from an earlier search. For example, 3 matches fill rows 0
            // to 2, and rows 3 to 19 are cleared.
            if (resultsCount < MaterialSearchUIElements.Count)
            {
                for (int i = resultsCount; i < MaterialSearchUIElements.Count; i++)
                {
                    MaterialSearchUIElements[i].Clear();
                }
            }
        }

        public void SetCurrentMaterial(short materialTypeId)
        {
            CurrentMaterialTypeId = materialTypeId;

            // An unknown id shows "???" but is still stored as the current material.
            string materialName = Materials.BaseMaterialsDict.TryGetValue(materialTypeId, out BaseMaterial baseMaterial) ? baseMaterial.GetLocalizedNameWithBackup() : "???";

            // The translated text carries a %1 placeholder that is replaced by the material name.
            LabelCurrentMaterial.Text = Tr("SELECT_MATERIAL_WINDOW_CURRENT_MATERIAL").Replace("%1", materialName);
        }

        public void SetCurrentPosition(Godot.Vector2I position)
        {
            CurrentPosition = position;
        }

        public void SetMode(SelectMaterialWindowMode mode)
        {
            Mode = mode;
        }

        private void OnPressedButtonClearTextEdit()
        {
            SearchLineEdit.Text = "";
            SearchLineEdit.GrabFocus();

            // Runs the search directly so the rows refresh to the full, unfiltered list.
            OnSearchTextChanged("");
        }

        private void ClearSearchResults()
        {
            foreach (MaterialSearchUIElement m in MaterialSearchUIElements)
            {
                m.Clear();
            }
        }

        private void OnCloseButtonPressed()
        {
            Gameplay.CloseCurrentWindow();
        }

        private void OnPressedButtonAccept()
        {
            // Nothing is written and the window stays open until a material has been set.
            if (CurrentMaterialTypeId == -1)
                return;

            // In Multiple mode each listed cell is written with its own stored mode. The loop
            // overwrites CurrentPosition and Mode, so afterwards they hold the last entry's
            // values.
            if (Mode == SelectMaterialWindowMode.Multiple)
            {
                foreach (ProgrammableCellAndMode programmableCellAndMode in ProgrammableCellsAndModes)
                {
                    CurrentPosition = programmableCellAndMode.Position;
                    Mode = programmableCellAndMode.Mode;
                    // Passes the same id back in, so this call only refreshes the label text.
                    SetCurrentMaterial(CurrentMaterialTypeId);
                    Simulation.CurrentState.Field.Set(CurrentPosition.X, CurrentPosition.Y, GetSelectedMaterialTypeIdForCurrentMode());
                }
            }
            else
            {
                Simulation.CurrentState.Field.Set(CurrentPosition.X, CurrentPosition.Y, GetSelectedMaterialTypeIdForCurrentMode());
            }

            Gameplay.CloseCurrentWindow();
        }

        /// <summary>
        /// Turns the base id into the offset id for the current mode. Any mode other than the three
        /// filter or sensor modes returns -1, and the caller writes that -1 into the field.
        /// </summary>
        private short GetSelectedMaterialTypeIdForCurrentMode()
        {
            if (Mode == SelectMaterialWindowMode.MatchFilter)
                return BaseMaterial.ToMatchFilterOffset(CurrentMaterialTypeId);

            if (Mode == SelectMaterialWindowMode.NonMatchFilter)
                return BaseMaterial.ToNonMatchFilterOffset(CurrentMaterialTypeId);

            if (Mode == SelectMaterialWindowMode.Sensor)
                return BaseMaterial.ToSensorOffset(CurrentMaterialTypeId);

            return -1;
        }

        public override void OnOpen()
        {

        }

        public override void OnClose()
        {
            
        }

        /// <summary>
        /// Each label refreshes its own key first, and then the title is overridden by the current
        /// mode. With Mode None the title keeps the label's own text.
        /// </summary>
        public override void OnLocalizationChanged()
        {
            LabelTitle.OnLocalizationChanged();

            if (Mode == SelectMaterialWindowMode.MatchFilter)
            {
                LabelTitle.Text = Tr("MAT_SOLID_MATCH_FILTER");
            }
            else if (Mode == SelectMaterialWindowMode.NonMatchFilter)
            {
                LabelTitle.Text = Tr("MAT_SOLID_NON_MATCH_FILTER");
            }
            else if (Mode == SelectMaterialWindowMode.Sensor)
            {
                LabelTitle.Text = Tr("MAT_SOLID_SENSOR");
            }
            else if (Mode == SelectMaterialWindowMode.Multiple)
            {
                LabelTitle.Text = Tr("SELECT_MATERIAL_WINDOW_TITLE");
            }

            LabelCurrentMaterial.OnLocalizationChanged();
            LabelAcceptButton.OnLocalizationChanged();
            SearchLineEdit.OnLocalizationChanged();

            foreach (MaterialSearchUIElement materialSearchUIElement in MaterialSearchUIElements)
            {
                materialSearchUIElement.OnLocalizationChanged();
            }
        }

        public override void Process(float delta)
        {
        }
    }
}
