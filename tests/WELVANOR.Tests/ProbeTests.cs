using Autodesk.Revit.DB;

namespace WELVANOR.Tests
{
    public class ProbeTests
    {
        [Fact]
        public void Probe()
        {
            var doc = TestHost.NewDocument();
            VMParameters.InitializeVmParameters();
            Assert.Contains(doc.Elements, e => e is SharedParameterElement);
        }
    }
}
