/*
 * Holds the static selection state of the services window and a small type that pairs a custom tag
 * definition with its tag spec.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Windows.Controls;
using System.Windows;

namespace WELVANOR
{
    public partial class ServicesWindow : UserControl
    {
        public class CustomTagUIElement
        {
            public WELVANORDatabase.WELVANORCustomTagDefinition Definition { get; set; }
            public WELVANORTagSpec TagSpec { get; set; }
            public CustomTagUIElement(WELVANORDatabase.WELVANORCustomTagDefinition NewDefinition, WELVANORTagSpec NewTagSpec)
            {
                Definition = NewDefinition;
                TagSpec = NewTagSpec;
            }
        }

        /// <summary>
        /// This is static, so the chosen spec survives between window instances. The default is the
        /// first entry of SpecList, just as the shape default is the first entry of ShapeList.
        /// </summary>
        public static string SelectedSpec { get; set; } = "TAGS";

        public static List<string> SpecList = new List<string>()
        {
            "TAGS",
            "HANGERS",
            "OPENINGS"
        };

        public static string SelectedShape { get; set; } = "RECTANGULAR";
        private static List<string> ShapeList = new List<string>()
        {
            "RECTANGULAR",
            "ROUND",
            "OVAL"
        };

        /// <summary>
        /// Both start at 0 and are static, so the last service and tag tab are kept for the
        /// session.
        /// </summary>
        private static int LastSelectedServiceId = 0;
        private static int LastSelectedTagTabIndex = 0;
    }
}
