/*
 * Deletes every shared parameter definition whose name starts with EM_ after the user confirms.
 * Answering NO returns Failed with no change. Otherwise all deletions run in one transaction and
 * are committed together, or none are if an exception escapes first.
 */
#region Namespaces

using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;

#endregion

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class PurgeEMCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var choice = new ChoiceWindow(VMREVIT.ProductName, VMREVIT.ProductName, $"THIS WILL PURGE ALL EM PREFIXED PARAMETERS.{Environment.NewLine}{Environment.NewLine}WOULD YOU LIKE TO CONTINUE?", "YES", "NO");
            if (!choice.Result) return Result.Failed;
            try
            {
                var SharedParameters = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().ToList();
                // Names are upper-cased before the test, so prefixes such as em_ and Em_ match
                // too.
                var ToPurge = SharedParameters.Where(x => x.Name.ToUpper().StartsWith("EM_")).ToList();
                int purgeCnt = ToPurge.Count;

                using (VMTransaction TX = new VMTransaction("PURGE EM PARAMETERS"))
                {
                    foreach (var item in ToPurge)
                    {
                        VMREVIT.Document.Delete(item.Id);
                    }
                    TX.Commit();
                }
            }
            catch (Exception exception)
            {
                VMREVIT.HandleError(exception.ToString());
            }
            return Result.Succeeded;
        }
    }
}
