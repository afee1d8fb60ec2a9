/*
 * Revit calls Execute, which runs VMParameters.InitializeVmParameters first and then hands over to
 * the subclass's ExecuteCommand, so each deriving command starts after that setup.
 */
using MELRALOR.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;

namespace WELVANOR
{
    public abstract class WELVANORExternalCommand : IExternalCommand
    {
        protected abstract Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements);

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            VMParameters.InitializeVmParameters();
            return ExecuteCommand(commandData, ref message, elements);
        }
    }
}
