/*
 * Lets the player pick one of four heating-element temperatures and apply it to a batch of grid
 * cells gathered beforehand. Callers fill the static cell list through ClearPositionList and
 * AddPositionToList. The temperature buttons set a shared selected index, and Accept writes the
 * matching material into every listed cell of the simulation field. Accept and Close both empty
 * the list before closing. All state is static, so it is shared by every instance and kept between
 * openings.
 */
using Godot;
using Godot.NativeInterop;
using System;
using System.Collections.Generic;

namespace Atomcraft
{
	public partial class SelectHeatingElementTemperatureWindow : UIWindow
	{
		public override WindowId ID => WindowId.SelectHeatingElementTemperatureWindow;

		/// <summary>
		/// Kept between openings, so pressing Accept without a new pick reuses the last chosen
		/// index.
		/// </summary>
		private static int SelectedTemperatureIndex = 0;
		/// <summary>
		/// Both tables use the keys 0 to 3, which are also the button indices; for example, index 2
		/// gives heat 1500 and the 1500 heating-element material.
		/// </summary>
		private static Dictionary<int, short> TemperatureIndexToHeat = new() {
			{ 0, 500  },
			{ 1, 1000 },
			{ 2, 1500 },
			{ 3, 2000 }
		};
		private static Dictionary<int, short> TemperatureIndexToMaterialTypeId = new() {
			{ 0, Materials.HEATING_ELEMENT_500  },
			{ 1, Materials.HEATING_ELEMENT_1000 },
			{ 2, Materials.HEATING_ELEMENT_1500 },
			{ 3, Materials.HEATING_ELEMENT_2000 }
		};
		private static List<LocalizedLabel> TemperatureLabels = new();

		private static Button ButtonAccept;
		private static TextureButton CloseButton;
		private static LocalizedLabel LabelTitle;
		private static LocalizedLabel LabelCurrentTemperature;
		private static LocalizedLabel LabelAcceptButton;

		/// <summary>
		/// Null until Init runs, so the list helpers and ProgrammableCellCount need Init first.
		/// </summary>
		private static List<Vector2I> ProgrammableCells;
		public static int ProgrammableCellCount => ProgrammableCells.Count;

		public static void ClearPositionList()
		{
			ProgrammableCells.Clear();
		}

		public static void AddPositionToList(Vector2I position)
		{
			ProgrammableCells.Add(position);
		}

		public override SelectHeatingElementTemperatureWindow Init()
		{
			GD.Print("SelectHeatingElementTemperatureWindow.Init()");
			CloseButton = GetNode<TextureButton>("CloseButton");
			CloseButton.Pressed += OnCloseButtonPressed;

			LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("MAT_SOLID_HEATING_ELEMENT");
			LabelCurrentTemperature = GetNode<LocalizedLabel>("LabelCurrentTemperature").Init("SELECT_HEATING_ELEMENT_WINDOW_CURRENT_TEMPERATURE");

			ButtonAccept = GetNode<Button>("ButtonAccept");
			ButtonAccept.Pressed += OnPressedButtonAccept;
			LabelAcceptButton = ButtonAccept.GetNode<LocalizedLabel>("Label").Init("SELECT_MATERIAL_WINDOW_ACCEPT_BUTTON");
		
			// Runs before TemperatureLabels is rebuilt below, so the button temperature texts are
			// filled in only by a later call such as OnOpen.
			OnLocalizationChanged();

			ProgrammableCells = new();
			TemperatureLabels = new();
			for (int i = 0; i < 4; i++)
			{
				// Copied on each pass so that each handler captures its own index; Button1 maps to
				// index 0.
				int buttonIndex = i;

				Button buttonTemperature = GetNode<Button>($"Button{buttonIndex + 1}");
				LocalizedLabel labelTemperature = buttonTemperature.GetNode<LocalizedLabel>("Label");
				TemperatureLabels.Add(labelTemperature);

				buttonTemperature.Pressed += () => {
					GD.Print($"SelectHeatingElementTemperatureWindow->ButtonTemperature{buttonIndex}.Pressed");
					SetCurrentTemperature(buttonIndex);
				};
			}

			return this;
		}

		public void SetCurrentTemperature(int index)
		{
			// An unknown index leaves the selection unchanged and shows a placeholder instead of a
			// temperature.
			if (TemperatureIndexToHeat.TryGetValue(index, out short heat))
			{
				GD.Print($"SetCurrentTemperature({index}) => {heat}");
				SelectedTemperatureIndex = index;
				LabelCurrentTemperature.Text = Tr("SELECT_HEATING_ELEMENT_WINDOW_CURRENT_TEMPERATURE").Replace("%1", new Temperature(heat).ToString());
			}
			else
			{
				LabelCurrentTemperature.Text = Tr("SELECT_HEATING_ELEMENT_WINDOW_CURRENT_TEMPERATURE").Replace("%1", "???");
			}
		}

		private void OnCloseButtonPressed()
		{
			ClearPositionList();
			Gameplay.CloseCurrentWindow();
		}

		private void OnPressedButtonAccept()
		{
			// With no material for the index, no cell is written, but the list is still cleared
			// and the window closed.
			if (TemperatureIndexToMaterialTypeId.TryGetValue(SelectedTemperatureIndex, out short materialType))
			{
				foreach (var position in ProgrammableCells)
				{
					Simulation.CurrentState.Field.Set(position.X, position.Y, materialType);
				}
			}

			ClearPositionList();
			Gameplay.CloseCurrentWindow();
		}

		public override void OnOpen()
		{
			OnLocalizationChanged();
		}

		public override void OnClose()
		{ }

		public override void OnLocalizationChanged()
		{
			LabelTitle.OnLocalizationChanged();
			LabelCurrentTemperature.OnLocalizationChanged();
			LabelAcceptButton.OnLocalizationChanged();

			// Label i follows button order, so it shows the heat for index i.
			for (int i = 0; i < TemperatureLabels.Count; i++)
			{
				if (TemperatureIndexToHeat.TryGetValue(i, out short heat))
				{
					TemperatureLabels[i].Text = new Temperature(heat).ToString();
				}
			}
		}

		public override void Process(float delta)
		{ }
	}
}
