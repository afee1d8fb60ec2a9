/*
 * Registers a Revit dynamic updater that watches fabrication parts, family instances and MEP
 * curves. On each change it merges the added and modified element IDs into shared lists on
 * VMMonitor, and also queues elements whose fabrication length changed for automatic segmenting.
 * It then raises a VMMonitor event. VMUpdaterEvent is an external event handler whose Execute
 * calls VMMonitor.UpdateParts.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class MepElementUpdater : IUpdater
    {
        public readonly UpdaterId UpdaterID;

        public MepElementUpdater()
        {
            // The fixed GUID, combined with this add-in's ID, is the identity Revit uses for this
            // updater.
            UpdaterID = new UpdaterId(VMREVIT.UICAPP.ActiveAddInId, new Guid("36B4C55F-422E-45FB-A84D-17B27C6CDFE1"));

            UpdaterRegistry.RegisterUpdater(this);

            ElementClassFilter filter1 = new ElementClassFilter(typeof(FabricationPart));
            ElementClassFilter filter2 = new ElementClassFilter(typeof(FamilyInstance));
            ElementClassFilter filter3 = new ElementClassFilter(typeof(MEPCurve));
            LogicalOrFilter filter = new LogicalOrFilter(new List<ElementFilter> { filter1, filter2, filter3 });

            UpdaterRegistry.AddTrigger(UpdaterID, filter, Element.GetChangeTypeAny());
            UpdaterRegistry.AddTrigger(UpdaterID, filter, Element.GetChangeTypeElementAddition());
            // The length trigger gives Execute a specific change type to test with
            // IsChangeTriggered.
            UpdaterRegistry.AddTrigger(UpdaterID, filter, Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.FABRICATION_PART_LENGTH)));
        }

        void IUpdater.Execute(UpdaterData Data)
        {
            // Returns early when all three automatic features are off, for example after
            // DisableVM, so nothing is collected while they are disabled.
            if (!Properties.Settings.Default.AutoParameterSetting && !Properties.Settings.Default.AutoSegmentSetting && !Properties.Settings.Default.AutoPointSetting)
            {
                return;
            }

            // Union merges new IDs with those still waiting and drops duplicates, so repeated
            // edits to one element queue it once.
            VMMonitor.NewPartIDs = VMMonitor.NewPartIDs.Union(Data.GetAddedElementIds()).ToList();
            VMMonitor.ModifiedPartIDs = VMMonitor.ModifiedPartIDs.Union(Data.GetModifiedElementIds()).ToList();

            List<ElementId> modcurves = new List<ElementId>();
            ChangeType modcurvechange = Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.FABRICATION_PART_LENGTH));
            // Walks every accumulated modified ID, not just this batch. IsChangeTriggered decides
            // which ones had their fabrication length changed in this call.
            foreach (var item in VMMonitor.ModifiedPartIDs)
            {
                if (Data.IsChangeTriggered(item, modcurvechange))
                {
                    modcurves.Add(item);
                }
            }
            VMMonitor.AutoSegmentIDs = VMMonitor.AutoSegmentIDs.Union(modcurves).ToList();

            VMMonitor.RaiseMEPElementUpdaterEvent();
        }

        string IUpdater.GetAdditionalInformation()
        {
            return "";
        }

        ChangePriority IUpdater.GetChangePriority()
        {
            // Places this updater in Revit's fabrication-part priority group relative to other
            // updaters.
            return ChangePriority.FabricationPart;
        }

        UpdaterId IUpdater.GetUpdaterId()
        {
            return UpdaterID;
        }

        string IUpdater.GetUpdaterName()
        {
            return "";
        }
    }

    /// <summary>
    /// Runs in Revit's external-event context and hands off to VMMonitor.UpdateParts.
    /// </summary>
    public class VMUpdaterEvent : IExternalEventHandler
    {
        public void Execute(UIApplication APP)
        {
            VMMonitor.UpdateParts();
        }

        public string GetName()
        {
            return "";
        }
    }
}
