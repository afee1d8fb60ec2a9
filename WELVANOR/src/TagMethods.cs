/*
 * Shared tagging logic for fabrication parts in the active view. DoTagCommnad checks the view,
 * loads the database, gathers parts by selection, narrows them with GetPartsForTagType and passes
 * them to DoTags inside one transaction. DoTags looks up a tag spec for each part, and PlaceFabTag
 * creates each tag at the part's CenterPoint and positions it, skipping parts that already carry a
 * tag of that type in the view. A tag type is either a built-in name such as LENGTH or a numeric
 * string that indexes the database's custom tag definitions. The remaining helpers answer geometry
 * and family questions about parts.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using static WELVANOR.RevitMethods;
using static WELVANOR.SelectionManager;
using static WELVANOR.UnitConversion;
using static WELVANOR.VMREVIT;

namespace WELVANOR
{
    public static class TagMethods
    {
        /// <summary>
        /// Accepts plan, section and 3D views, and a 3D view must also be locked and not
        /// perspective. Each rejection shows its own message and returns false, so callers only
        /// need to stop.
        /// </summary>
        public static bool CanDoTagCommand()
        {

            if (!(VMREVIT.Document.ActiveView is ViewPlan) && !(VMREVIT.Document.ActiveView is ViewSection) && !(VMREVIT.Document.ActiveView is View3D))
            {
                MessageBox MB = new MessageBox(ProductName, ProductName, "INVALID VIEW", true);
                return false;
            }
            if(VMREVIT.Document.ActiveView is View3D)
            {
                View3D View = VMREVIT.Document.ActiveView as View3D;
                if(!View.IsLocked)
                {
                    MessageBox MB = new MessageBox(ProductName, ProductName, "3D VIEWS MUST BE LOCKED", true);
                    return false;
                }
                if(View.IsPerspective)
                {
                    MessageBox MB = new MessageBox(ProductName, ProductName, "INVALID VIEW PROJECTION MODE", true);
                    return false;
                }
            }
            return true;
        }
        public static void DoTagCommnad(string TagType)
        {
            try
            {
                if (!CanDoTagCommand())
                {
                    return;
                }
                WELVANORDatabase DB = WELVANORDatabase.GetVDCDatabase();
                if (DB == null)
                {
                    MessageBox MB = new MessageBox(ProductName, ProductName, "INVALID DATABASE", true);
                    return;
                }
                string TagCategoryLabel = TagType;
                // A numeric tag type indexes the custom tag definitions, and that definition's
                // upper-cased name becomes the label. For example, "2" takes the third
                // definition's name, while "LENGTH" stays as it is.
                if (Int32.TryParse(TagType, out int value))
                {
                    TagCategoryLabel = DB.CustomTagDefinitions[value].Name.ToUpper();
                }
                List<FabricationPart> PartsToTag = new List<FabricationPart>();
                WELVANORTagSpec OverrideTagSpec = null;
                // Holding Insert at launch switches to placing one tag by hand on a single part.
                // The command then ends without the filtering and transaction below.
                if (Keyboard.IsKeyDown(Key.Insert))
                {
                    FabricationPart Part = GetPart("SELECT PART");
                    if (Part != null)
                    {
                        PartsToTag.Add(Part);
                        DoManualTag(DB, TagType, PartsToTag.First());
                    }
                    return;
                }
                else
                {
                    bool IsOverride = false;
                    // Holding Pause at launch asks for override placement settings, which DoTags
                    // then applies to every tag spec it places.
                    if (Keyboard.IsKeyDown(Key.Pause))
                    {
                        IsOverride = true;
                    }
                    PartsToTag = GetParts("SELECT FABRICATION PARTS");
                    if (IsOverride)
                    {
                        OverrideTagWindow OWindow = null;
                        // All returns true for an empty list, so an empty selection opens the
                        // hanger window.
                        if (PartsToTag.All(x => x.IsAHanger()))
                        {
                            OWindow = new OverrideTagWindow(true);
                            OverrideTagSpec = OverrideTagWindow.OverrideHangerTagSpec.Copy();
                            // The offsets from the window are converted from inches or millimetres
                            // to feet, Revit's internal length unit, before they reach the tag
                            // specs.
                            OverrideTagSpec.LengthOffset = RevitMethods.InchOrMMToFeet(OverrideTagSpec.LengthOffset);
                            OverrideTagSpec.WidthOffset = RevitMethods.InchOrMMToFeet(OverrideTagSpec.WidthOffset);
                        }
                        else
                        {
                            // Any non-hanger in the selection drops the hangers, so one override
                            // spec serves only one kind of part.
                            PartsToTag = PartsToTag.Where(x => x.IsAHanger() == false).ToList();
                            OWindow = new OverrideTagWindow(false);
                            OverrideTagSpec = OverrideTagWindow.OverrideTagSpec.Copy();
                            OverrideTagSpec.LengthOffset = RevitMethods.InchOrMMToFeet(OverrideTagSpec.LengthOffset);
                            OverrideTagSpec.WidthOffset = RevitMethods.InchOrMMToFeet(OverrideTagSpec.WidthOffset);
                        }
                        // Closing the window with the X ends the command before any part is
                        // filtered or tagged.
                        if (OWindow.Window.ClosedWithX)
                        {
                            return;
                        }
                    }
                }
                PartsToTag = GetPartsForTagType(TagType, PartsToTag);
                if (PartsToTag.Count > 0)
                {
                    using (VMTransaction T = new VMTransaction(TagCategoryLabel + " TAG"))
                    {
                        DoTags(DB, TagType, PartsToTag, false, T, OverrideTagSpec);
                        T.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleError(ex.ToString());
            }
        }
        /// <summary>
        /// The parts of the selection that the tag type applies to.
        /// </summary>
        public static List<FabricationPart> GetPartsForTagType(string TagType, List<FabricationPart> PartsToTag)
        {
            // Each built-in tag type keeps only the parts with the matching feature, and EXT1 and
            // EXT2 map to HasEXT(0) and HasEXT(1). Any other string, including a numeric custom
            // tag type, returns the list unfiltered.
            if(TagType == "LENGTH")
            {
                PartsToTag = PartsToTag.Where(x => x.HasLengthDimension()).ToList();
            }
            else if(TagType == "OFFSET")
            {
                PartsToTag = PartsToTag.Where(x => x.IsOffset()).ToList();
            }
            else if(TagType == "ANGLE")
            {
                PartsToTag = PartsToTag.Where(x => x.HasAngleDimension()).ToList();
            }
            else if (TagType == "RADIUS")
            {
                PartsToTag = PartsToTag.Where(x => x.HasRadiusDimension()).ToList();
            }
            else if(TagType == "EXT1")
            {
                PartsToTag = PartsToTag.Where(x => x.HasEXT(0)).ToList();
            }
            else if(TagType == "EXT2")
            {
                PartsToTag = PartsToTag.Where(x => x.HasEXT(1)).ToList();
            }
            else if(TagType == "SLOPE")
            {
                PartsToTag = PartsToTag.Where(x => x.HasSlope()).ToList();
            }
            else if (TagType == "ALIAS")
            {
                PartsToTag = PartsToTag.Where(x => x.HasAlias()).ToList();
            }
            return PartsToTag;
        }
        public static void DoTags(WELVANORDatabase DB, string TagType, List<FabricationPart> Parts, bool Auto, VMTransaction T, WELVANORTagSpec OverrideTagSpec = null)
        {
            string TagCategoryLabel = TagType;
            if (Int32.TryParse(TagType, out int value))
            {
                TagCategoryLabel = DB.CustomTagDefinitions[value].Name.ToUpper();
            }
            // The progress window counts every part, but Progress advances only for valid ones, so
            // parts that are no longer valid leave it short of the total.
            T.StartProgressWindow("AUTOMATING " + TagCategoryLabel + " TAGS", Parts.Count);
            try
            {
                foreach (FabricationPart Part in Parts)
                {
                    if (Part.IsValidObject)
                    {
                        // Each part gets its own spec from the database, and a null spec skips the
                        // part.
                        WELVANORTagSpec Spec = DB.GetTagSpec(Part, TagType);
                        if (Spec != null)
                        {
                            // The override replaces only the two locations and the two offsets,
                            // and every other spec setting stays per part.
                            if (OverrideTagSpec != null)
                            {
                                Spec.LengthLocation = OverrideTagSpec.LengthLocation;
                                Spec.LengthOffset = OverrideTagSpec.LengthOffset;
                                Spec.WidthLocation = OverrideTagSpec.WidthLocation;
                                Spec.WidthOffset = OverrideTagSpec.WidthOffset;
                            }
                            if (Auto)
                            {
                                // In auto mode a part is tagged only when its spec's AutoTag is
                                // exactly the string "TRUE"; the comparison is case-sensitive.
                                if (Spec.AutoTag == "TRUE")
                                {
                                    PlaceFabTag(Part, Spec);
                                }
                            }
                            else
                            {
                                PlaceFabTag(Part, Spec);
                            }
                        }
                        T.Progress();
                    }
                }
            }
            catch (Exception Ex)
            {
                // An exception ends the loop for the remaining parts and is reported here rather
                // than rethrown.
                HandleError(Ex.ToString());
            }
        }
        public static void DoManualTag(WELVANORDatabase DB, string TagType, FabricationPart Part, bool Auto = false)
        {
            WELVANORTagSpec Spec = DB.GetTagSpec(Part, TagType);
            if (Spec == null)
            {
                return;
            }
            // The tag type found here is placed by the user through Revit's interactive family
            // placement prompt rather than at a computed point.
            ElementId TagTypeID = ContentManager.GetFabTagIdForPart(Part, Spec, true);
            FamilySymbol FS = VMREVIT.Document.GetElement(TagTypeID) as FamilySymbol;
            UIDocument UIDoc = new UIDocument(VMREVIT.Document);
            PromptForFamilyInstancePlacementOptions Option = new PromptForFamilyInstancePlacementOptions();
            try
            {
                // Revit raises an exception when the user leaves the placement prompt, and it is
                // caught so that ending placement is not reported as an error.
                UIDoc.PromptForFamilyInstancePlacement(FS);
            }
            catch (Exception)
            {
                
            }
        }
        public static List<IndependentTag> GetExistingFabTags(FabricationPart Part)
        {
            // Collects the tags in the active view whose first tagged element, compared by host
            // element id, is this part.
            List<IndependentTag> Tags = new FilteredElementCollector(VMREVIT.Document, VMREVIT.Document.ActiveView.Id).OfClass(typeof(IndependentTag)).Cast<IndependentTag>()
                .Where(x => x.GetTaggedElementIds().FirstOrDefault().HostElementId == Part.Id).ToList();
            return Tags;
        }
        public static IndependentTag GetExistingFabTag(FabricationPart Part, ElementId ID)
        {
            List<IndependentTag> Tags = GetExistingFabTags(Part);
            IndependentTag Tag = Tags.FirstOrDefault(x => x.GetTypeId() == ID);
            return Tag;
        }
        public static IndependentTag PlaceFabTag(FabricationPart Part, WELVANORTagSpec TagSpec)
        {
            if (TagSpec == null)
            {
                return null;
            }
            ElementId TagTypeID = ContentManager.GetFabTagIdForPart(Part, TagSpec, false);
            if (TagTypeID == null)
            {
                return null;
            }
            
            // If a tag of the same type is already on the part in this view, the method returns
            // null, so repeated runs don't stack duplicate tags.
            IndependentTag ExistingTag = GetExistingFabTag(Part, TagTypeID);
            if (ExistingTag != null)
            {
                return null;
            }
            // The tag starts at the part's center point, horizontal and without a leader, and
            // FabTagPositioner then moves and turns it according to the spec and the view.
            IndependentTag Tag = IndependentTag.Create(VMREVIT.Document, TagTypeID, VMREVIT.Document.ActiveView.Id, new Reference(Part), false, TagOrientation.Horizontal, Part.CenterPoint());
            if (Tag != null)
            {
                FabTagPositioner Positioner = new FabTagPositioner(Part, Tag, TagSpec, VMREVIT.Document.ActiveView);
                Positioner.SetTagPositionAndAngle();
            }
            return Tag;
        }
        public static XYZ CenterPoint(this FabricationPart Part)
        {
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            // A part with one end connector, or any hanger, uses the first connector's origin.
            if (Connectors.Count == 1 || Part.IsAHanger())
            {
                return Connectors[0].Origin;
            }
            else if (Connectors.Count > 1)
            {
                if (Part.IsTap() || Part.IsAnElbow())
                {
                    // Taps and elbows move from the first connector's origin along its
                    // OppositeDirection by half the centerline length; for example, a length of 3
                    // gives a point 1.5 from that connector.
                    XYZ Translation = Connectors[0].OppositeDirection() * (Part.CenterlineLength / 2);
                    Transform T = Transform.CreateTranslation(Translation);
                    return T.OfPoint(Connectors[0].Origin);
                }
                // Other parts use the midpoint of the first two connector origins; for example,
                // (0,0,0) and (4,2,0) give (2,1,0).
                XYZ XYZOne = Connectors[0].Origin;
                XYZ XYZTwo = Connectors[1].Origin;
                double X = (XYZOne.X + XYZTwo.X) / 2;
                double Y = (XYZOne.Y + XYZTwo.Y) / 2;
                double Z = (XYZOne.Z + XYZTwo.Z) / 2;
                return new XYZ(X, Y, Z);
            }
            else
            {
                // A part with no end connectors falls back to its own Origin.
                return Part.Origin;
            }
        }
        public static bool IsRiserInView(FabricationPart Part, Autodesk.Revit.DB.View View)
        {
            List<Connector> Connectors  = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count > 0)
            {
                Autodesk.Revit.DB.XYZ ConnectorBasisZ = Connectors[0].CoordinateSystem.BasisZ;
                // The first connector's Z axis is compared with the view direction in either sign,
                // with a tolerance of 0.55, so a part running toward or away from the viewer
                // counts as a riser. A part without connectors returns false.
                if (ConnectorBasisZ.IsAlmostEqualTo(View.ViewDirection, 0.55) || (ConnectorBasisZ.Negate().IsAlmostEqualTo(View.ViewDirection, 0.55)))
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsConnectedToChange(FabricationPart Part)
        {
            List<Connector> EndConnectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            // Each end is searched on its own. TakeWhile keeps connected parts only up to the
            // first straight, so fittings beyond a straight don't count. For example, an elbow,
            // then a straight, then a reducer gives only the elbow to check.
            List<FabricationPart> Connected1 = Part.GetConnectedParts(EndConnectors[0].Direction(), 4);
            Connected1 = Connected1.TakeWhile(x => x.IsAStraight() == false).ToList();
            foreach(var Con in Connected1)
            {
                if(Con.IsSizeChange() || Con.IsOffset() || Con.IsShapeChange() || Con.IsTap() || Con.IsBranchingFitting() || Con.IsRiser())
                {
                    return true;
                }
            }
            // The second end is checked the same way, so this method expects a part with at least
            // two end connectors.
            List<FabricationPart> Connected2 = Part.GetConnectedParts(EndConnectors[1].Direction(), 4);
            Connected2 = Connected2.TakeWhile(x => x.IsAStraight() == false).ToList();
            foreach (var Con in Connected2)
            {
                if (Con.IsSizeChange() || Con.IsOffset() || Con.IsShapeChange() || Con.IsTap() || Con.IsBranchingFitting() || Con.IsRiser())
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsRotateWithComponent(this Autodesk.Revit.DB.Family F)
        {
            // The parameter name is matched without regard to case by upper-casing it. Any match
            // with a nonzero integer value returns true, and a family without the parameter
            // returns false.
            foreach(var P in F.Parameters.Cast<Parameter>())
            {
                if (P.Definition.Name.ToUpper() == "ROTATE WITH COMPONENT")
                {
                    int Value = P.AsInteger();
                    if(Value != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
