/*
 * Merges the product's keyboard shortcuts into the current user's KeyboardShortcuts.xml in Revit's
 * user data folder and then asks for a restart. Any exception from the write, the merge or the
 * success dialog is reported by one message box about the file rather than the shared error
 * handler.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WELVANOR.Properties;
using DB = Autodesk.Revit.DB;


namespace WELVANOR;

[Transaction(TransactionMode.Manual)]
public class ShortcutsCommand : WELVANORExternalCommand
{
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, DB.ElementSet elements)
    {
        try
        {
            WriteKeyboardShortcuts();
        }
        catch (Exception)
        {
            new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "COULD NOT ACCESS KEYBOARDSHORTCUTS.XML", true);
        }

        return Result.Succeeded;
    }

    public void WriteKeyboardShortcuts()
    {
        UIApplication UiApplication = new UIApplication(VMREVIT.Document.Application);
        string BelleFolderPath = UiApplication.Application.CurrentUsersDataFolderPath;
        string ShortcutsXMLPath = BelleFolderPath + "\\KeyboardShortcuts.xml";

        MergeKeyboardShortcuts(ShortcutsXMLPath);

        new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "KEYBOARD SHORTCUTS SUCESSFULLY IMPORTED" + System.Environment.NewLine + System.Environment.NewLine + "RESTART REVIT FOR CHANGES TO TAKE EFFECT", true);
    }

    // The merge stays apart from the dialog above, so it loads no window type.
    public static void MergeKeyboardShortcuts(string ShortcutsXMLPath)
    {
        // A missing file is seeded from the bundled REVIT_SHORTCUTS resource so there is a base to
        // load.
        if (!File.Exists(ShortcutsXMLPath))
        {
            File.WriteAllText(ShortcutsXMLPath, Resources.REVIT_SHORTCUTS);
        }

        List<XElement> KeyboardShortcuts = XDocument.Load(ShortcutsXMLPath).Root.Elements().ToList();
        // Removing every entry whose CommandId contains "CustomCtrl_%VM%" lets a rerun replace the
        // product's shortcuts rather than duplicate them; an entry without a CommandId throws
        // here.
        KeyboardShortcuts = KeyboardShortcuts.Where(x => !x.Attribute("CommandId").Value.Contains("CustomCtrl_%VM%")).ToList();

        List<XElement> VMShortcuts = XDocument.Parse(Resources.VM_SHORTCUTS).Root.Elements().ToList();

        List<XElement> finalShortcuts = KeyboardShortcuts.Concat(VMShortcuts).ToList();

        // The rebuilt document keeps existing entries first, appends the bundled ones under a new
        // Shortcuts root, and overwrites the file.
        XDocument shortcuts = new XDocument(
           new XElement("Shortcuts",
               finalShortcuts
           ));

        shortcuts.Save(ShortcutsXMLPath);
    }
}
