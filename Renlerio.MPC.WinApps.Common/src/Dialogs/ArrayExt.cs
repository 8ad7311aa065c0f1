/*
 * Adds an extension that copies a two-dimensional array into a jagged one, row by row, so row r
 * holds array[r, 0] through array[r, cols - 1].
 */
namespace Renlerio.MPC.WinApps.Common.Dialogs
{
    internal static class ArrayExt
    {
        /// <summary>
        /// Copies a rectangular array into an array of rows.
        /// </summary>
        public static T[][] ToJaggedArray<T>(this T[,] array)
        {
            // Dimension 0 counts rows and dimension 1 columns; e.g. a 2 by 3 array gives two rows
            // of three.
            int rows = array.GetLength(0), cols = array.GetLength(1);
            var result = new T[rows][];
            for (int r = 0; r < rows; r++)
            {
                result[r] = new T[cols];
                for (int c = 0; c < cols; c++)
                    result[r][c] = array[r, c];
            }
            return result;
        }
    }
}
