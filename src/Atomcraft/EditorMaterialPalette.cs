/*
 * Material palette built on a fixed grid of 128 swatches, gathered once in Init. LoadMaterials
 * shows materials by raw id, while RefreshMaterials filters them by the current search terms,
 * packs the matches into the first swatches and clears the rest. Hover state is a shared static id
 * that Process turns into a tooltip each frame.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft
{
    public partial class EditorMaterialPalette : Control
    {
        public static EditorMaterialPalette Instance { get; private set; }

        /// <summary>
        /// Static so RefreshMaterials can reach the swatches without an instance; Init fills it in
        /// node order.
        /// </summary>
        private static List<EditorMaterialSwatch> MaterialSwatches = new List<EditorMaterialSwatch>();

        /// <summary>
        /// A value of -1 means nothing is hovered, and Process shows no tooltip.
        /// </summary>
        public static short HoveredMaterialId = -1;

        private static readonly Vector2 TOOLTIP_OFFSET = new Vector2(32, 0);

        public static void SetHoveredMaterialId(short materialId)
        {
            HoveredMaterialId = materialId;
        }

        public EditorMaterialPalette Init()
        {
            Instance = this;

            Control paletteNode = GetNode<Control>("Materials");
            // Node names are 1-based and list indices are 0-based, so TextureRect1 becomes swatch
            // 0.
            for (int i = 1; i <= 128; i++)
            {
                EditorMaterialSwatch swatch = paletteNode.GetNode<EditorMaterialSwatch>($"TextureRect{i}");
                swatch.Init();
                MaterialSwatches.Add(swatch);
            }
            return this;
        }

        public static void RefreshMaterials()
        {
            EditorSearchTerms terms = EditorSearchControls.GetSearchTerms();
            int numMaterialsShown = 0;
            // The loop index is used as the material id, running from 0 to the dictionary count
            // minus one; ids with no entry are skipped.
            for (int i = 0; i < Materials.BaseMaterialsDict.Count; i++)
            {
                BaseMaterial material = Materials.BaseMaterialsDict.GetValueOrDefault((short)i);
                if (material == null) continue;

                // filter
                bool isSearched = string.IsNullOrEmpty(terms.SearchText) || material.Name.ToLower().Contains(terms.SearchText.ToLower());
                // The name test above is a case-insensitive substring match that passes everything
                // when the text is empty. The state test passes only if the material's state has
                // its flag on, so with all four flags off nothing is shown.
                bool isStateMatch = (terms.Solids && material.State == MaterialState.Solid) ||
                                    (terms.Liquids && material.State == MaterialState.Liquid) ||
                                    (terms.Gases && material.State == MaterialState.Gas) ||
                                    (terms.Static && material.State == MaterialState.Static);

                if (isSearched && isStateMatch)
                {
                    // Matches pack into consecutive swatches: if ids 2, 5 and 9 match, swatches 0,
                    // 1 and 2 show them. The loop stops once all 128 swatches are filled.
                    MaterialSwatches[numMaterialsShown].Visible = true;
                    MaterialSwatches[numMaterialsShown].SetMaterialId((short)i);
                    numMaterialsShown++;

                    if (numMaterialsShown >= MaterialSwatches.Count)
                    {
                        break;
                    }
                }
            }
            // Leftover swatches are set to id -1; for example, with 3 matches, swatches 3 through
            // 127 are cleared.
            if (numMaterialsShown < MaterialSwatches.Count)
            {
                for (int i = numMaterialsShown; i < MaterialSwatches.Count; i++)
                {
                    MaterialSwatches[i].SetMaterialId(-1);
                }
            }
        }

        /// <summary>
        /// Unfiltered fill where swatch i shows material id i, ignoring the search terms.
        /// </summary>
        public void LoadMaterials()
        {
            for (int i = 0; i < MaterialSwatches.Count; i++)
            {
                MaterialSwatches[i].SetMaterialId((short)i);
            }
        }

        public void Process(float elapsed)
        {
            if (HoveredMaterialId != -1)
            {
                // Builds the tooltip from the hovered material's name plus a " - " and formula
                // suffix; a null or empty formula leaves just the name.
                bool hasForumla = Utils.ToMaterial((short)HoveredMaterialId)?.Formula != null && Utils.ToMaterial((short)HoveredMaterialId)?.Formula != "";
                string text = Utils.ToMaterial((short)HoveredMaterialId)?.Name + (hasForumla ? " - " + Utils.ToMaterial((short)HoveredMaterialId)?.Formula : "");
                Gameplay.Tooltip.Show(text, GetGlobalMousePosition() + TOOLTIP_OFFSET);
            }
        }
    }
}
