/*
 * Writes three static integer tables to a binary file and reads them back in the same order: the
 * one-dimensional table, the three-dimensional volume, then the two-dimensional table. Each table
 * is preceded by its length or dimensions as 32-bit values, so the reader can allocate arrays
 * before filling them. Values are stored as unsigned 32-bit words and cast back to int, which
 * round-trips negative numbers. SaveToFile needs all three arrays to be set before it runs.
 */
using Godot;

public partial class RNGStorage : Node
{
    private static int[] RNGTimeOnly;
    private static int[,,] RNGVolume;
    private static int[,] PositionalTable;

    public static void SaveToFile(string path = "user://rng_data.bin")
    {
        // A null handle means the open failed; the error code is logged and nothing is written.
        // The using declaration closes the file when the method returns.
        using var file = FileAccess.Open(path, FileAccess.ModeFlags.Write);
        if (file == null)
        {
            GD.PrintErr("Failed to open file for writing: ", FileAccess.GetOpenError());
            return;
        }

        // Store RNGTimeOnly array length
        file.Store32((uint)RNGTimeOnly.Length);

        // Store RNGTimeOnly values
        foreach (var value in RNGTimeOnly)
        {
            file.Store32((uint)value);
        }

        // Store RNGVolume dimensions
        int xDim = RNGVolume.GetLength(0);
        int yDim = RNGVolume.GetLength(1);
        int zDim = RNGVolume.GetLength(2);
        file.Store32((uint)xDim);
        file.Store32((uint)yDim);
        file.Store32((uint)zDim);

        // Store RNGVolume values
        for (int x = 0; x < xDim; x++)
        {
            for (int y = 0; y < yDim; y++)
            {
                for (int z = 0; z < zDim; z++)
                {
                    // Values are written with x outermost and z innermost. LoadFromFile reads with
                    // the same nesting, so both loop orders must change together.
                    file.Store32((uint)RNGVolume[x, y, z]);
                }
            }
        }

        // Store PositionalTable dimensions
        int rowCount = PositionalTable.GetLength(0);
        int colCount = PositionalTable.GetLength(1);
        file.Store32((uint)rowCount);
        file.Store32((uint)colCount);

        // Store PositionalTable values
        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < colCount; j++)
            {
                file.Store32((uint)PositionalTable[i, j]);
            }
        }
    }

    public static void LoadFromFile(string path = "user://rng_data.bin")
    {
        // A missing file leaves all three current tables untouched.
        if (!FileAccess.FileExists(path))
        {
            GD.PrintErr("File not found: ", path);
            return;
        }

        using var file = FileAccess.Open(path, FileAccess.ModeFlags.Read);
        if (file == null)
        {
            GD.PrintErr("Failed to open file for reading: ", FileAccess.GetOpenError());
            return;
        }

        // Read RNGTimeOnly
        int timeArrayLength = (int)file.Get32();
        // Array sizes come straight from the file, so its layout must match exactly what
        // SaveToFile wrote.
        RNGTimeOnly = new int[timeArrayLength];
        for (int i = 0; i < timeArrayLength; i++)
        {
            RNGTimeOnly[i] = (int)file.Get32();
        }

        // Read RNGVolume dimensions
        int xDim = (int)file.Get32();
        int yDim = (int)file.Get32();
        int zDim = (int)file.Get32();
        // Dimensions are read as x, y, z, the same order SaveToFile stored them.
        RNGVolume = new int[xDim, yDim, zDim];

        // Read RNGVolume values
        for (int x = 0; x < xDim; x++)
        {
            for (int y = 0; y < yDim; y++)
            {
                for (int z = 0; z < zDim; z++)
                {
                    RNGVolume[x, y, z] = (int)file.Get32();
                }
            }
        }

        // Read PositionalTable dimensions
        int rowCount = (int)file.Get32();
        int colCount = (int)file.Get32();
        PositionalTable = new int[rowCount, colCount];

        // Read PositionalTable values
        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < colCount; j++)
            {
                // Rows are filled one at a time, column by column, mirroring the write loop.
                PositionalTable[i, j] = (int)file.Get32();
            }
        }
    }
}
