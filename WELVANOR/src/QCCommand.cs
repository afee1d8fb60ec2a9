/*
 * Runs the QC checks the user chooses on a set of selected fabrication parts in one transaction,
 * then can colour the flagged parts and open a schedule. The options window must be confirmed
 * first. Each part's QC parameter is cleared before its checks run, so the flags come only from
 * this run. The standard-straight check runs after the per-part checks, because it needs all the
 * straights grouped together. The colour overrides come last, because they read the finished flag
 * text.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WELVANOR;
using WELVANOR.Properties;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class QCCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            QCWindow window = new QCWindow();
            // Closing the options window with X cancels the command before any selection is made.
            if (window.Window.ClosedWithX) { return Result.Cancelled; }
            List<FabricationPart> Parts = SelectionManager.GetParts("SELECT FABRICATION PARTS");
            // Hangers are removed before the check for an empty selection, so a selection of only
            // hangers cancels the command.
            Parts = Parts.Where(x => !x.IsAHanger()).ToList();
            if (Parts.Count < 1) { return Result.Cancelled; }
            using (VMTransaction t = new VMTransaction("QC", false))
            {
                t.StartProgressWindow("PROCESSING QC CHECKS", Parts.Count, 100);
                try
                {
                    foreach (FabricationPart Part in Parts)
                    {
                        Parameter parameter = VMParameters.VmQC().GetParameterForElement(Part);
                        // Clearing the parameter first starts the comma-separated flag list empty
                        // for this run. The checks are then called in this order, so their flags
                        // appear in the same order.
                        parameter?.Set("");
                        if (window.MinimumStraightCheck) { QC.MinimumStraightCheck(Part); }
                        if (window.MaxTransitionOffsetAngleCheck) { QC.MaxTransitionOffsetAngleCheck(Part); }
                        if (window.MinimumThroatRadiusCheck) { QC.MinimumThroatRadiusCheck(Part); }
                        // This call runs if either boot option is on. Inside, each boot rule also
                        // tests its own flag in QCSettings.Default.
                        if (window.MinimumBootMultiplierCheck || window.MinimumBootLengthCheck) { QC.MinimumBootMultiplierCheck(Part); }
                        if (window.MaximumPtrapDropCheck) { QC.MaximumPtrapDropCheck(Part); }
                        if (window.MissingPartNumberCheck) { QC.MissingPartNumberCheck(Part); }
                        if (window.DisconnectedCheck) { QC.DisconnectedCheck(Part); }
                        if (window.InvertedStraightCheck) { QC.InvertedStraightCheck(Part); }
                        if (window.ConnectorVariationCheck) { QC.ConnectorVariationCheck(Part); }
                        if (window.MaterialThicknessCheck) { QC.MaterialThicknessCheck(Part); }
                        if (window.SlopedRiserCheck) { QC.SlopedRiserCheck(Part); }
                        t.Progress();
                    }
                    if (window.StandardStraightCheck)
                    {
                        List<FabricationPart> STraights = Parts.Where(x => x.IsAStraight()).ToList();
                        // Straights count as comparable when they share service, size,
                        // specification, material and primary shape. The first straight in each
                        // group sets the standard length for the whole group.
                        var Groups = STraights.GroupBy(x => new { x.ServiceId, x.Size, x.Specification, x.Material, Shape = x.PrimaryShape() }).ToList();
                        t.StartProgressWindow("PROCESSING STRAIGHT CHECKS", Groups.Count(), 1);
                        foreach (var Group in Groups)
                        {
                            FabricationPart First = Group.First();
                            double StandardLength = First.GetStandardStaightCenterlineLength();
                            foreach (FabricationPart Part in Group) { QC.StandardStraightCheck(Part, StandardLength); }
                            t.Progress();
                        }
                    }
                    if (window.OverrideLineColorCheck || window.OverrideFillColorCheck)
                    {
                        // Existing overrides on every selected part are removed first, so a part
                        // that now passes loses the colour it had before.
                        ViewMethods.ClearElementOverridesForActiveView(Parts.Cast<Element>().ToList());
                        Dictionary<string, List<Element>> CategoryDictionary = new Dictionary<string, List<Element>>();
                        foreach (FabricationPart Part in Parts)
                        {
                            Parameter parameter = VMParameters.VmQC().GetParameterForElement(Part);

                            if (parameter != null)
                            {
                                string ParameterValue = VMParameters.GetStringValue(parameter);

                                // Parts with an empty flag text are left out, so only flagged
                                // parts are coloured.
                                if (!string.IsNullOrWhiteSpace(ParameterValue))
                                {
                                    // Parts are grouped by their exact flag text. For example,
                                    // "DISCONNECTED" and "DISCONNECTED,INVERTED" form separate
                                    // groups.
                                    if (CategoryDictionary.ContainsKey(ParameterValue))
                                    {
                                        List<Element> CategoryElements = CategoryDictionary[ParameterValue];
                                        CategoryElements.Add(Part);
                                    }
                                    else
                                    {
                                        List<Element> CategoryElements = new List<Element>();
                                        CategoryElements.Add(Part);
                                        CategoryDictionary.Add(ParameterValue, CategoryElements);
                                    }
                                }
                            }
                        }
                        foreach (KeyValuePair<string, List<Element>> kvp in CategoryDictionary)
                        {
                            // Every group gets the same red override. Line colour, fill colour or
                            // both are used, according to the window options.
                            ViewMethods.SetRed(kvp.Value, window.OverrideLineColorCheck, window.OverrideFillColorCheck);
                        }
                    }
                    t.Commit();
                }
                catch (Exception e)
                {
                    // Any exception rolls back all flag and colour changes before the error is
                    // reported.
                    t.Abort();
                    VMREVIT.HandleError(e.ToString());
                }
                // This is outside the try block, so the schedule event is raised even when the
                // transaction was aborted. The schedule is built later, after this command
                // returns.
                if (window.CreateScheduleCheck) { QC.CreateScheduleEvent.Raise(); }
            }

            // Succeeded is returned even after an error was handled above.
            return Result.Succeeded;
        }
    }
}
