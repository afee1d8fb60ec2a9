/*
 * A Revit command that renumbers packages through PackageMethods.RenumberPackages. Manual
 * transaction mode leaves any transaction to the called code. Exceptions go to
 * VMREVIT.HandleError, and Succeeded is returned regardless.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

#region Namespaces
using System;
#endregion

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class RenumberPackagesCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                PackageMethods.RenumberPackages();
            }
            catch (Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }
            return Result.Succeeded;
        }
    }
}
