/*
 * Replays a saved move string onto a reset cube, two characters per move: a letter picks rows,
 * columns or slices, and a digit picks the layer and the direction.
 */
using System;
namespace rubik
{
    static class FileRestore
    {
        public static void RestoreFile(RubikCube rc, string data)
        {
            // Only tabs and line breaks are removed; spaces still count as characters.
            data = data.Replace("\t", "").Replace("\n", "").Replace("\r", "");
            rc.Reset();
            // Digits 0 to 2 turn that layer by +1, and 3 to 5 turn layer digit minus 3 by -1, so
            // "r4" turns row 1 by -1. A trailing odd character is ignored and unknown letters are
            // skipped. A non-digit second character makes int.Parse throw, even after an unknown
            // letter.
            for (int i = 0; i < data.Length / 2; i++)
            {
                string r; int rr;
                r = data[i * 2].ToString();
                rr = int.Parse(data[i * 2 + 1].ToString());
                switch (r)
                {
                    case "r":
                        if (rr < 3)
                            rc.GetRow(rr).Rotate(1, false);
                        else rc.GetRow(rr - 3).Rotate(-1, false);
                        break;
                    case "c":
                        if (rr < 3)
                            rc.GetColumn(rr).Rotate(1, false);
                        else rc.GetColumn(rr - 3).Rotate(-1, false);
                        break;
                    case "s":
                        if (rr < 3)
                            rc.GetSlice(rr).Rotate(1, false);
                        else rc.GetSlice(rr - 3).Rotate(-1, false);
                        break;
                    default: continue;
                }
            }
        }
    }
}
