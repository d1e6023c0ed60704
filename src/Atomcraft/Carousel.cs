/*
 * Drives a rotating shop carousel of up to six Buyable child nodes. Init fetches the nodes and
 * wires the buttons. SetBuyables loads material names and resets the position. Process, called
 * each frame, eases the ring toward the selection. Left and right presses move an unwrapped index
 * that sets the angle and a wrapped index that picks the shown item and its price, and the buy
 * buttons send a purchase request for the selected material.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft {
    public partial class Carousel : Control {
        Button ButtonLeft, ButtonRight;
        List<Buyable> Buyables;

        Label LabelCurrentBuyable;
        Button Buy1, Buy64;
        Label LabelBuy1, LabelBuy64;
        Label Cost1, Cost64;

        /// <summary>
        /// UnnormalizedIndex counts presses without ever wrapping, so the target angle can keep
        /// growing or shrinking; BuyableIndex is the same position wrapped into 0..count-1 and
        /// selects both the node and its material id.
        /// </summary>
        int UnnormalizedIndex, BuyableIndex;
        /// <summary>
        /// Holds the material count, used as the divisor that turns an index into a fraction of one
        /// full turn.
        /// </summary>
        int MaxIndex;
        float CurrentAngle;
        float TargetAngle;

        List<short> MaterialTypeIds;

        /// <summary>
        /// The horizontal and vertical ring radii in pixels, and the scale applied at the back and
        /// at the front of the ring.
        /// </summary>
        float CAROUSEL_WIDTH = 100;
        float CAROUSEL_HEIGHT = 50;
        float CAROUSEL_DEPTH_SCALE_MOD = 0.5f;
        float CAROUSEL_BASE_SCALE = 1f;

        Buyable CurrentBuyable {
            get { return Buyables[BuyableIndex]; }
        }

        short CurrentMaterialTypeId {
            get { return MaterialTypeIds[BuyableIndex]; }
        }

        /// <summary>
        /// Must run before SetBuyables or Process, since it fills Buyables and the label fields; it
        /// expects children named Buyable0 through Buyable5.
        /// </summary>
        public void Init() {
            ButtonLeft = GetNode<Button>("ButtonLeft");
            ButtonRight = GetNode<Button>("ButtonRight");

            Buyables = new List<Buyable>();
            for (int i = 0; i < 6; i++) {
                Buyable child = GetNode<Buyable>($"Buyable{i}");
                child.Init();
                Buyables.Add(child);
            }

            LabelCurrentBuyable = GetNode<Label>("LabelCurrentBuyable");
            Buy1 = GetNode<Button>("ButtonBuy1");
            Buy64 = GetNode<Button>("ButtonBuy64");
            LabelBuy1 = Buy1.GetNode<Label>("Label");
            LabelBuy64 = Buy64.GetNode<Label>("Label");
            Cost1 = GetNode<Label>("LabelCurrentCost1");
            Cost64 = GetNode<Label>("LabelCurrentCost64");

            MaterialTypeIds = new List<short>();

            ButtonLeft.Connect(Button.SignalName.Pressed, new Callable(this, MethodName.OnButtonLeftPressed));
            ButtonRight.Connect(Button.SignalName.Pressed, new Callable(this, MethodName.OnButtonRightPressed));
            Buy1.Connect(Button.SignalName.Pressed, new Callable(this, MethodName.OnButtonBuy1Pressed));
            Buy64.Connect(Button.SignalName.Pressed, new Callable(this, MethodName.OnButtonBuy64Pressed));
        }

        public void SetBuyables(List<string> materialNames) {
            // Both indices and both angles are reset so a new material list always starts with
            // item 0 at the front, without easing from the old position.
            BuyableIndex = 0;
            UnnormalizedIndex = 0;
            MaxIndex = materialNames.Count;
            CurrentAngle = 0f;
            TargetAngle = 0f;
            UpdateTargetAngle();

            MaterialTypeIds.Clear();
            foreach (string name in materialNames) {
                short id = Materials.ToMaterialTypeId(name);
                MaterialTypeIds.Add(id);
            }

            // Only the first materialNames.Count nodes are configured and shown, and the rest are
            // hidden; Process indexes Buyables once per material, so the list cannot exceed the
            // six nodes.
            for (int i = 0; i < Buyables.Count; i++) {
                if (i < MaterialTypeIds.Count) {
                    Buyable buyable = Buyables[i];
                    buyable.ApplySettings(MaterialTypeIds[i], 100);
                    buyable.Show();
                } else {
                    Buyables[i].Hide();
                }
            }

            RefreshCurrentBuyableInfo();
        }

        void RefreshCurrentBuyableInfo() {
            Buyable Current = Buyables[BuyableIndex];
            LabelCurrentBuyable.Text = Current.BaseMaterial.Name;
            int price = Current.Price;
            Cost1.Text = price.ToString();
            Cost64.Text = (price * 32).ToString();
            LabelBuy1.Text = "Buy 1";
            LabelBuy64.Text = "Buy 64";
        }

        public void OnButtonLeftPressed() {
            UnnormalizedIndex--;
            UpdateTargetAngle();

            // With 4 materials, pressing left at index 0 gives BuyableIndex 3 but
            // UnnormalizedIndex -1 and target -0.25, so the ring turns back one step instead of
            // spinning forward three.
            BuyableIndex--;
            if (BuyableIndex < 0) {
                BuyableIndex = MaterialTypeIds.Count - 1;
            }

            RefreshCurrentBuyableInfo();
            CurrentBuyable.StartWobble(false);
        }

        public void OnButtonRightPressed() {
            UnnormalizedIndex++;
            UpdateTargetAngle();

            BuyableIndex++;
            if (BuyableIndex > MaterialTypeIds.Count - 1) {
                BuyableIndex = 0;
            }

            RefreshCurrentBuyableInfo();
            CurrentBuyable.StartWobble(true);
        }

        public void UpdateTargetAngle() {
            // With 4 materials and UnnormalizedIndex 1, the target is 0.25, a quarter turn.
            TargetAngle = (float)UnnormalizedIndex / (float)MaxIndex;
        }

        public void Process(float delta) {
            // Closes a tenth of the remaining gap on each call, regardless of delta.
            CurrentAngle = Mathf.Lerp(CurrentAngle, TargetAngle, 0.1f);

            for (int i = 0; i < MaterialTypeIds.Count; i++) {
                float current = (float)i / (float)MaxIndex;

                // With 4 materials at angle 0.25, item 1 gets angle 0, so x is 0 and z is 1,
                // placing it front-centre at full scale, while item 0 gets 0.25, so x is 100 and z
                // is 0 at scale 0.75.
                float angle = CurrentAngle - current;
                float x = Mathf.Sin(angle * Mathf.Pi * 2);
                float z = Mathf.Cos(angle * Mathf.Pi * 2);

                // Maps z from -1..1 onto 0..1, so items at the back shrink to 0.5 and the front
                // item stays at 1.
                float scale = Mathf.Lerp(CAROUSEL_DEPTH_SCALE_MOD, CAROUSEL_BASE_SCALE, (z + 1) / 2f);
                Buyables[i].Scale = scale * Vector2.One;
                Buyables[i].Position = new Vector2(x * CAROUSEL_WIDTH, z * CAROUSEL_HEIGHT);
            }

            foreach (Buyable buyable in Buyables) {
                buyable.Process(delta);
            }
        }

        public void OnButtonBuy1Pressed() {
            // Sends a request for the material under BuyableIndex, together with the local player,
            // the current inventory slot and the game tick.
            ClientMsg_BuyPixels.SendMessage(new BuyRequest() {
                PlayerID = Avatars.LocalPlayerId,
                MaterialTypeIdToBuy = CurrentMaterialTypeId,
                CountToBuy = 1,
                InventorySlotId = Inventory.CurrentSlotIndex,
                Tick = Game.Tick,
            });
        }

        public void OnButtonBuy64Pressed() {
            ClientMsg_BuyPixels.SendMessage(new BuyRequest() {
                PlayerID = Avatars.LocalPlayerId,
                MaterialTypeIdToBuy = CurrentMaterialTypeId,
                CountToBuy = 64,
                InventorySlotId = Inventory.CurrentSlotIndex,
                Tick = Game.Tick,
            });
        }

        private BuyResult BuyXForY(int amount, int price) {
            return BuyResult.NotEnoughInventorySpace;
        }
    }
}
