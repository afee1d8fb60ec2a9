/*
 * Revit command that builds a package type from the saved settings and asks SelectionManager for
 * the elements packaged under it. Exceptions go to the error handler, and success is still
 * returned.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELVANOR.Properties;

namespace WELVANOR
{
	[Transaction(TransactionMode.Manual)]
	public class SelectPackageCommand : WELVANORExternalCommand
	{
		protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message,
			ElementSet elements)
		{
			try
			{
				PackageType NewPackageType = new PackageType(PackageSettings.Default.PackageType);

				SelectionManager.GetPackagedElements(NewPackageType);
			}
			catch (Exception e)
			{
				VMREVIT.HandleError(e.ToString());
			}

			return Result.Succeeded;
		}
	}
}
