/*
 * After a yes in the confirmation window, deletes every shared parameter element whose upper-cased
 * name starts with "VM XYZ " in one VMTransaction. Any other answer cancels the command. Errors go
 * to VMREVIT.HandleError, and the command still returns Succeeded.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using MELRALOR.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class PurgeVMXYZCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ChoiceWindow Window = new ChoiceWindow(VMREVIT.ProductName, VMREVIT.ProductName, "THIS WILL PURGE ALL VM POINT PARAMETERS" + Environment.NewLine + Environment.NewLine + "WOULD YOU LIKE TO CONTINUE?", "YES", "NO", true);
            if (Window.Result == false)
            {
                return Result.Cancelled;
            }

            try
            {
                var AllSharedParameters = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().ToList();
                // For example, "vm xyz start" matches, but "VM XYZSTART" and "VM LENGTH" do not.
                // Every name this removes also carries the "VM " prefix.
                var VmSharedParameters = AllSharedParameters.Where(x => x.Name.ToUpper().StartsWith("VM XYZ ")).ToList();
                var Count = VmSharedParameters.Count();

                using (VMTransaction t = new VMTransaction("PURGE VM POINT PARAMETERS"))
                {
                    foreach (var VMParameter in VmSharedParameters)
                    {
                        VMREVIT.Document.Delete(VMParameter.Id);
                    }

                    t.Commit();
                }
            }
            catch (Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }

            return Result.Succeeded;
        }
    }
}
