/*
 * Defines twelve commands, one for each custom tag slot from 0 through 11. Each one calls the
 * shared tag command with its slot index as a string and then returns Succeeded. AutoTagCommand
 * builds the same keys from the index into CustomTagDefinitions. A slot number therefore refers to
 * a definition's position in that list, not to a name. The classes differ only in the key string.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    /// <summary>
    /// The key "0" matches the first entry of CustomTagDefinitions.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag0Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The index is passed as a string because the tag command takes string keys, the same
            // as the named kinds.
            TagMethods.DoTagCommnad("0");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "1" refers to the second custom definition.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag1Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("1");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "2" refers to the third custom definition.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag2Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("2");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "3" refers to the fourth custom definition.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag3Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("3");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "4" refers to the fifth custom definition.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag4Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("4");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "5" refers to the sixth custom definition.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag5Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("5");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "6" refers to the seventh custom definition.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag6Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("6");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "7" refers to the eighth custom definition.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag7Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("7");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "8" refers to the ninth custom definition.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag8Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("8");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "9" refers to the tenth custom definition.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag9Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("9");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "10" refers to the eleventh custom definition.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag10Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("10");

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The key "11" is the last slot with a command. AutoTagCommand still loops over every
    /// definition, however many there are.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CustomTag11Command : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TagMethods.DoTagCommnad("11");

            return Result.Succeeded;
        }
    }
}
