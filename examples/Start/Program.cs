// The host's part of the start, as Revit 2026 does it through WELVANOR.addin: create the
// application for 2026, call VMREVIT.OnStartup, raise ApplicationInitialized, open a document,
// then run one ribbon command by its button name (default ABOUT), behind its availability class.
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELVANOR;

string buttonName = args.Length > 0 ? args[0] : "ABOUT";
var app = new Application();
var uicapp = new UIControlledApplication("2026", app);
var addin = new VMREVIT();

bool Step(string name, Action action)
{
    try { action(); Console.WriteLine(name + ": done"); return true; }
    catch (Exception e) { Console.WriteLine(name + ": stopped: " + (e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message); return false; }
}

Step("OnStartup", () => Console.WriteLine("OnStartup returned " + addin.OnStartup(uicapp)));
Step("ApplicationInitialized", () => uicapp.ControlledApplication.RaiseApplicationInitialized());
var doc = new Document { Application = app, PathName = "PROJECT.rvt" };
Step("ViewActivated", () => { app.ActiveDocument = doc; uicapp.RaiseViewActivated(doc); });

var button = VMRibbon.GetRibbonItems().OfType<PushButton>().FirstOrDefault(b => b.Name == buttonName);
if (button == null)
{
    Console.WriteLine("No ribbon button named " + buttonName);
    return 1;
}
var assembly = typeof(VMREVIT).Assembly;
var availability = (IExternalCommandAvailability)Activator.CreateInstance(assembly.GetType(button.AvailabilityClassName));
var uiapp = new UIApplication(app);
if (!availability.IsCommandAvailable(uiapp, new CategorySet()))
{
    Console.WriteLine(buttonName + " is not available (" + button.AvailabilityClassName + ")");
    return 0;
}
var command = (IExternalCommand)Activator.CreateInstance(assembly.GetType(button.ClassName));
string message = "";
Step(buttonName, () => Console.WriteLine(buttonName + " returned " + command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet())));
return 0;
