/*
 * Asks for a parameter name and deletes every shared parameter element in the active document
 * whose name matches it, ignoring case. All deletions happen in one VMTransaction, then a message
 * shows the result. Closing the input window with X cancels the command. If nothing matches,
 * "INVALID PARAMETER NAME" is shown. Exceptions go to VMREVIT.HandleError.
 */
using System;
using System.Linq;
using System.Windows.Controls;

namespace WELVANOR
{
    #region USING DIRECTIVES

    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using MELRALOR.UI;
    using MELRALOR;
    using Category = Autodesk.Revit.DB.Category;


    #endregion

    /// <summary>
    /// Manual mode means Revit opens no transaction for the command, so it opens its own through
    /// VMTransaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class PurgeParameterCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var TextInputWindow = new TextInputWindow(VMREVIT.ProductName, VMREVIT.ProductName, "PARAMETER NAME", true);
            if (TextInputWindow.Window.ClosedWithX == true)
            {
                return Result.Cancelled;
            }

            try
            {
                var AllSharedParameters = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().ToList();
                // Both sides are upper-cased, so the match ignores case.
                var ParametersWithText = AllSharedParameters.Where(x => x.Name.ToUpper() == TextInputWindow.TextInputBox.Text.ToUpper());

                if (ParametersWithText.Any())
                {
                    using (VMTransaction t = new VMTransaction("PURGE PARAMETER"))
                    {
                        foreach (var ParameterWithText in ParametersWithText)
                        {
                            VMREVIT.Document.Delete(ParameterWithText.Id);
                        }

                        // One commit after the loop, so every match is deleted inside the
                        // transaction.
                        t.Commit();
                    }

                    MessageBox Notification = new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, TextInputWindow.TextInputBox.Text + " PURGED", true);
                }
                else
                {
                    // This branch also covers an empty or misspelled entry, since such input
                    // matches no shared parameter.
                    MessageBox Notification = new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID PARAMETER NAME", true);
                }

            }
            catch (Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }

            // Returned after the catch as well, so Revit sees success even when an error was
            // handled.
            return Result.Succeeded;
        }
    }
}
