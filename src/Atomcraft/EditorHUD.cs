/*
 * Editor overlay root: one instance initializes the material palette, tool controls, toolbar and
 * search children, wires a pause button to the server's paused flag, and then hides itself. Static
 * members let other code switch the active tool and drive the palette every frame, so Init must
 * run before SetCurrentToolType or Process are used.
 */
using Godot;

namespace Atomcraft
{
    public partial class EditorHUD : Control
    {
        private EditorMaterialPalette EditorMaterialPalette;
        private EditorToolControls EditorToolControls;
        private EditorToolBar EditorToolBar;
        private EditorSearchControls EditorSearchControls;
        private TextureButton TextureButtonPauseSim;

        private Texture2D TexturePauseOn;
        private Texture2D TexturePauseOff;

        public static EditorHUD Instance { get; private set; }
        public static EditorToolType CurrentToolType { get; private set; }

        /// <summary>
        /// Stores the tool first, then pushes that same value to the toolbar highlight and the tool
        /// controls so all three agree.
        /// </summary>
        public static void SetCurrentToolType(EditorToolType toolType)
        {
            CurrentToolType = toolType;
            EditorToolBar.SetActiveToolButton(CurrentToolType);
            EditorToolControls.SetCurrentToolType(CurrentToolType);
        }

        public EditorHUD Init()
        {
            // A second Init logs an error and returns the first instance without fetching children
            // or subscribing the pause handler again.
            if (Instance != null)
            {
                GD.PrintErr("EditorHUD already initialized!");
                return Instance;
            }
            Instance = this;

            // Children are initialized here, before LoadMaterials below, which relies on the
            // palette's swatches already being gathered.
            EditorMaterialPalette = GetNode<EditorMaterialPalette>("EditorMaterialPalette").Init();
            EditorToolControls = GetNode<EditorToolControls>("EditorToolControls").Init();
            EditorToolBar = GetNode<EditorToolBar>("EditorToolBar").Init();
            EditorSearchControls = GetNode<EditorSearchControls>("EditorSearchControls").Init();

            TextureButtonPauseSim = GetNode<TextureButton>("TextureButtonPauseSim");
            // The play image is the paused texture, so while paused the button offers to resume.
            TexturePauseOn = ResourceLoader.Load<Texture2D>("res://Art/UI/editor_button_play.png");
            TexturePauseOff = ResourceLoader.Load<Texture2D>("res://Art/UI/editor_button_pause.png");
            TextureButtonPauseSim.Pressed += OnPressedPauseSim;

            LoadMaterials();
            RefreshPauseButton();
            // Starts closed: the game starts with collision on and out of the editor (IsInEditor).
            Close();
            return this;
        }

        private void OnPressedPauseSim()
        {
            // Toggles first, then reads the new state back so the icon always matches the server.
            Server.Instance.TogglePaused();
            RefreshPauseButton();
        }

        private void RefreshPauseButton()
        {
            TextureButtonPauseSim.TextureNormal = Server.Instance.IsPaused ? TexturePauseOn : TexturePauseOff;
        }

        public void LoadMaterials()
        {
            EditorMaterialPalette.LoadMaterials();
        }

        public void Open()
        {
            Visible = true;
        }

        public void Close()
        {
            Visible = false;
        }

        /// <summary>
        /// Static per-frame entry that dereferences Instance, so calling it before Init throws a
        /// NullReferenceException.
        /// </summary>
        public static void Process(float elapsed)
        {
            Instance.EditorMaterialPalette.Process(elapsed);
        }
    }
}
