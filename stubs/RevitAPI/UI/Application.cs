// Stand-in for the Revit 2026 host API (RevitAPI.dll): Application, ControlledApplication and the application-level creation methods.
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        /// <summary>
        /// Always false in this stub, whereas Revit reports whether the user is signed in to an
        /// Autodesk account.
        /// </summary>
        public static bool IsLoggedIn => false;
        public string Username { get; } = Environment.UserName;
        public string SharedParametersFilename { get; set; } = "";
        public string CurrentUsersDataFolderPath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "Revit", "Autodesk Revit 2026");
        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();
        // Host side: the document of the active view, which UIApplication.ActiveUIDocument shows.
        public Document ActiveDocument { get; set; }

        // The model file itself can't be read here: the document opens empty.
        public Document OpenDocumentFile(string fileName) => new Document { Application = this, PathName = fileName };

        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename)) return null;
            return new DefinitionFile(SharedParametersFilename);
        }
    }

    public class ControlledApplication
    {
        private readonly Application application;
        public ControlledApplication(Application application, string versionNumber) { this.application = application; VersionNumber = versionNumber; }
        public string VersionNumber { get; }
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;
        /// <summary>
        /// Nothing in this stub raises this event, whereas Revit raises it after each transaction,
        /// undo or redo that changes a document.
        /// </summary>
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(application, new ApplicationInitializedEventArgs());
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
    }
}
