/*
 * Derives nine reference points on a sheet's outline (corners, edge midpoints and center), all at
 * Z = 0, from the sheet's UV bounding box.
 */
using Autodesk.Revit.DB;

namespace WELVANOR {
    
    public class SheetOutline {
        public XYZ BottomLeft, TopRight, TopLeft, BottomRight, Center, Top, Bottom, Left, Right;
        public SheetOutline(ViewSheet Sheet) {
            BoundingBoxUV bbuv = Sheet.Outline;
            BottomLeft = new XYZ(bbuv.Min.U, bbuv.Min.V, 0);
            TopRight = new XYZ(bbuv.Max.U, bbuv.Max.V, 0);
            TopLeft = new XYZ(bbuv.Min.U, bbuv.Max.V, 0);
            BottomRight = new XYZ(bbuv.Max.U, Sheet.Outline.Min.V, 0);
            Center = RevitMethods.Midpoint(BottomLeft, TopRight);
            // Top and Bottom reuse Center's X with the top and bottom edge Y, while Left and Right
            // come from RevitMethods.Midpoint of the side corners.
            Top = new XYZ(Center.X, TopLeft.Y, 0);
            Bottom = new XYZ(Center.X, BottomLeft.Y, 0);
            Right = RevitMethods.Midpoint(TopRight, BottomRight);
            Left = RevitMethods.Midpoint(TopLeft, BottomLeft);
        }
    }
}
