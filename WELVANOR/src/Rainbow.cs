/*
 * Hands out colors from a fixed nine-entry palette in turn and wraps to the start after the last.
 * The index is static, so every caller shares one sequence.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WELVANOR {

    public static class Rainbow {

        private static int ColorIndex = -1;
        private static List<Color> Colors = new List<Color>() {
            new Color(0,128,0),
            new Color(0,255,0),
            new Color(0,255,255),
            new Color(0,0,255),
            new Color(128,0,128),
            new Color(255,0,255),
            new Color(255,0,0),
            new Color(255,128,0),
            new Color(255,255,0)
        };
        public static Color NextColor() {
            // The index starts at -1, so the first call returns entry 0, and after entry 8 it
            // wraps back to 0.
            ColorIndex++;
            if(ColorIndex > Colors.Count-1) {
                ColorIndex = 0;
            }
            return Colors[ColorIndex];
        }
    }
}
