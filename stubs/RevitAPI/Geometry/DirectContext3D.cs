// Stand-in for the Revit 2026 host API (RevitAPI.dll): external services and DirectContext3D (servers are kept, nothing is drawn).
namespace Autodesk.Revit.DB.ExternalService
{
    public interface IExternalServer
    {
        string GetDescription();
        string GetName();
        Guid GetServerId();
        ExternalServiceId GetServiceId();
        string GetVendorId();
    }

    public class ExternalServiceId
    {
        public ExternalServiceId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
    }

    public static class ExternalServices
    {
        public static class BuiltInExternalServices
        {
            public static ExternalServiceId DirectContext3DService { get; } = new ExternalServiceId(new Guid("6ab53b9a-4a04-4f6a-8e3f-3ff0e5f6a4d1"));
        }
    }

    public class ExternalService
    {
        protected readonly Dictionary<Guid, IExternalServer> servers = new Dictionary<Guid, IExternalServer>();
        public void AddServer(IExternalServer server) => servers[server.GetServerId()] = server;
        public void RemoveServer(Guid serverId) => servers.Remove(serverId);
        public IExternalServer GetServer(Guid serverId) => servers.TryGetValue(serverId, out var s) ? s : null;
        public IList<Guid> GetRegisteredServerIds() => servers.Keys.ToList();
    }

    public class MultiServerService : ExternalService
    {
        private List<Guid> active = new List<Guid>();
        public IList<Guid> GetActiveServerIds() => active.Where(servers.ContainsKey).ToList();
        public void SetActiveServers(IList<Guid> serverIds) => active = serverIds.Distinct().ToList();
    }

    public static class ExternalServiceRegistry
    {
        private static readonly Dictionary<Guid, ExternalService> services = new Dictionary<Guid, ExternalService>();
        public static ExternalService GetService(ExternalServiceId serviceId)
        {
            if (!services.TryGetValue(serviceId.Guid, out var service))
                services[serviceId.Guid] = service = new MultiServerService();
            return service;
        }
    }
}

namespace Autodesk.Revit.DB.DirectContext3D
{
    using Autodesk.Revit.DB.ExternalService;

    public interface IDirectContext3DServer : IExternalServer
    {
        bool CanExecute(View dBView);
        string GetApplicationId();
        Outline GetBoundingBox(View dBView);
        string GetSourceId();
        void RenderScene(View dBView, DisplayStyle displayStyle);
        bool UseInTransparentPass(View dBView);
        bool UsesHandles();
    }

    public enum VertexFormatBits { Position = 1, PositionColored = 5 }
    public enum PrimitiveType { TriangleList }

    public class VertexFormat { public VertexFormat(VertexFormatBits bits) { } }
    public class EffectInstance { public EffectInstance(VertexFormatBits bits) { } }

    public class VertexPosition
    {
        public VertexPosition(XYZ position) { }
        public static int GetSizeInFloats() => 3;
    }

    public class VertexPositionColored
    {
        public VertexPositionColored(XYZ position, ColorWithTransparency color) { }
        public static int GetSizeInFloats() => 4;
    }

    public class IndexTriangle
    {
        public IndexTriangle(int index0, int index1, int index2) { }
        public static int GetSizeInShortInts() => 3;
    }

    public class IndexLine
    {
        public IndexLine(int index0, int index1) { }
        public static int GetSizeInShortInts() => 2;
    }

    /// <summary>
    /// These streams discard every vertex, triangle and line they get, and the buffers ignore their
    /// sizes, where Revit writes the data into the mapped buffer for FlushBuffer to draw.
    /// </summary>
    public class VertexStreamPosition { public void AddVertex(VertexPosition vertex) { } }
    public class VertexStreamPositionColored { public void AddVertex(VertexPositionColored vertex) { } }
    public class IndexStreamTriangle { public void AddTriangle(IndexTriangle triangle) { } }
    public class IndexStreamLine { public void AddLine(IndexLine line) { } }

    public class VertexBuffer
    {
        public VertexBuffer(int sizeInFloats) { }
        public void Map(int sizeInFloats) { }
        public void Unmap() { }
        public VertexStreamPosition GetVertexStreamPosition() => new VertexStreamPosition();
        public VertexStreamPositionColored GetVertexStreamPositionColored() => new VertexStreamPositionColored();
    }

    public class IndexBuffer
    {
        public IndexBuffer(int sizeInShortInts) { }
        public void Map(int sizeInShortInts) { }
        public void Unmap() { }
        public IndexStreamTriangle GetIndexStreamTriangle() => new IndexStreamTriangle();
        public IndexStreamLine GetIndexStreamLine() => new IndexStreamLine();
    }

    public static class DrawContext
    {
        public static void FlushBuffer(VertexBuffer vertexBuffer, int vertexCount, IndexBuffer indexBuffer, int indexCount,
            VertexFormat vertexFormat, EffectInstance effectInstance, PrimitiveType primitiveType, int start, int primitiveCount) { }
    }
}
