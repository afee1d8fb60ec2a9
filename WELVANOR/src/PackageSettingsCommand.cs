/*
 * Revit command that constructs the package settings window. Any exception is passed to the shared
 * error handler, and the command returns Succeeded either way.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;
using WELVANOR.Properties;

namespace WELVANOR
{
	[Transaction(TransactionMode.Manual)]
	public class PackageSettingsCommand : WELVANORExternalCommand
	{
		protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message,
			ElementSet elements)
		{
			try
			{
				PackageSettingsWindow SettingsWindow = new PackageSettingsWindow();
			}
			catch (Exception e)
			{
				VMREVIT.HandleError(e.ToString());
			}

			return Result.Succeeded;
		}
	}


}
