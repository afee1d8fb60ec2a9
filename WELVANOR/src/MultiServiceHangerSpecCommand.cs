/*
 * Opens the multi-service hanger spec window once two checks pass: a database exists, and it has
 * at least one loaded service. A failed check shows a message and cancels. Any other exception is
 * reported through VMREVIT.HandleError, and the command still returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class MultiServiceHangerSpecCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                WELVANORDatabase database = WELVANORDatabase.GetVDCDatabase();
                if (database == null)
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID DATABASE", true);
                    return Result.Cancelled;
                }

                List<VMRDBService> services = database.GetLoadedServices();
                if (services.Count < 1)
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "NO SERVICES HAVE BEEN ADDED TO THIS PROJECT", true);
                    return Result.Cancelled;
                }

                // Constructing the window with the database is the final step; nothing is read
                // back from it here.
                RackHangerWindow window = new RackHangerWindow(database);
            }
            catch (Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }

            return Result.Succeeded;

        }
    }
}
