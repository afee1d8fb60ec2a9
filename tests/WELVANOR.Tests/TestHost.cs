using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

// The add-in keeps its document and application in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELVANOR.Tests
{
    /// <summary>
    /// The host's part for a test: a new application and open document, as VMREVIT holds them
    /// after ApplicationInitialized and ViewActivated.
    /// </summary>
    internal static class TestHost
    {
        public static Document NewDocument()
        {
            var app = new Application();
            var doc = new Document { Application = app };
            app.ActiveDocument = doc;
            VMREVIT.APP = app;
            VMREVIT.Document = doc;
            return doc;
        }
    }
}
