/*
 * Value pair of a brush shape type and an integer size, copied whole as a struct.
 */
namespace Atomcraft
{
    public struct EditorBrushSettings
    {
        public EditorToolBrushType BrushType;
        public int BrushSize;

        public EditorBrushSettings(EditorToolBrushType brushType, int brushSize)
        {
            BrushType = brushType;
            BrushSize = brushSize;
        }
    }
}
