    /*
     * Draws a workplane marker through Revit's DirectContext3D service: a grey sphere at the
     * workplane origin and a green rod with a tapered tip along each direction of the workplane's
     * Y axis. TurnOn builds one instance, keeps it in VMREVIT.WorkplaneGraphicsServer and makes it
     * an active server, and TurnOff unregisters it and clears that reference. The solids are built
     * once at the world origin. Each RenderScene call places them by CoordinateSystem, rebuilds
     * vertex and index buffers and flushes the triangles. The rotate methods turn CoordinateSystem
     * in 45-degree steps and record the step count in a static field, so a later TurnOn restores
     * the same angle.
     */
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.DirectContext3D;
    using Autodesk.Revit.DB.ExternalService;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Events;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;

    namespace WELVANOR
    {
        /// <summary>
        /// WorkplaneGraphicsServer is an IDirectContext3DServer implementation which draws the origin and Y axis of a workplane.
        /// </summary>
        public class WorkplaneGraphicsServer : IDirectContext3DServer
        {
            /// <summary>
            /// Rebuilt from scratch by CreateGeo on every RenderScene call. RenderScene reads its
            /// buffers, counts, format and effect right afterwards, so it must be filled before the
            /// flush.
            /// </summary>
            private RenderingPassBufferStorage FaceBufferStorage;
            /// <summary>
            /// Filled with edge point lists by CreateBufferStorageForSolid and turned into line
            /// buffers by ProcessEdges during each CreateGeo call.
            /// </summary>
            private RenderingPassBufferStorage EdgeBufferStorage;

            /// <summary>
            /// Return true if drawing can be executed for the given View.
            /// </summary>
            public bool CanExecute(View dBView)
            {
                // Returns true for every view, so the server is asked to draw in all views where
                // the service has it active.
                return true;
            }
        
            /// <summary>
            /// Return an application provided Id for the DirectContext3DServer.
            /// </summary>
            public string GetApplicationId()
            {
                return "";
            }

            /// <summary>
            /// Return the bounding box of the DirectContext3D content.
            /// </summary>	
            public Outline GetBoundingBox(View dBView)
            {
                return null;
            }

            /// <summary>
            /// Return the description of the DirectContext3D server.
            /// The description may be used by Revit to help the user identify what the server does.
            /// </summary>
            public string GetDescription()
            {
                return "WORKPLANE GRAPHICS SERVER";
            }

            /// <summary>
            /// Return the name of the DirectContext3D server.
            /// The name may be used by Revit to help the user identify who the server is.
            /// </summary>
            public string GetName()
            {
                return "WORKPLANE GRAPHICS SERVER";
            }

            /// <summary>
            /// Return the server's guid registered with RDB.IExternalService.
            /// </summary>
            public Guid GetServerId()
            {
                // The id is fixed, and CreateServer adds this same value to the service's active
                // server list, which is what turns the instance on for drawing.
                return new Guid("46524E38-4663-46A4-A395-9A48060FF8DD");
            }

            /// <summary>
            /// Return the service Id of this server.
            /// </summary>
            public ExternalServiceId GetServiceId()
            {
                return ExternalServices.BuiltInExternalServices.DirectContext3DService;
            }

            /// <summary>
            /// Return the name of the vendor of this App. 
            /// </summary>
            public string GetVendorId()
            {
                return "MELRALOR";
            }

            /// <summary>
            /// Return a string which used by Revit to classify the triangulations produced by the server. 
            /// </summary>
            public string GetSourceId()
            {
                return "";
            }

            /// <summary>
            /// Return true if DirectContext3D content should also be visible in the transparent rendering pass.
            /// </summary>
            public bool UseInTransparentPass(View dBView)
            {
                // Returning false keeps the marker out of the transparent pass, so it is drawn
                // only with opaque content.
                return false;
            }

            /// <summary>
            /// Return true if the server supports the RenderHandle method.
            /// </summary>
            public bool UsesHandles()
            {
                return false;
            }

            /// <summary>
            /// Renders the scene.
            /// </summary>
            /// <param name="dBView">The view.</param>
            /// <param name="displayStyle">The display style.</param>
            public void RenderScene(View dBView, DisplayStyle displayStyle)
            {
                try
                {
                    // Without a coordinate system there is nothing to place the template solids
                    // by, so nothing is drawn, but the flag below is still re-armed.
                    if (CoordinateSystem != null)
                    {
                        //Update DirectContext3DResources
                        {
                            // Buffers are rebuilt on every render from the current
                            // CoordinateSystem, so a turn made by the rotate methods shows on the
                            // next redraw with no separate cache to clear. The display style is
                            // handed to each new RenderingPassBufferStorage.
                            CreateGeo(displayStyle);
                        }

                        // Skips the flush when the solids produced no triangles.
                        if (FaceBufferStorage.PrimitiveCount > 0)
                        {
                            // Draws all faces in one call: PrimitiveCount triangles starting at
                            // index 0 of the index buffer built by ProcessFaces, using that
                            // method's position-and-colour format and effect.
                            DrawContext.FlushBuffer(FaceBufferStorage.VertexBuffer, FaceBufferStorage.VertexBufferCount, FaceBufferStorage.IndexBuffer, FaceBufferStorage.IndexBufferCount, FaceBufferStorage.VertexFormat, FaceBufferStorage.EffectInstance, PrimitiveType.TriangleList, 0, FaceBufferStorage.PrimitiveCount);
                        }
                    }
                    // Re-armed after every render, so the next Idling event asks for another
                    // refresh of the active view.
                    NeedsUpdate = true;
                }
                catch (Exception)
                {
                    // Any failure while building or drawing removes every WorkplaneGraphicsServer
                    // from the service, so Revit stops calling this method.
                    Unregister();
                }
            }

        /// <summary>
        /// Set by RenderScene and by the rotate methods, and cleared by the Idling handler once it
        /// has asked for a redraw.
        /// </summary>
        private bool NeedsUpdate = true;
        /// <summary>
        /// Read only in CreateServer when the rod and tip solids are built, so changing it
        /// afterwards leaves the existing solids as they are.
        /// </summary>
        public double AxisLength = 1;
        /// <summary>
        /// Template solids are built once in CreateServer at the world origin, and CreateGeo moves
        /// copies of them by CoordinateSystem on each render.
        /// </summary>
        private Autodesk.Revit.DB.Solid YAxisSolid;
        private Autodesk.Revit.DB.Solid YAxisArrowSolid;
        private Autodesk.Revit.DB.Solid YAxisNegateSolid;
        private Autodesk.Revit.DB.Solid YAxisNegateArrowSolid;

        /// <summary>
        /// Grey sphere template of radius 0.2, centred at the world origin.
        /// </summary>
        private Autodesk.Revit.DB.Solid C1Solid;
        /// <summary>
        /// Placement of the workplane. The rotate methods change only its bases and leave its
        /// origin where it is. RenderScene draws nothing while it is null.
        /// </summary>
        public Autodesk.Revit.DB.Transform CoordinateSystem;
        private Autodesk.Revit.UI.UIApplication UIAPP;
        /// <summary>
        /// Count of 45-degree steps, from 0 to 7. Because it is static, it is shared by all
        /// instances and kept across TurnOff and TurnOn.
        /// </summary>
        private static int LastAngleMultiplier;

        /// <summary>
        /// Runs on every Idling event while the server is subscribed. The refresh is requested only
        /// for plan, 3D and section views, but the flag is cleared whatever the view type, so any
        /// other view waits for the next render to re-arm it.
        /// </summary>
        private void UICAPP_Idling(object sender, IdlingEventArgs e)
        {
            if (NeedsUpdate)
            {
                if (VMREVIT.Document.ActiveView is Autodesk.Revit.DB.ViewPlan || VMREVIT.Document.ActiveView is Autodesk.Revit.DB.View3D || VMREVIT.Document.ActiveView is Autodesk.Revit.DB.ViewSection)
                {
                    UIAPP.ActiveUIDocument.RefreshActiveView();
                }
                NeedsUpdate = false;
            }
        }

        /// <summary>
        /// Create the server instance and register it in a global way for the current Revit session.
        /// </summary>
        /// <param name="NewUIApp">A reference to the current application.</param>
        /// <param name="NewCoordinateSystem">The coordinate system of the workplane.</param>
        /// <param name="NewAxisLength">The length of the drawn axis.</param>
        public static WorkplaneGraphicsServer CreateServer(Autodesk.Revit.UI.UIApplication NewUIApp, Autodesk.Revit.DB.Transform NewCoordinateSystem, double NewAxisLength)
        {
            // Fetches the built-in DirectContext3D service, to which the server must be added
            // before its id can be made active.
            Autodesk.Revit.DB.ExternalService.ExternalService DCservice = Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);

            WorkplaneGraphicsServer server = new WorkplaneGraphicsServer();
            server.UIAPP = NewUIApp;
            // Adding the server does not by itself make Revit call it; it is drawn only once its
            // id is in the active list set below.
            DCservice.AddServer(server);

            // The cast expects the DirectContext3D service to be a MultiServerService. The current
            // active ids are kept and this server's id is appended, so other active servers stay
            // on.
            MultiServerService multiService = DCservice as MultiServerService;
            IList<Guid> serverIds = multiService.GetActiveServerIds();
            serverIds.Add(server.GetServerId());
            multiService.SetActiveServers(serverIds);

            server.CoordinateSystem = NewCoordinateSystem;
            server.AxisLength = NewAxisLength;

            // A translation by zero, so the template solids stay at the world origin; the
            // workplane placement is applied later in CreateGeo.
            Autodesk.Revit.DB.Transform TransformUsed = Transform.CreateTranslation(new XYZ(0,0,0));
            server.C1Solid = Autodesk.Revit.DB.SolidUtils.CreateTransformed(GetSphere(), TransformUsed);
            // Rotating about X by -90 degrees maps (0, 0, 1) to (0, 1, 0), so the rod and tip
            // built along +Z end up pointing along +Y.
            Autodesk.Revit.DB.Transform RotateSketchToReverseYAxis = Transform.CreateRotation(XYZ.BasisX, -Math.PI / 2);

            server.YAxisSolid = Autodesk.Revit.DB.SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetAxis(server.AxisLength), RotateSketchToReverseYAxis), TransformUsed);
            server.YAxisArrowSolid = Autodesk.Revit.DB.SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetArrow(server.AxisLength), RotateSketchToReverseYAxis), TransformUsed);

            // Rotating about X by +90 degrees maps (0, 0, 1) to (0, -1, 0), which gives the mirror
            // copy of the rod and tip along -Y.
            Autodesk.Revit.DB.Transform RotateSketchToNegateYAxis = Transform.CreateRotation(XYZ.BasisX, Math.PI / 2);

            server.YAxisNegateSolid = Autodesk.Revit.DB.SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetAxis(server.AxisLength), RotateSketchToNegateYAxis), TransformUsed);
            server.YAxisNegateArrowSolid = Autodesk.Revit.DB.SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetArrow(server.AxisLength), RotateSketchToNegateYAxis), TransformUsed);

            // The handler stays subscribed until Unregister removes it. It is attached through
            // VMREVIT.UICAPP, not through the NewUIApp argument.
            VMREVIT.UICAPP.Idling += server.UICAPP_Idling;

            return server;
        }

        /// <summary>
        /// Unregister the Server instance.
        /// </summary>
        public void Unregister()
        {
            // Detaches the Idling handler first, so no further refreshes are requested for this
            // instance.
            VMREVIT.UICAPP.Idling -= this.UICAPP_Idling;

            ExternalServiceId ServiceId = ExternalServices.BuiltInExternalServices.DirectContext3DService;
            MultiServerService? DCservice = (Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(ServiceId) as MultiServerService);
            if (DCservice == null)
                return;

            // Removes every registered server of this type, not only the instance this method is
            // called on.
            foreach (Guid registeredId in DCservice.GetRegisteredServerIds())
            {
                WorkplaneGraphicsServer? WorkVMRTOOLSGraphicsServer = DCservice.GetServer(registeredId) as WorkplaneGraphicsServer;
                if (WorkVMRTOOLSGraphicsServer != null)
                {
                    DCservice.RemoveServer(registeredId);
                }
            }
        }


        #region privates
        private void CreateGeo(DisplayStyle DS)
        {
            // Fresh storage on each call, so meshes and counts from the previous render never add
            // up with the new ones.
            FaceBufferStorage = new RenderingPassBufferStorage(DS);
            EdgeBufferStorage = new RenderingPassBufferStorage(DS);

            // Each template solid is copied and moved by CoordinateSystem, then its faces and
            // edges are appended to the two storages. The sphere is grey and the rod and tip parts
            // are pure green, all with transparency 0.
            CreateBufferStorageForSolid(Autodesk.Revit.DB.SolidUtils.CreateTransformed(C1Solid, CoordinateSystem), new Autodesk.Revit.DB.ColorWithTransparency(128, 128, 128, (byte)0));
            CreateBufferStorageForSolid(Autodesk.Revit.DB.SolidUtils.CreateTransformed(YAxisSolid, CoordinateSystem), new Autodesk.Revit.DB.ColorWithTransparency(0, 255, 0, (byte)0));
            CreateBufferStorageForSolid(Autodesk.Revit.DB.SolidUtils.CreateTransformed(YAxisArrowSolid, CoordinateSystem), new Autodesk.Revit.DB.ColorWithTransparency(0, 255, 0, (byte)0));
            CreateBufferStorageForSolid(Autodesk.Revit.DB.SolidUtils.CreateTransformed(YAxisNegateSolid, CoordinateSystem), new Autodesk.Revit.DB.ColorWithTransparency(0, 255, 0, (byte)0));
            CreateBufferStorageForSolid(Autodesk.Revit.DB.SolidUtils.CreateTransformed(YAxisNegateArrowSolid, CoordinateSystem), new Autodesk.Revit.DB.ColorWithTransparency(0, 255, 0, (byte)0));

            // Buffers are built only after all five solids are collected, because the vertex and
            // primitive totals gathered above size them.
            ProcessFaces(FaceBufferStorage);
            ProcessEdges(EdgeBufferStorage);
        }

        //Axis is needs to be rotated so that it's along the Y-axis 
        private static Autodesk.Revit.DB.Solid GetAxis(double AxisLength)
        {
            // Two half circles of radius 0.05 in the XY plane form one closed loop, which is
            // extruded along +Z from z = 0 to z = AxisLength. With AxisLength 1 the rod is 1 long
            // and 0.1 across.
            List<CurveLoop> loops = new List<CurveLoop>();
            CurveLoop loop = new CurveLoop();
            loop.Append(Autodesk.Revit.DB.Arc.Create(Autodesk.Revit.DB.XYZ.Zero, 0.05, 0, Math.PI, Autodesk.Revit.DB.XYZ.BasisX, Autodesk.Revit.DB.XYZ.BasisY));
            loop.Append(Autodesk.Revit.DB.Arc.Create(Autodesk.Revit.DB.XYZ.Zero, 0.05, Math.PI, 2 * Math.PI, Autodesk.Revit.DB.XYZ.BasisX, Autodesk.Revit.DB.XYZ.BasisY));
            loops.Add(loop);
            return Autodesk.Revit.DB.GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, AxisLength);
        }

        /// <summary>
        /// Blends a circle of radius 0.1 at z = AxisLength into a circle of radius 0.01 at z =
        /// AxisLength + 0.2. This gives a tapered tip 0.2 long that starts where the GetAxis rod
        /// ends; with AxisLength 1 it spans z = 1 to z = 1.2.
        /// </summary>
        private static Autodesk.Revit.DB.Solid GetArrow(double AxisLength)
        {
            List<CurveLoop> loops = new List<CurveLoop>();
            CurveLoop loop = new CurveLoop();
            loop.Append(Autodesk.Revit.DB.Arc.Create(new XYZ(0, 0, AxisLength), 0.1, 0, Math.PI, Autodesk.Revit.DB.XYZ.BasisX, Autodesk.Revit.DB.XYZ.BasisY));
            loop.Append(Autodesk.Revit.DB.Arc.Create(new XYZ(0, 0, AxisLength), 0.1, Math.PI, 2 * Math.PI, Autodesk.Revit.DB.XYZ.BasisX, Autodesk.Revit.DB.XYZ.BasisY));
            loops.Add(loop);

            List<CurveLoop> loops2 = new List<CurveLoop>();
            CurveLoop loop2 = new CurveLoop();
            loop2.Append(Autodesk.Revit.DB.Arc.Create(new XYZ(0, 0, AxisLength + 0.2), 0.01, 0, Math.PI, Autodesk.Revit.DB.XYZ.BasisX, Autodesk.Revit.DB.XYZ.BasisY));
            loop2.Append(Autodesk.Revit.DB.Arc.Create(new XYZ(0, 0, AxisLength + 0.2), 0.01, Math.PI, 2 * Math.PI, Autodesk.Revit.DB.XYZ.BasisX, Autodesk.Revit.DB.XYZ.BasisY));
            loops2.Add(loop2);

            return Autodesk.Revit.DB.GeometryCreationUtilities.CreateBlendGeometry(loop, loop2, null);
        }

        /// <summary>
        /// Revolves a closed half-disc profile about the frame's Z axis through a full turn, giving
        /// a sphere of radius 0.2 at the origin.
        /// </summary>
        public static Autodesk.Revit.DB.Solid GetSphere()
        {
            Autodesk.Revit.DB.Frame frame = new Autodesk.Revit.DB.Frame(XYZ.Zero, Autodesk.Revit.DB.XYZ.BasisX, Autodesk.Revit.DB.XYZ.BasisY, Autodesk.Revit.DB.XYZ.BasisZ);
            List<Autodesk.Revit.DB.CurveLoop> loops = new List<Autodesk.Revit.DB.CurveLoop>();
            Autodesk.Revit.DB.CurveLoop loop = new Autodesk.Revit.DB.CurveLoop();
            // Arc from (0, 0, -0.2) through (0.2, 0, 0) to (0, 0, 0.2), which is a half circle of
            // radius 0.2 in the XZ plane.
            Autodesk.Revit.DB.Arc arc = Autodesk.Revit.DB.Arc.Create(new Autodesk.Revit.DB.XYZ(0, 0, -0.2), new Autodesk.Revit.DB.XYZ(0, 0, 0.2), new Autodesk.Revit.DB.XYZ(0.2, 0, 0));

            // The line runs back down the Z axis from the arc's end to its start, closing the
            // profile on the axis of revolution.
            Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(arc.GetEndPoint(1), arc.GetEndPoint(0));

            loop.Append(arc);
            loop.Append(line);

            loops.Add(loop);

            return Autodesk.Revit.DB.GeometryCreationUtilities.CreateRevolvedGeometry(frame, loops, 0, 2 * Math.PI);
        }
        #endregion //privates

        #region Revit internals
        /// <summary>
        /// Adds one MeshInfo per face and one point list per edge. It also keeps running totals of
        /// vertices and primitives that ProcessFaces and ProcessEdges later use to size their
        /// buffers.
        /// </summary>
        private void CreateBufferStorageForSolid(Autodesk.Revit.DB.Solid Solid, Autodesk.Revit.DB.ColorWithTransparency CWT)
        {
            foreach (Autodesk.Revit.DB.Face? face in Solid.Faces)
            {
                // Triangulate(1) asks for the finest level of detail. The face normal is sampled
                // at the centre of the face's UV bounding box.
                Autodesk.Revit.DB.Mesh? m = face.Triangulate(1);
                BoundingBoxUV? boundingbox = face.GetBoundingBox();
                Autodesk.Revit.DB.UV? uv = 0.5 * (boundingbox.Min + boundingbox.Max);
                Autodesk.Revit.DB.XYZ? xyz = face.ComputeNormal(uv);
                MeshInfo mi = new MeshInfo(m, xyz, CWT);
                this.FaceBufferStorage.Meshes.Add(mi);
                FaceBufferStorage.VertexBufferCount += m.Vertices.Count;
                FaceBufferStorage.PrimitiveCount += m.NumTriangles;
            }
            foreach (Edge? edge in Solid.Edges)
            {
                IList<XYZ>? xyzs = edge.Tessellate();
                // An edge tessellated into n points gives n - 1 line segments, so 5 points add 5
                // vertices and 4 lines.
                EdgeBufferStorage.VertexBufferCount += xyzs.Count;
                EdgeBufferStorage.PrimitiveCount += xyzs.Count - 1;
                EdgeBufferStorage.EdgeXYZs.Add(xyzs);
            }
        }

        /// <summary>
        /// Create the BufferStorage DirectContext3D data for the meshes included in the bufferStorage.
        /// </summary>
        /// <param name="bufferStorage">The collection of Meshes.</param>
        private void ProcessFaces(RenderingPassBufferStorage bufferStorage)
        {
            List<MeshInfo> meshInfos = bufferStorage.Meshes;
            List<int> offsets = new List<int>();
            // With no meshes, no buffers are built here, and RenderScene's PrimitiveCount check
            // then skips the flush.
            if (meshInfos.Count == 0)
                return;

            bufferStorage.FormatBits = VertexFormatBits.PositionColored;
            // The size is in floats: the number of floats per coloured vertex times the total
            // vertex count gathered earlier.
            int vertexSize = VertexPositionColored.GetSizeInFloats() * bufferStorage.VertexBufferCount;

            // offsets is a running sum of vertex counts. Meshes with 4 and 6 vertices give 0, 4,
            // 10, and entry k is where mesh k's vertices start.
            offsets.Add(0);

            bufferStorage.VertexBuffer = new VertexBuffer(vertexSize);
            // The buffer must be mapped before a stream can write into it and unmapped before it
            // is drawn.
            bufferStorage.VertexBuffer.Map(vertexSize);

            VertexStreamPositionColored stream = bufferStorage.VertexBuffer.GetVertexStreamPositionColored();
            foreach (MeshInfo meshInfo in meshInfos)
            {
                Mesh mesh = meshInfo.Mesh;
                foreach (XYZ vertex in mesh.Vertices)
                {
                    // Every vertex of a mesh takes its solid's colour; no normal is written
                    // because the format holds only position and colour.
                    stream.AddVertex(new VertexPositionColored(vertex, meshInfo.ColorWithTransparency));
                }
                offsets.Add(offsets.Last<int>() + mesh.Vertices.Count);
            }

            bufferStorage.VertexBuffer.Unmap();

            int shapeOffset = 0;

            // The index count is in short ints: triangles times the size of one IndexTriangle, so
            // 10 triangles of 3 indices need 30.
            bufferStorage.IndexBufferCount = bufferStorage.PrimitiveCount * IndexTriangle.GetSizeInShortInts();
            int indexSize = bufferStorage.IndexBufferCount;

            bufferStorage.IndexBuffer = new IndexBuffer(indexSize);
            bufferStorage.IndexBuffer.Map(indexSize);

            IndexStreamTriangle stream2 = bufferStorage.IndexBuffer.GetIndexStreamTriangle();
            foreach (MeshInfo meshInfo in meshInfos)
            {
                Mesh mesh = meshInfo.Mesh;
                // Triangle indices are local to their mesh, so the mesh's start offset is added.
                // With offsets 0, 4, 10, local index 2 of the second mesh becomes 6.
                int vertexOffset = offsets[shapeOffset];

                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    MeshTriangle triangle = mesh.get_Triangle(i);
                    stream2.AddTriangle(new IndexTriangle(((int)vertexOffset + (int)triangle.get_Index(0)), ((int)vertexOffset + (int)triangle.get_Index(1)), ((int)vertexOffset + (int)triangle.get_Index(2))));
                }
                shapeOffset++;
            }

            bufferStorage.IndexBuffer.Unmap();

            // Format and effect are built from the same bits as the vertices, so the flush in
            // RenderScene reads the buffer with the matching layout.
            bufferStorage.VertexFormat = new VertexFormat(bufferStorage.FormatBits);
            bufferStorage.EffectInstance = new EffectInstance(bufferStorage.FormatBits);
        }

        /// <summary>
        /// Create the BufferStorage DirectContext3D data for the XYZs which included in the bufferStorage.
        /// Revit: This cannot work for non-polygonal Edges since DirectContext3D only supports line primitives. 
        /// </summary>
        /// <param name="bufferStorage">The collection of XYZ which defined the Edge.</param>
        private void ProcessEdges(RenderingPassBufferStorage bufferStorage)
        {
            List<IList<XYZ>> edgeXYZs = bufferStorage.EdgeXYZs;
            // Returns with no line buffers built when no edges were collected.
            if (edgeXYZs.Count == 0)
                return;

            //Vertexbuffer (vb) with only position
            bufferStorage.FormatBits = VertexFormatBits.Position;
            // Edges use position-only vertices, so the size is floats per position vertex times
            // the total point count.
            int vertexSize = VertexPosition.GetSizeInFloats() * bufferStorage.VertexBufferCount;
            List<int> offsets = new List<int>();
            offsets.Add(0);

            bufferStorage.VertexBuffer = new VertexBuffer(vertexSize);
            bufferStorage.VertexBuffer.Map(vertexSize);

            VertexStreamPosition stream = bufferStorage.VertexBuffer.GetVertexStreamPosition();
            foreach (IList<XYZ> edgeXYZ in edgeXYZs)
            {
                foreach (XYZ xyz in edgeXYZ)
                {
                    stream.AddVertex(new VertexPosition(xyz));
                }

                // Same running sum as in ProcessFaces: edges of 3 and 5 points give offsets 0, 3,
                // 8.
                offsets.Add(offsets.Last<int>() + edgeXYZ.Count);
            }

            bufferStorage.VertexBuffer.Unmap();

            //IndexBuffer (ib) with only lines
            int shapeOffset = 0;

            // Line segments times the short ints in one IndexLine.
            bufferStorage.IndexBufferCount = bufferStorage.PrimitiveCount * IndexLine.GetSizeInShortInts();
            int indexSize = bufferStorage.IndexBufferCount;

            bufferStorage.IndexBuffer = new IndexBuffer(indexSize);
            bufferStorage.IndexBuffer.Map(indexSize);

            IndexStreamLine stream2 = bufferStorage.IndexBuffer.GetIndexStreamLine();
            foreach (IList<XYZ>? edgeXYZ in edgeXYZs)
            {
                int vertexOffset = offsets[shapeOffset];
                // Joins each point to the next. An edge of 3 points starting at offset 5 yields
                // lines (5, 6) and (6, 7), and an edge with one point yields none.
                for (int i = 1; i < edgeXYZ.Count; i++)
                {
                    stream2.AddLine(new IndexLine((int)vertexOffset + (i - 1), (int)vertexOffset + i));
                }

                shapeOffset++;
            }

            bufferStorage.IndexBuffer.Unmap();

            bufferStorage.VertexFormat = new VertexFormat(bufferStorage.FormatBits);
            bufferStorage.EffectInstance = new EffectInstance(bufferStorage.FormatBits);
        }

        /// <summary>
        /// Does nothing if a server already exists, so repeated calls neither register a second
        /// instance nor move the current one.
        /// </summary>
        public static void TurnOn(Autodesk.Revit.DB.Transform NewCoordinateSystem, double NewAxisLength)
        {
            if (VMREVIT.WorkplaneGraphicsServer == null)
            {
                // A new UIApplication is wrapped around the document's Application and handed to
                // the server, which keeps it for its later refresh calls.
                Autodesk.Revit.UI.UIApplication UIAPP = new UIApplication(VMREVIT.Document.Application);
                VMREVIT.WorkplaneGraphicsServer = CreateServer(UIAPP, NewCoordinateSystem, NewAxisLength);
                // Applies the stored step count to the new coordinate system, so a marker turned
                // off at 90 degrees comes back at 90 degrees.
                RotateToLastAngle();
                UIAPP.ActiveUIDocument.RefreshActiveView();
            }
        }
        public static void TurnOff()
        {
            if (VMREVIT.WorkplaneGraphicsServer != null)
            {
                Autodesk.Revit.UI.UIApplication UIAPP = new UIApplication(VMREVIT.Document.Application);
                // Unregister runs before the reference is cleared. The view is then refreshed so
                // the marker disappears without waiting for another event.
                VMREVIT.WorkplaneGraphicsServer.Unregister();
                VMREVIT.WorkplaneGraphicsServer = null;
                UIAPP.ActiveUIDocument.RefreshActiveView();
            }
        }
        /// <summary>
        /// This keeps the multiplier in 0 to 7, that is 0 to 315 degrees in 45-degree steps.
        /// Leaving the range wraps round the full turn: 7 + 1 gives 0, and 0 - 1 gives 7.
        /// </summary>
        private static void AdjustLastAngleMultiplier(int Adjustment)
        {
            // The + 8 keeps the sum non-negative before the remainder, since C# % keeps the sign
            // of the dividend and -1 % 8 would stay -1.
            LastAngleMultiplier = (LastAngleMultiplier + Adjustment + 8) % 8;
        }
        /// <summary>
        /// Reads VMREVIT.WorkplaneGraphicsServer directly, so TurnOn must have created the server
        /// first.
        /// </summary>
        public static void RotateForwards()
        {
            // Turns 45 degrees about the workplane's own Z axis through its origin. Rotating
            // BasisZ about itself leaves it unchanged, and the origin is not touched, so the
            // workplane only turns within its plane.
            Transform rotate45 = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisZ, RevitMethods.DegreesToRadians(45), VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.Origin);
            VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisX = rotate45.OfVector(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisX);
            VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisY = rotate45.OfVector(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisY);
            VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisZ = rotate45.OfVector(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisZ);

            // Sets the flag and refreshes at once so the turned marker shows immediately; the step
            // count is updated last.
            VMREVIT.WorkplaneGraphicsServer.NeedsUpdate = true;
            VMREVIT.WorkplaneGraphicsServer.UIAPP.ActiveUIDocument.RefreshActiveView();

            AdjustLastAngleMultiplier(1);
        }
        public static void RotateBackwards()
        {
            // Same steps as RotateForwards but with -45 degrees, and the step count goes down by
            // one.
            Transform rotateminus45 = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisZ, RevitMethods.DegreesToRadians(-45), VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.Origin);
            VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisX = rotateminus45.OfVector(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisX);
            VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisY = rotateminus45.OfVector(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisY);
            VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisZ = rotateminus45.OfVector(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisZ);

            VMREVIT.WorkplaneGraphicsServer.NeedsUpdate = true;
            VMREVIT.WorkplaneGraphicsServer.UIAPP.ActiveUIDocument.RefreshActiveView();

            AdjustLastAngleMultiplier(-1);
        }
        public static void RotateToLastAngle()
        {
            // A count of 0 means no turn, so nothing is changed or refreshed.
            if (LastAngleMultiplier == 0)
                return;

            // Applies the whole stored angle in one turn to the coordinate system just passed to
            // TurnOn, so a count of 3 gives 135 degrees.
            int FinalAngle = 45 * LastAngleMultiplier;

            Transform W_to_RotateToStoredAngle = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisZ, RevitMethods.DegreesToRadians(FinalAngle), VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.Origin);
            VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisX = W_to_RotateToStoredAngle.OfVector(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisX);
            VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisY = W_to_RotateToStoredAngle.OfVector(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisY);
            VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisZ = W_to_RotateToStoredAngle.OfVector(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisZ);

            VMREVIT.WorkplaneGraphicsServer.NeedsUpdate = true;
            VMREVIT.WorkplaneGraphicsServer.UIAPP.ActiveUIDocument.RefreshActiveView();
        }

        #endregion //Revit internals
    }

    /// <summary>
    /// A structure to hold the mesh and associated information used to draw the geometry.
    /// </summary>
    class MeshInfo
    {
        public Mesh Mesh;
        public XYZ Normal;
        public ColorWithTransparency ColorWithTransparency;
        /// <summary>
        /// One instance is created per triangulated face in CreateBufferStorageForSolid, and
        /// ProcessFaces reads its Mesh and ColorWithTransparency.
        /// </summary>
        public MeshInfo(Mesh mesh, XYZ normal, ColorWithTransparency color)
        {
            Mesh = mesh;
            Normal = normal;
            ColorWithTransparency = color;
        }
    }
}
