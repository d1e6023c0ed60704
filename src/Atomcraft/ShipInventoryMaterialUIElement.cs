/*
 * Shows one material type as a row with an icon, ship and player amounts, and buttons that move
 * that material between the local spaceship and the local player snapshot. Init must run first to
 * bind child nodes and create the icon image. Show then binds a material type id, fills the labels
 * and paints the icon. Process must be called every frame: it counts down the transfer cooldown,
 * runs the gradual transfer while a one-stack button is held, and shows hover tooltips. Each
 * transfer ends with RefreshAmountsAndButtons, and the rate and cooldown fields are static, so
 * every row shares them.
 */
using Godot;

namespace Atomcraft;
    public partial class ShipInventoryMaterialUIElement : Control
    {
        /// <summary>
        /// Set by Show from the material's Name. It keeps its previous value when the lookup fails.
        /// </summary>
        public string MaterialTypeName { get; private set; }
        LocalizedLabel LabelMaterialName;
        LocalizedLabel LabelShipCount;
        LocalizedLabel LabelPlayerCount;
        Button ButtonOneStackToPlayer;
        Button ButtonOneStackToShip;
        Button ButtonAllToPlayer;
        Button ButtonAllToShip;
        Button ButtonSpecific;
        Button ButtonHold;
        PhaseOfMatterUIElement PhaseOfMatterUIElement;
        ShipInventoryHeldStateUIElement HeldStateUIElement;
        private Godot.Image Image;
        private ImageTexture ImageTexture;
        private Sprite2D Icon;

        /// <summary>
        /// Side length of the square icon image, giving 8 by 8 pixels.
        /// </summary>
        const int WIDTH = 8;

        short MaterialTypeId;
        string MaterialTypeLocalizedName;

        /// <summary>
        /// Must run before Show or Process, which use these nodes. The one-stack buttons get only a
        /// ButtonUp handler that resets the rate; their transfers run from Process while the button
        /// is held down.
        /// </summary>
        public void Init()
        {
            LabelMaterialName = GetNode<LocalizedLabel>("LabelMaterialName");
            LabelShipCount = GetNode<LocalizedLabel>("LabelShipCount");
            LabelPlayerCount = GetNode<LocalizedLabel>("LabelPlayerCount");

            ButtonOneStackToPlayer = GetNode<Button>("ButtonLeft");
            ButtonOneStackToShip = GetNode<Button>("ButtonRight");
            ButtonAllToPlayer = GetNode<Button>("ButtonLeftAll");
            ButtonAllToShip = GetNode<Button>("ButtonRightAll");
            ButtonOneStackToPlayer.ButtonUp += ResetTransferRate;
            ButtonOneStackToShip.ButtonUp += ResetTransferRate;
            ButtonAllToPlayer.Pressed += OnButtonAllToPlayerPressed;
            ButtonAllToShip.Pressed += OnButtonAllToShipPressed;

            ButtonSpecific = GetNode<Button>("ButtonSpecific");
            ButtonSpecific.Pressed += OnButtonSpecificPressed;

            PhaseOfMatterUIElement = GetNode<PhaseOfMatterUIElement>("PhaseOfMatter").Init();
            HeldStateUIElement = GetNode<ShipInventoryHeldStateUIElement>("ButtonHold").Init();

            Icon = GetNode<Godot.Sprite2D>("Icon");
            // Each Show repaints this image, and a new texture is built from it.
            Image = Godot.Image.CreateEmpty(WIDTH, WIDTH, false, Godot.Image.Format.Rgba8);
            ImageTexture = new ImageTexture();
            ImageTexture.CreateFromImage(Image);
            Icon.Texture = ImageTexture;
        }

        public void OnLocalizationChanged()
        {
            LabelMaterialName.OnLocalizationChanged();
            LabelShipCount.OnLocalizationChanged();
            LabelPlayerCount.OnLocalizationChanged();
        }

        /// <summary>
        /// Static, so holding a button on any row speeds up transfers on all rows until a release
        /// resets the rate. The amount moved is ceil(rate): 0.1 × 1.1^24 ≈ 0.985 gives 1, and 0.1 ×
        /// 1.1^25 ≈ 1.08 gives 2. So the first 25 transfers move one unit each and the 26th moves
        /// two.
        /// </summary>
        static float TransferRate = BASE_TRANSFER_RATE;
        const float TRANSFER_ACCELERATION_RATE = 1.1f;
        const float BASE_TRANSFER_RATE = .1f;
        /// <summary>
        /// The timer is set to this value after each attempt and lowered by delta in Process.
        /// Transfers resume once it is no longer above zero.
        /// </summary>
        static float TransferCooldown = 10f;
        static float TransferCooldownTimer = 0f;

        /// <summary>
        /// Runs every frame while the button is held, but the shared cooldown lets only occasional
        /// calls through.
        /// </summary>
        void OnButtonOneStackToPlayerPressed()
        {
            if (TransferCooldownTimer > 0f)
                return;
            // The cooldown is armed before the empty check, so a failed attempt also waits the
            // full cooldown.
            TransferCooldownTimer = TransferCooldown;

            short materialTypeId = MaterialTypeId;
            int shipAmount = Game.LocalSpaceship.GetAmountOfMaterial(materialTypeId);
            if (shipAmount <= 0)
            {
                GD.PrintErr("No material to transfer to player.");
                return;
            }

            // The cap keeps the removal within what the ship holds, so the final step of a fast
            // transfer may be smaller than ceil(rate).
            int amountToTransfer = Mathf.Min(Mathf.CeilToInt(TransferRate), shipAmount);
            Game.LocalSpaceship.Remove(materialTypeId, amountToTransfer);
            Game.LocalPlayerSnapshot.AddMaterialPrioritizingExistingStacks(materialTypeId, amountToTransfer);
            RefreshAmountsAndButtons();

            // The rate grows only after a successful transfer.
            TransferRate *= TRANSFER_ACCELERATION_RATE;
        }

        void ResetTransferRate()
        {
            TransferRate = BASE_TRANSFER_RATE;
        }

        /// <summary>
        /// Mirror of the ship-to-player transfer, taking from the player snapshot and adding to the
        /// ship.
        /// </summary>
        void OnButtonOneStackToShipPressed()
        {
            if (TransferCooldownTimer > 0f)
                return;
            TransferCooldownTimer = TransferCooldown;

            short materialTypeId = MaterialTypeId;
            int playerAmount = Game.LocalPlayerSnapshot.GetAmountOfMaterial(materialTypeId);
            if (playerAmount <= 0)
            {
                GD.PrintErr("No material to transfer to ship.");
                return;
            }

            int amountToTransfer = Mathf.Min(Mathf.CeilToInt(TransferRate), playerAmount);
            Game.LocalPlayerSnapshot.Remove(materialTypeId, amountToTransfer);
            Game.LocalSpaceship.AddMaterial(materialTypeId, amountToTransfer);
            RefreshAmountsAndButtons();

            TransferRate *= TRANSFER_ACCELERATION_RATE;
        }

        public void OnButtonSpecificPressed()
        {
            SpaceshipInventory.OpenSpecificTransferDialogue(MaterialTypeId);
        }

        public void OnButtonAllToPlayerPressed()
        {
            GD.Print("ShipInventoryMaterialUIElement->OnButtonAllToPlayerPressed");
            short materialTypeId = MaterialTypeId;
            // The amount is read before everything is removed, so the player receives exactly what
            // the ship held.
            int shipAmount = Game.LocalSpaceship.GetAmountOfMaterial(materialTypeId);
            Game.LocalSpaceship.RemoveAllOfMaterial(materialTypeId);
            Game.LocalPlayerSnapshot.AddMaterialPrioritizingExistingStacks(materialTypeId, shipAmount);
            GD.Print("Transferred " + shipAmount + " of material type ID " + materialTypeId + " to player.");
            RefreshAmountsAndButtons();
        }

        public void OnButtonAllToShipPressed()
        {
            short materialTypeId = MaterialTypeId;
            // The count returned by the removal is the amount credited to the ship.
            int playerAmount = Game.LocalPlayerSnapshot.RemoveAllOfMaterial(materialTypeId);
            Game.LocalSpaceship.AddMaterial(materialTypeId, playerAmount);
            RefreshAmountsAndButtons();
        }

        /// <summary>
        /// MaterialTypeId is stored before the lookup. An unknown id therefore hides the row but
        /// leaves the old labels and icon in place.
        /// </summary>
        public void Show(short materialTypeId)
        {
            MaterialTypeId = materialTypeId;
            BaseMaterial baseMaterial = Atomcraft.Materials.TryGetBaseMaterial(materialTypeId);
            if (baseMaterial == null)
            {
                GD.PrintErr("ShipInventoryMaterialUIElement->Show: couldn't find material type id " + materialTypeId);
                Visible = false;
                return;
            }
            MaterialTypeName = baseMaterial.Name;
            PhaseOfMatterUIElement.SetBaseMaterial(baseMaterial);
            HeldStateUIElement.SetBaseMaterial(baseMaterial);
            MaterialTypeLocalizedName = baseMaterial.GetLocalizedNameWithBackup();
            LabelMaterialName.Text = MaterialTypeLocalizedName;
            RefreshAmountsAndButtons();

            // Every pixel is written, either from the material's color at the current
            // Gameplay.AnimTick or as transparent, so no pixels from the previously shown material
            // remain.
            for (int y = WIDTH - 1; y >= 0; y--)
            {
                for (int x = 0; x < WIDTH; x++)
                {
                    if (baseMaterial is not null && MaterialColorIndex.TryGetColor(MaterialTypeId, x, y, Gameplay.AnimTick, out Color color))
                    {
                        Image.SetPixel(x, y, color);
                        continue;
                    }
                    Image.SetPixel(x, y, Godot.Colors.Transparent);
                }
            }
            // The icon is painted once per Show, so the AnimTick frame stays fixed until Show runs
            // again.
            Icon.Texture = ImageTexture.CreateFromImage(Image);

            Visible = true;
        }

        /// <summary>
        /// A direction's buttons are disabled when its source holds zero or less.
        /// </summary>
        public void RefreshAmountsAndButtons()
        {
            int playerAmount = Game.LocalPlayerSnapshot.GetAmountOfMaterial(MaterialTypeId);
            int spaceshipAmount = Game.LocalSpaceship.GetAmountOfMaterial(MaterialTypeId);
            LabelShipCount.Text = spaceshipAmount.ToString();
            LabelPlayerCount.Text = playerAmount.ToString();
            ButtonOneStackToPlayer.Disabled = spaceshipAmount <= 0;
            ButtonAllToPlayer.Disabled = spaceshipAmount <= 0;
            ButtonOneStackToShip.Disabled = playerAmount <= 0;
            ButtonAllToShip.Disabled = playerAmount <= 0;
            // The player's weight is recalculated on every refresh, including the one inside Show.
            Simulation.RecalculateWeight(Game.LocalPlayerSnapshot);
        }

        /// <summary>
        /// Returns the localized name, then the formula with digits turned into subscripts in
        /// parentheses, then a newline. The parentheses are left out when the formula comes back
        /// empty. An unknown material gives an empty string.
        /// </summary>
        public string GetTooltipString()
        {
            BaseMaterial baseMaterial = Atomcraft.Materials.TryGetBaseMaterial(MaterialTypeId);
            if (baseMaterial == null)
            {
                return "";
            }

            string name = baseMaterial.GetLocalizedNameWithBackup();
            string formula = Utils.ReplaceDigitsWithSubscript(baseMaterial.Formula);
            bool hasFormula = !string.IsNullOrEmpty(formula);
            string tooltip = name + (hasFormula ? $" ({formula})" : "") + "\n";
            return tooltip;
        }

        public void Process(float delta)
        {
            // The timer is lowered only while it is positive, so it stops just below zero instead
            // of decreasing without bound.
            if (TransferCooldownTimer > 0f)
                TransferCooldownTimer -= delta;

            // Polling ButtonPressed every frame, rather than handling a single press event, is
            // what makes holding the button repeat transfers.
            if (ButtonOneStackToPlayer.ButtonPressed)
            {
                OnButtonOneStackToPlayerPressed();
            }

            if (ButtonOneStackToShip.ButtonPressed)
            {
                OnButtonOneStackToShipPressed();
            }

            // Each hovered button shows its own localized tooltip, with %1 replaced by the name
            // set in Show.
            if (ButtonOneStackToPlayer.IsHovered())
            {
                SpaceshipInventory.Tooltip.Show(Tr("SPACESHIP_INVENTORY_GRADUALLY_TRANSFER_X_TO_PLAYER").Replace("%1", MaterialTypeLocalizedName));
            }
            if (ButtonOneStackToShip.IsHovered())
            {
                SpaceshipInventory.Tooltip.Show(Tr("SPACESHIP_INVENTORY_GRADUALLY_TRANSFER_X_TO_SHIP").Replace("%1", MaterialTypeLocalizedName));
            }

            if (ButtonAllToPlayer.IsHovered())
            {
                SpaceshipInventory.Tooltip.Show(Tr("SPACESHIP_INVENTORY_TRANSFER_ALL_X_TO_PLAYER").Replace("%1", MaterialTypeLocalizedName));
            }

            if (ButtonAllToShip.IsHovered())
            {
                SpaceshipInventory.Tooltip.Show(Tr("SPACESHIP_INVENTORY_TRANSFER_ALL_X_TO_SHIP").Replace("%1", MaterialTypeLocalizedName));
            }

            if (ButtonSpecific.IsHovered())
            {
                SpaceshipInventory.Tooltip.Show(Tr("SPACESHIP_INVENTORY_TRANSFER_SPECIFIC_AMOUNT"));
            }
        }
    }
