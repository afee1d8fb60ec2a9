/*
 * Revit command that clears packages of the configured assembly type through
 * PackageMethods.ClearPackages and then empties the current selection.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class ClearAssemblyCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var PackageType = new PackageType(Properties.AssemblySettings.Default.AssemblyType);

                PackageMethods.ClearPackages(PackageType);

                // Selection is cleared only when ClearPackages did not throw; an error skips this
                // step and goes to HandleError, and the command still reports Succeeded.
                SelectionManager.ClearSelection();

            }
            catch (Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }

            return Result.Succeeded;
        }
    }
}
