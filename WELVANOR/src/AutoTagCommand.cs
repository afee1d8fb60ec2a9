/*
 * Tags a user selection of fabrication parts with every tag kind in one pass. The parts the user
 * picks are first stripped of risers in the active view. Each remaining part is then sorted into
 * per-kind lists by tests on its geometry and parameters, and a part can land in several lists.
 * All lists are passed to TagMethods.DoTags inside a single VMTransaction, followed by one call
 * per custom tag definition, and the transaction is committed once at the end. Any exception goes
 * to VMREVIT.HandleError and the command still returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR;
using System;
using System.Collections.Generic;
using System.Linq;
using UI = MELRALOR.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class AutoTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                // Returns Cancelled before anything is read or selected when the shared
                // precondition check fails.
                if (!TagMethods.CanDoTagCommand()) return Result.Cancelled;

                WELVANORDatabase Database = WELVANORDatabase.GetVDCDatabase();

                // A null database ends the command with a message box and Cancelled, before the
                // user is asked to select anything.
                if (Database == null)
                {
                    new UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID DATABASE", true);
                    return Result.Cancelled;
                }

                // Get All Selected Parts
                List<FabricationPart> Parts = SelectionManager.GetParts("SELECT FABRICATION PARTS").ToList();

                // An empty selection returns Cancelled, so no transaction is opened.
                if (Parts.Count < 1) return Result.Cancelled;

                // Risers are removed here, so every later list, including NUMBER and the custom
                // tags, skips them.
                Parts = Parts.Where(x => !TagMethods.IsRiserInView(x, VMREVIT.Document.ActiveView)).ToList();

                // Create Tag Specific Part List
                List<FabricationPart> SizeParts = new List<FabricationPart>();
                List<FabricationPart> LengthParts = new List<FabricationPart>();
                List<FabricationPart> OffsetParts = new List<FabricationPart>();
                List<FabricationPart> AngleParts = new List<FabricationPart>();
                List<FabricationPart> RadiusParts = new List<FabricationPart>();
                List<FabricationPart> Ext1Parts = new List<FabricationPart>();
                List<FabricationPart> Ext2Parts = new List<FabricationPart>();
                List<FabricationPart> SlopeParts = new List<FabricationPart>();
                List<FabricationPart> AliasParts = new List<FabricationPart>();
                List<FabricationPart> LoadParts = new List<FabricationPart>();
                List<FabricationPart> PointLoadParts = new List<FabricationPart>();

                foreach (FabricationPart FabPart in Parts)
                {
                    // The && binds tighter than ||, so hangers always join SizeParts, while
                    // straights join only when connected to a change. SizeParts also feeds the
                    // ELEVATION and COMBO tags.
                    if (FabPart.IsAStraight() && TagMethods.IsConnectedToChange(FabPart) || FabPart.IsAHanger())
                    {
                        SizeParts.Add(FabPart);
                    }

                    if (FabPart.HasLengthDimension())
                    {
                        LengthParts.Add(FabPart);
                    }

                    if (FabPart.IsOffset())
                    {
                        OffsetParts.Add(FabPart);
                    }

                    if (FabPart.HasAngleDimension())
                    {
                        AngleParts.Add(FabPart);
                    }

                    if (FabPart.HasRadiusDimension())
                    {
                        RadiusParts.Add(FabPart);
                    }

                    // The EXT tests run only for elbows, so other parts never get EXT1 or EXT2
                    // tags. An elbow with both extensions goes into both lists.
                    if (FabPart.IsAnElbow())
                    {
                        if (FabPart.HasEXT(0)) Ext1Parts.Add(FabPart);
                        if (FabPart.HasEXT(1)) Ext2Parts.Add(FabPart);
                    }

                    if (FabPart.HasSlope())
                    {
                        SlopeParts.Add(FabPart);
                    }

                    if (FabPart.HasAlias())
                    {
                        AliasParts.Add(FabPart);
                    }

                    if (FabPart.IsAHanger())
                    {
                        // A hanger is tagged for LOAD and POINT LOAD only when its load parameter
                        // exists and holds a value. A null parameter or an unset one skips both
                        // tags.
                        Parameter HangerLoad = VMParameters.VmHangerLoad().GetParameterForElement(FabPart);
                        if (HangerLoad != null && HangerLoad.HasValue)
                        {
                            LoadParts.Add(FabPart);
                            PointLoadParts.Add(FabPart);
                        }
                    }
                }

                // All DoTags calls share this one transaction, so the tags from every call are
                // committed together by the single Commit below.
                using (VMTransaction tx = new VMTransaction("AUTO TAG"))
                {
                    // Create Tags
                    TagMethods.DoTags(Database, "SIZE", SizeParts, true, tx);
                    TagMethods.DoTags(Database, "ELEVATION", SizeParts, true, tx);
                    TagMethods.DoTags(Database, "COMBO", SizeParts, true, tx);
                    // NUMBER uses the full filtered selection, not a per-kind list.
                    TagMethods.DoTags(Database, "NUMBER", Parts, true, tx);
                    TagMethods.DoTags(Database, "LENGTH", LengthParts, true, tx);
                    TagMethods.DoTags(Database, "OFFSET", OffsetParts, true, tx);
                    TagMethods.DoTags(Database, "ANGLE", AngleParts, true, tx);
                    TagMethods.DoTags(Database, "RADIUS", RadiusParts, true, tx);
                    TagMethods.DoTags(Database, "SLOPE", SlopeParts, true, tx);
                    TagMethods.DoTags(Database, "EXT1", Ext1Parts, true, tx);
                    TagMethods.DoTags(Database, "EXT2", Ext2Parts, true, tx);
                    TagMethods.DoTags(Database, "ALIAS", AliasParts, true, tx);
                    TagMethods.DoTags(Database, "LOAD", LoadParts, true, tx);
                    TagMethods.DoTags(Database, "POINT LOAD", PointLoadParts, true, tx);

                    // Custom tags are keyed by index string, so with three definitions the keys
                    // are "0", "1" and "2". These are the same keys that the CustomTagN commands
                    // pass.
                    for (int i = 0; i < Database.CustomTagDefinitions.Count; i++)
                    {
                        TagMethods.DoTags(Database, i.ToString(), Parts, true, tx);
                    }

                    tx.Commit();
                }
            }
            catch (Exception b)
            {
                VMREVIT.HandleError(b.ToString());
            }

            // Reached after a handled error too, so Revit sees success in that case.
            return Result.Succeeded;
        }
    }
}
