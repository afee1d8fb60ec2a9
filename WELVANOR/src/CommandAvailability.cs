using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    /// <summary>
    /// Every ribbon command but ABOUT: available only with a valid licence (or trial) and an open
    /// document, which each command's VMParameters.InitializeVmParameters needs.
    /// </summary>
    public class CommandAvailability : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return LicenseManager.IsValid() && AboutCommandAvailability.DocumentIsOpen();
        }
    }

    /// <summary>
    /// ABOUT needs no licence, so a licence can be entered through it; it still needs a document.
    /// </summary>
    public class AboutCommandAvailability : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return DocumentIsOpen();
        }

        public static bool DocumentIsOpen()
        {
            return VMREVIT.Document != null && VMREVIT.Document.IsValidObject;
        }
    }
}
