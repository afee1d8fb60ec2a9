/*
 * Revit command that builds a package type from the saved settings and clears its packages through
 * PackageMethods. Exceptions go to the shared error handler, and the command still reports
 * success.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELVANOR.Properties;

namespace WELVANOR
{
	[Transaction(TransactionMode.Manual)]
	public class ClearPackageCommand : WELVANORExternalCommand
	{
		protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message,
			ElementSet elements)
		{
			try
			{
				PackageType NewPackageType = new PackageType(PackageSettings.Default.PackageType);
				PackageMethods.ClearPackages(NewPackageType);
			}
			catch (Exception e)
			{
				VMREVIT.HandleError(e.ToString());
			}

			return Result.Succeeded;
		}
	}
}
