/*
 * Permanently isolates user-selected elements in the active view. Only plan, section and 3D views
 * are accepted; any other view gets an INVALID VIEW message and a Failed result before selection
 * starts. The selection is isolated temporarily, then that temporary state is converted to a
 * permanent hide, so the result stays after the temporary mode ends.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

#endregion

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class IsolateElementsCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                if (VMREVIT.Document.ActiveView is not ViewPlan && VMREVIT.Document.ActiveView is not ViewSection && VMREVIT.Document.ActiveView is not View3D)
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VIEW", true);
                    return Result.Failed;
                }
                List<ElementId> IDsToIsolate = new List<ElementId>();
                UIApplication uiapp = new UIApplication(VMREVIT.Document.Application);
                var Elements = SelectionManager.GetElements("SELECT ELEMENTS");
                // Elements that are no longer valid are dropped, so only live ids reach the
                // isolate call.
                IDsToIsolate = Elements.Where(x => x.IsValidObject).Select(x => x.Id).ToList();
                using (VMTransaction trans = new VMTransaction("ISOLATE ELEMENTS"))
                {
                    VMREVIT.Document.ActiveView.IsolateElementsTemporary(IDsToIsolate);
                    // Without this conversion the isolation would stay temporary.
                    VMREVIT.Document.ActiveView.ConvertTemporaryHideIsolateToPermanent();
                    trans.Commit();
                }
            }
            catch (Exception exception)
            {
                VMREVIT.HandleError(exception.ToString());
            }
            return Result.Succeeded;
        }
    }
}
