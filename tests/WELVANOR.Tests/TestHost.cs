using System.Runtime.CompilerServices;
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

        /// <summary>
        /// Names the document's fabrication configuration and gives it an id, as the database needs.
        /// </summary>
        public static FabricationConfiguration NewConfiguration(Document doc)
        {
            FabricationConfiguration config = doc.FabConfig();
            config.Name = "CONFIG";
            config.Info.GUID = Guid.NewGuid();
            return config;
        }

        /// <summary>
        /// A database service made bare: VMRDBService's field initialisers use WPF colours, so its
        /// constructor can't run here. Tests give it the lists they need.
        /// </summary>
        public static VMRDBService BareService(int id)
        {
            var service = (VMRDBService)RuntimeHelpers.GetUninitializedObject(typeof(VMRDBService));
            typeof(VMRDBService).GetField("ID").SetValue(service, id);
            return service;
        }
    }
}
