/*
 * Edit screen for one blueprint's title and description. Init wires the two text fields and the
 * back and save buttons, and OnOpen then binds a blueprint and shows its texture, text and status
 * icon. Any text change stamps the blueprint with the current time and flags it updated. Save
 * copies both texts back, hands the blueprint to Blueprints and writes it to disk by Id. OnOpen
 * must come before any text change or save, because those handlers use the bound blueprint.
 */
using Godot;
using System;

namespace Atomcraft
{
    public partial class EditBlueprintPanel : Control
    {
        private LocalizedLineEdit TitleLineEdit;
        private TextureRect TextureRect;
        private TextureRect TextureRectStatus;
        private LocalizedTextEdit DescriptionTextEdit;
        private Button ButtonBack;
        private Button ButtonSave;

        /// <summary>
        /// Set only by OnOpen and null before it, so the text-change and save handlers depend on
        /// OnOpen having run.
        /// </summary>
        private Blueprint Blueprint;

        public EditBlueprintPanel Init()
        {
            TitleLineEdit = GetNode<LocalizedLineEdit>("TitleLineEdit").Init();
            TitleLineEdit.TextChanged += OnTitleLineEditTextChanged;

            TextureRect = GetNode<TextureRect>("TextureRect");

            DescriptionTextEdit = GetNode<LocalizedTextEdit>("DescriptionTextEdit").Init();
            DescriptionTextEdit.TextChanged += OnDescriptionTextEditTextChanged;

            ButtonBack = GetNode<Button>("ButtonBack");
            ButtonBack.Pressed += OnButtonBackPressed;

            ButtonSave = GetNode<Button>("ButtonSave");
            ButtonSave.Pressed += OnButtonSavePressed;
            // The status icon is looked up under the save button, not under this panel.
            TextureRectStatus = ButtonSave.GetNode<TextureRect>("TextureRectStatus");

            return this;
        }

        public void OnLocalizationChanged()
        {
            TitleLineEdit.OnLocalizationChanged();
            DescriptionTextEdit.OnLocalizationChanged();
        }


        /// <summary>
        /// Edits only mark the blueprint as changed; the typed text reaches the blueprint on Save,
        /// not here.
        /// </summary>
        private void OnTitleLineEditTextChanged(string newText)
        {
            Blueprint.LastEdited = DateTime.Now;
            Blueprint.IsUpdated = true;
            TextureRectStatus.Texture = Blueprint.GetStatusTexture();
        }

        private void OnDescriptionTextEditTextChanged()
        {
            Blueprint.LastEdited = DateTime.Now;
            Blueprint.IsUpdated = true;
            TextureRectStatus.Texture = Blueprint.GetStatusTexture();
        }

        public void OnOpen(Blueprint blueprint)
        {
            Blueprint = blueprint;
            TextureRect.Texture = (Texture2D)Blueprint.CreateTexture();
            // The change handlers are detached while Text is set in code so that opening the
            // blueprint does not mark it edited.
            TitleLineEdit.TextChanged -= OnTitleLineEditTextChanged;
            DescriptionTextEdit.TextChanged -= OnDescriptionTextEditTextChanged;
            TitleLineEdit.Text = Blueprint.Name;
            DescriptionTextEdit.Text = Blueprint.Description;
            TitleLineEdit.TextChanged += OnTitleLineEditTextChanged;
            DescriptionTextEdit.TextChanged += OnDescriptionTextEditTextChanged;
            // The handlers were detached while the text loaded, so the status icon is set here to
            // match the blueprint as opened.
            TextureRectStatus.Texture = Blueprint.GetStatusTexture();
        }

        private void OnButtonBackPressed()
        {
            BlueprintWindow.OpenBlueprintsPanel();
        }

        private void OnButtonSavePressed()
        {
            Blueprint.Name = TitleLineEdit.Text;
            Blueprint.Description = DescriptionTextEdit.Text;
            GD.Print("Saved blueprint with name: " + Blueprint.Name);
            GD.Print("Saved blueprint with description: " + Blueprint.Description);
            // Blueprints receives the edited object before the disk write, which is given only the
            // Id.
            Blueprints.UpdateBlueprint(Blueprint);
            Blueprints.SaveBlueprintToDisk(Blueprint.Id);
            // The icon is refreshed after saving so it shows what GetStatusTexture now reports.
            TextureRectStatus.Texture = Blueprint.GetStatusTexture();
        }
    }
}
