// Stand-in for the Revit 2026 host API (RevitAPI.dll): Color.
namespace Autodesk.Revit.DB
{
    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; IsValid = true; }
        private Color() { }
        public static Color InvalidColorValue => new Color();
        public bool IsValid { get; }
        /// <summary>
        /// Read-only here, unlike Revit, where Red, Green and Blue can be set.
        /// </summary>
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }
}
