// Stand-in for the Revit 2026 host API (RevitAPI.dll): the namespaces that the add-in imports
// but takes no type from. Each holds one empty type of its real name, so the using directives
// resolve.
namespace Autodesk.Revit.DB.Architecture { public class Room : Autodesk.Revit.DB.Element { } }
namespace Autodesk.Revit.DB.Electrical { public class Conduit : Autodesk.Revit.DB.MEPCurve { } }
namespace Autodesk.Revit.DB.ExtensibleStorage { public class Schema { } }
namespace Autodesk.Revit.DB.Mechanical { public class Duct : Autodesk.Revit.DB.MEPCurve { } }
namespace Autodesk.Revit.DB.Plumbing { public class Pipe : Autodesk.Revit.DB.MEPCurve { } }
namespace Autodesk.Revit.DB.Structure { public enum StructuralType { } }
namespace Autodesk.Revit.DB.Visual { public class Asset { } }
