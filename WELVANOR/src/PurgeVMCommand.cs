/*
 * After a yes in the confirmation window, deletes every shared parameter element whose upper-cased
 * name starts with "VM " in one VMTransaction. Any other answer cancels the command. Errors go to
 * VMREVIT.HandleError, and the command still returns Succeeded.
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
    public class PurgeVMCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {

            ChoiceWindow Window = new ChoiceWindow(VMREVIT.ProductName, VMREVIT.ProductName, "THIS WILL PURGE ALL VM PREFIXED PARAMETERS" + Environment.NewLine + Environment.NewLine + "WOULD YOU LIKE TO CONTINUE?", "YES", "NO", true);
            if (Window.Result == false)
            {
                return Result.Cancelled;
            }

            try
            {
                var AllSharedParameters = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().ToList();
                // The trailing space matters: "vm length" matches, but "VMLENGTH" does not. Names
                // starting "VM XYZ " are included too.
                var VmSharedParameters = AllSharedParameters.Where(x => x.Name.ToUpper().StartsWith("VM ")).ToList();
                var Count = VmSharedParameters.Count();

                using (VMTransaction t = new VMTransaction("PURGE VM PARAMETERS"))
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
