// Stand-in for the Revit 2026 host API (RevitAPI.dll): MEP part types, MEP curves and the MEP model of family instances.
namespace Autodesk.Revit.DB
{
    public enum PartType { Undefined = 0, TapPerpendicular = 12, TapAdjustable = 13 }

    public class MEPCurve : Element
    {
        public MEPCurve() { ConnectorManager = new ConnectorManager(this); }
        public ConnectorManager ConnectorManager { get; private set; }
        protected internal override Element Copy()
        {
            var copy = (MEPCurve)base.Copy();
            copy.ConnectorManager = ConnectorManager.Copy(copy);
            return copy;
        }
        public Level ReferenceLevel { get; }
    }

    public class MEPModel
    {
        public MEPModel(Element owner) { ConnectorManager = new ConnectorManager(owner); }
        public ConnectorManager ConnectorManager { get; set; }
    }
}
