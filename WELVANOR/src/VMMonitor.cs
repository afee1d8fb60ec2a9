/*
 * Gathers the IDs of new, modified and to-be-segmented elements in three shared static lists, then
 * turns them into parameter updates inside one transaction. Initialize must run first, because
 * Disable, Enable and RaiseMEPElementUpdaterEvent all use the updater and external event it
 * creates. UpdateParts reads the lists through GetMepElementsToUpdate and
 * GetFabStraightsToSegment. It can split straights through AutoSegment and passes the combined
 * elements to VMParameters.AutoParameter before committing. It then clears all three lists and
 * rehooks the selection monitor, whether or not the transaction succeeded.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Diagnostics;

namespace WELVANOR
{
    public static class VMMonitor
    {
        /// <summary>
        /// Read by both GetMepElementsToUpdate and GetFabStraightsToSegment, so a new straight can
        /// be both updated and split.
        /// </summary>
        public static List<ElementId> NewPartIDs = new();
        public static List<ElementId> ModifiedPartIDs = new();
        /// <summary>
        /// Only GetFabStraightsToSegment reads these IDs; they go through splitting and are never
        /// parameter-updated directly.
        /// </summary>
        public static List<ElementId> AutoSegmentIDs = new();

        private static MepElementUpdater MEPElementUpdater;
        private static ExternalEvent MEPElementEvent;

        public static void Initialize()
        {
            MEPElementUpdater = new MepElementUpdater();
            MEPElementEvent = ExternalEvent.Create(new VMUpdaterEvent());
        }

        public static void Disable()
        {
            UpdaterRegistry.DisableUpdater(MEPElementUpdater.UpdaterID);
        }

        public static void Enable()
        {
            UpdaterRegistry.EnableUpdater(MEPElementUpdater.UpdaterID);
        }

        public static void RaiseMEPElementUpdaterEvent()
        {
            // Raising only when no request is pending keeps a burst of changes from queuing
            // several runs of the same event.
            if (!MEPElementEvent.IsPending) { MEPElementEvent.Raise(); }          
        }        

        public static void UpdateParts()
        {
            // A family document returns here before the lists are cleared, so collected IDs stay
            // until the next project-document run.
            if (VMREVIT.Document.IsFamilyDocument) { return; }
            // Unhooked for the whole update so the selection monitor does not react to changes
            // made here; it is hooked again at the end.
            VMREVIT.ItemPropertiesPalette.SelectionMonitor.UnHook();
            if (Properties.Settings.Default.AutoParameterSetting)
            {
                VMParameters.InitializeVmParameters();
            }

            if (Properties.Settings.Default.AutoPointSetting)
            {
                VMParameters.InitializeVmPointParameters();
            }
            try
            {
                //Process Transaction
                using (VMTransaction Transaction = new("AUTO UPDATE", true))
                {
                    List<MepElement> MEPElements = GetMepElementsToUpdate();
                    if (Properties.Settings.Default.AutoSegmentSetting)
                    {
                        List<FabricationPart> Straights = GetFabStraightsToSegment();
                        // Children of split straights are appended after the collected elements,
                        // so AutoParameter handles them in the same transaction before the commit.
                        MEPElements.AddRange(AutoSegment(Straights));
                    }
                    VMParameters.AutoParameter(MEPElements, Properties.Settings.Default.AutoParameterSetting, Properties.Settings.Default.AutoPointSetting, Transaction, 1000);                    
                    Transaction.Commit();                    
                }
            }
            catch (System.Exception)
            {
                VMREVIT.HandleError("AN ERROR OCCURED WHILE UPDATING IXRANEX PARAMETERS");
            }
            //Clear Part IDs
            NewPartIDs.Clear();
            ModifiedPartIDs.Clear();
            AutoSegmentIDs.Clear();
            VMREVIT.ItemPropertiesPalette.SelectionMonitor.Hook();
        }

        /// <summary>
        /// Resolves new IDs first, then modified IDs. It skips deleted or invalid elements and
        /// those outside the current workset, and keeps only elements that MepElement.GetMepElement
        /// converts. An ID present in both lists yields two entries.
        /// </summary>
        public static List<MepElement> GetMepElementsToUpdate()
        {
            List<MepElement> Result = new();
            WorksetId ID = RevitMethods.GetCurrentWorksetID();
            foreach (ElementId X in NewPartIDs)
            {
                Element NewElement = VMREVIT.Document.GetElement(X);
                if (NewElement == null || !NewElement.IsValidObject) { continue; }
                // Elements on any workset other than the current one are left alone.
                if (NewElement.WorksetId != ID) { continue;}
                MepElement Mep = MepElement.GetMepElement(NewElement);
                if(Mep != null)
                {
                    Result.Add(Mep);
                }                
            }

            foreach (ElementId Y in ModifiedPartIDs)
            {
                Element ModifiedElement = VMREVIT.Document.GetElement(Y);
                if (ModifiedElement == null || !ModifiedElement.IsValidObject) { continue; }
                if (ModifiedElement.WorksetId != ID) { continue; }
                MepElement Mep = MepElement.GetMepElement(ModifiedElement);
                if (Mep != null)
                {
                    Result.Add(Mep);
                }
            }
            return Result;
        }

        /// <summary>
        /// Builds the split list from new parts and auto-segment IDs, keeping only valid
        /// FabricationParts on the current workset for which IsAStraight returns true.
        /// </summary>
        public static List<FabricationPart> GetFabStraightsToSegment()
        {
            List<FabricationPart> Result = new();
            WorksetId ID = RevitMethods.GetCurrentWorksetID();
            foreach (ElementId X in NewPartIDs)
            {
                Element NewElement = VMREVIT.Document.GetElement(X);
                if (NewElement == null || !NewElement.IsValidObject) { continue; }
                if (NewElement.WorksetId != ID) { continue; }
                if (NewElement is not FabricationPart) { continue; }
                FabricationPart FabPart = NewElement as FabricationPart;
                if(!FabPart.IsAStraight()) { continue; }
                Result.Add(FabPart);
            }
            foreach (ElementId Y in AutoSegmentIDs)
            {
                Element AutoSegmentElement = VMREVIT.Document.GetElement(Y);
                if (AutoSegmentElement == null || !AutoSegmentElement.IsValidObject) { continue; }
                if (AutoSegmentElement.WorksetId != ID) { continue; }
                if (AutoSegmentElement is not FabricationPart) { continue; }
                FabricationPart FabPart = AutoSegmentElement as FabricationPart;
                if (!FabPart.IsAStraight()) { continue; }
                Result.Add(FabPart);
            }
            return Result;
        }

        /// <summary>
        /// Splits each straight and turns every resulting child ID into an MepElement. The returned
        /// list holds children only, not the original straights.
        /// </summary>
        private static List<MepElement> AutoSegment(List<FabricationPart> Parts)
        {
            List<MepElement> Result = new();
            foreach(FabricationPart X in Parts)
            {
                List<ElementId>Children = X.Split();
                foreach(ElementId Y in Children)
                {
                    Element E = VMREVIT.Document.GetElement(Y);
                    Result.Add(MepElement.GetMepElement(E));
                }
            }
            return Result;
        }

    }
}
