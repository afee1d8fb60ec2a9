using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;

namespace WELVANOR
{
    /// <summary>
    /// What one DirectContext3D rendering pass draws: the queued meshes or edge polylines with
    /// their counts, then the vertex and index buffers, format and effect built from them.
    /// </summary>
    class RenderingPassBufferStorage
    {
        public DisplayStyle DisplayStyle { get; }
        public List<MeshInfo> Meshes { get; } = new List<MeshInfo>();
        public List<IList<XYZ>> EdgeXYZs { get; } = new List<IList<XYZ>>();
        public int PrimitiveCount { get; set; }
        public int VertexBufferCount { get; set; }
        public int IndexBufferCount { get; set; }
        public VertexBuffer VertexBuffer { get; set; }
        public IndexBuffer IndexBuffer { get; set; }
        public VertexFormatBits FormatBits { get; set; }
        public VertexFormat VertexFormat { get; set; }
        public EffectInstance EffectInstance { get; set; }

        public RenderingPassBufferStorage(DisplayStyle NewDisplayStyle)
        {
            DisplayStyle = NewDisplayStyle;
        }
    }
}
