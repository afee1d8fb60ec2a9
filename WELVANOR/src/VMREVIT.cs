/*
 * Registers a Revit add-in that only loads when the host Revit version string equals Year. Startup
 * initializes Core, removes the temporary database and builds the ribbon, then defers the
 * remaining setup to ApplicationInitialized. That deferred step creates the properties palette and
 * an external event, then hooks ViewActivated. Each time the active view belongs to a different
 * document, the static Document field is updated and the external event is raised. The event
 * handler then refreshes the palette, graphics server and custom tag buttons. The static fields
 * are shared state that other parts of the add-in read.
 */
#region Namespaces

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using System;
using System.IO;
using Autodesk.Revit.UI;
using MELRALOR;
using System.IO.Compression;

using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using Autodesk.Revit.DB.Mechanical;


using System.Security.Cryptography;
using Autodesk.Revit.DB.Architecture;

#endregion

namespace WELVANOR
{
  public class VMREVIT : IExternalApplication
  {
    public static readonly string ProductName = "VIRTUAL MECHANICAL";
    public static readonly string ProductShortName = "VM";
    public static readonly string Year = "2026";
    public static readonly double Version = 1.64;

    /// <summary>
    /// Starts with the machine-wide CommonDocuments folder and ends with a separator, so callers
    /// can append a file name directly.
    /// </summary>
    public static readonly string FolderPath = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\WELVANOR\\";

    public static UIControlledApplication UICAPP = null;
    public static Autodesk.Revit.ApplicationServices.Application APP = null;
    /// <summary>
    /// Written only by UICAPP_ViewActivated; it is null until a view is activated and after a null
    /// or invalid document arrives.
    /// </summary>
    public static Document Document = null;
    public static VMGraphicsServer GraphicsServer = null;
    public static WorkplaneGraphicsServer WorkplaneGraphicsServer = null;

    /// <summary>
    /// Null until ApplicationInitialized runs, so nothing may raise it before that point.
    /// </summary>
    private static ExternalEvent DocumentChangedEvent;

    public static ItemPropertiesPalette ItemPropertiesPalette { get; private set; }

    public Result OnStartup(UIControlledApplication App)
    {

      // Must be set before RevitVersionIsValid, which reads UICAPP.
      UICAPP = App;

      // On a version mismatch Revit gets Failed and no Core, database, ribbon or event setup
      // happens.
      if (!RevitVersionIsValid()) { return Result.Failed; }

      Core.Initialize();

      WELVANORDatabase.RemoveTempDB();

      VMRibbon.Initialize();

      UICAPP.ControlledApplication.ApplicationInitialized += ControlledApplication_ApplicationInitialized;

      return Result.Succeeded;

    }

    private void ControlledApplication_ApplicationInitialized(object sender, Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs e)
    {

      // Unsubscribing first makes this body run once, even if the event fires again.
      UICAPP.ControlledApplication.ApplicationInitialized -= ControlledApplication_ApplicationInitialized;
      // The `as` cast yields null if sender is not an Application.
      APP = sender as Autodesk.Revit.ApplicationServices.Application;

      VMMonitor.Initialize();

      {
        {
          ItemPropertiesPalette = new ItemPropertiesPalette();
          // The handler's refresh work runs later, when Revit services the raised external event,
          // not inside the ViewActivated callback.
          DocumentChangedEvent = ExternalEvent.Create(new DocumentChangedEventHandler());
          // Subscribed only after DocumentChangedEvent exists, because the handler calls Raise on
          // it.
          UICAPP.ViewActivated += UICAPP_ViewActivated;
        }
      }

      LicenseManager.InitLicense();

    }

    private class DocumentChangedEventHandler : IExternalEventHandler
    {
      /// <summary>
      /// Called by Revit after Raise. The palette is re-initialized first, then graphics are
      /// toggled and the tag buttons are reloaded.
      /// </summary>
      public void Execute(UIApplication app)
      {
        ItemPropertiesPalette.InitDoc();
        VMGraphicsServer.Toggle();
        VMRibbon.LoadCustomTagButtons();
      }
      public string GetName()
      {
        return "DOCUMENT CHANGED";
      }
    }

    private void UICAPP_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
    {
      if (e.Document == null)
      {
        Document = null;
        return;
      }
      if (!e.Document.IsValidObject)
      {
        Document = null;
        return;
      }
      // Raises only on a document change. Switching between two views of document A leaves Equals
      // true, so nothing is raised. Activating a view of document B, or a view after the stored
      // document became invalid, replaces Document and raises.
      if (Document == null || !Document.IsValidObject || !e.Document.Equals(Document))
      {
        Document = e.Document;
        // While a raise is still pending, a further switch relies on that single queued run
        // instead of queueing another.
        if (!DocumentChangedEvent.IsPending)
        {
          DocumentChangedEvent.Raise();
        }
      }
    }

    private static bool RevitVersionIsValid()
    {
      // Compares strings exactly, so the running version number must match Year character for
      // character.
      if (UICAPP.ControlledApplication.VersionNumber == Year) { return true; }
      return false;
    }

    public Result OnShutdown(UIControlledApplication app)
    {

      // License updates are the only shutdown work, and the result is always Succeeded.
      LicenseManager.RunUpdates();

      return Result.Succeeded;
    }

    public static void HandleError(string ErrorMessage)
    {
    }
  }
}
