/*
 * Revit command that hands a PackageType built from the saved assembly type to
 * PackageMethods.PickPackage; exceptions are shown through HandleError and the command reports
 * Succeeded either way.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class PickAssemblyCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                // The type string is whatever was last chosen and saved in the assembly settings
                // dialog.
                var PackageType = new PackageType(Properties.AssemblySettings.Default.AssemblyType);

                PackageMethods.PickPackage(PackageType);

            }
            catch (Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }

            return Result.Succeeded;
        }
    }
}
