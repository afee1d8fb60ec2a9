/*
 * Revit command that selects packaged content for the configured assembly type, choosing between
 * assemblies and packaged elements according to the PackageType.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class SelectAssemblyCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var PackageType = new PackageType(Properties.AssemblySettings.Default.AssemblyType);

                // An assembly type goes to SelectionManager.GetAssemblies, which takes no type
                // argument; any other type is passed along to GetPackagedElements.
                if (PackageType.IsAssembly)
                {
                    SelectionManager.GetAssemblies();
                }
                else
                {
                    SelectionManager.GetPackagedElements(PackageType);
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
