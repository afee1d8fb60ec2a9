/*
 * Builds a PackageType from the package type stored in the package settings and hands it to
 * PackageMethods.CreatePackage; an exception is passed as text to VMREVIT.HandleError, after which
 * Revit is still told the command succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class CreatePackageCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                PackageType PT = new PackageType(Properties.PackageSettings.Default.PackageType);
                PackageMethods.CreatePackage(PT);
            }
            catch (Exception e)
            {                
                VMREVIT.HandleError(e.ToString());
            }
            return Result.Succeeded;
        }
    }
}
