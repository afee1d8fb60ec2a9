/*
 * Draws markers for a single selected MEP element through Revit's DirectContext3D service:
 * coordinate-axis triads and a larger grey sphere at its end connectors, and coloured spheres at
 * layout points computed by MepElement. Toggle reads two user settings and either creates and
 * registers the server, keeping it in VMREVIT.GraphicsServer, or unregisters it. InitGeo builds
 * the marker template solids once at creation. On every RenderScene call those templates are moved
 * onto the element's connectors or points, triangulated and tessellated into face and edge
 * buffers, and the face buffer is flushed to the view. RenderScene re-arms NeedsUpdate and the
 * Idling handler then refreshes the active plan, 3D or section view, so the markers follow
 * selection changes; any exception while rendering unregisters the server.
 */
namespace WELVANOR
{
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.Attributes;


	/// A DirectContext3D server that draws markers for the selected MEP element
	public class VMGraphicsServer : IDirectContext3DServer
	{

	/// <summary>
	/// Face triangles for the current pass. CreateGeo replaces this storage on every call,
	/// CreateBufferStorageForSolid fills it and ProcessFaces turns it into GPU buffers.
	/// </summary>
	private RenderingPassBufferStorage FaceBufferStorage;

	/// <summary>
	/// Edge polylines collected alongside the faces and turned into a line index buffer by
	/// ProcessEdges.
	/// </summary>
	private RenderingPassBufferStorage EdgeBufferStorage;

	/// <summary>
	/// Set only by CreateServer; while it is null, GetSelectedMepElement returns null and nothing
	/// is drawn.
	/// </summary>
	private UIApplication UIAPP;

	/// <summary>
	/// Template solids built once by InitGeo. Each shaft and cone pair is a rotated copy of the +Z
	/// shaft from GetAxis and the cone from GetArrow, and is later placed on each connector through
	/// that connector's coordinate system.
	/// </summary>
	private Solid XAxisSolid;

	private Solid XAxisArrowSolid;

	/// <summary>
	/// Mirror of the +X pair, pointing along -X because InitGeo rotates these by -90° about Y.
	/// </summary>
	private Solid XAxisNegateSolid;

	private Solid XAxisNegateArrowSolid;

	private Solid YAxisSolid;

	private Solid YAxisArrowSolid;

	/// <summary>
	/// Pointing along -Y, because InitGeo rotates +Z by +90° about X for these.
	/// </summary>
	private Solid YAxisNegateSolid;

	private Solid YAxisNegateArrowSolid;

	private Solid ZAxisSolid;

	private Solid ZAxisArrowSolid;

	/// <summary>
	/// Sphere of radius PointDiameter, twice the size of the point spheres, drawn in grey at the
	/// first end connector.
	/// </summary>
	private Solid C1Solid;

	/// <summary>
	/// Point spheres of diameter PointDiameter. Within each group of five, the draw methods colour
	/// the unsuffixed one white and A to D green, red, blue and yellow, matching list indices 0 to
	/// 4.
	/// </summary>
	private Solid VMPointC1;
	private Solid VMPointC1A;
	private Solid VMPointC1B;
	private Solid VMPointC1C;
	private Solid VMPointC1D;

	/// <summary>
	/// Spheres for the points returned by GetC2LayoutPoints; the hanger branch uses only VMPointC2,
	/// at the end connector with index 2.
	/// </summary>
	private Solid VMPointC2;
	private Solid VMPointC2A;
	private Solid VMPointC2B;
	private Solid VMPointC2C;
	private Solid VMPointC2D;

	/// <summary>
	/// Spheres for the mid layout points, also reused by CreateHangerPointGeo for a hanger's
	/// primary layout points.
	/// </summary>
	private Solid VMPointMP;
	private Solid VMPointMPA;
	private Solid VMPointMPB;
	private Solid VMPointMPC;
	private Solid VMPointMPD;

	/// <summary>
	/// Starts true, so the first Idling event after creation refreshes the view. RenderScene sets
	/// it again after every pass and the Idling handler clears it.
	/// </summary>
	private bool NeedsUpdate = true;
	/// <summary>
	/// Base size in Revit internal units (feet) from which every marker dimension derives: shafts
	/// 0.025 across and 0.1 long, cone bases 0.05 across, point spheres 0.05 across and the
	/// connector sphere 0.1 across.
	/// </summary>
	private double PointDiameter = 0.05;


	/// <summary>
	/// Returning true lets the server draw in any view; the Idling handler limits its refreshes to
	/// plan, 3D and section views.
	/// </summary>
	public bool CanExecute(View dBView)
			{
				return true;
			}


	public string GetApplicationId()
      {
      return "";
      }


		public Outline GetBoundingBox(View dBView)
			{
				return null;
			}


    public string GetDescription()
      {
			return "VM GRAPHICS SERVER";
      }


    public string GetName()
      {
			return "VM GRAPHICS SERVER";
      }


    /// <summary>
    /// Fixed identifier. CreateServer adds this same value to the active server list, so it must
    /// match the id of the registered instance.
    /// </summary>
    public Guid GetServerId()
      {
	         return new System.Guid("C869D400-E7F0-49D8-9C9C-65B18C8F2E80");
      }


    public ExternalServiceId GetServiceId()
      {
			return ExternalServices.BuiltInExternalServices.DirectContext3DService;
      }


    public string GetSourceId()
      {
      return "";
      }


    public string GetVendorId()
      {
			return "MELRALOR";
      }


    /// <summary>
    /// The markers are built with transparency 0, so they are requested only in the opaque pass.
    /// </summary>
    public bool UseInTransparentPass(View dBView)
      {
    	  return false;
      }


    public bool UsesHandles()
      {
    	  return false;
      }



    public VMGraphicsServer()
      {
      }


    /// <summary>
    /// Registers a new server with the DirectContext3D service and activates it by appending its id
    /// to the current active ids, which keeps servers that are already active switched on. The
    /// template geometry is then built, and the Idling handler is hooked so that refreshes follow
    /// renders.
    /// </summary>
    static VMGraphicsServer CreateServer(UIApplication NewUIApp)
      {
	      ExternalService ExtService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);

	      VMGraphicsServer Server = new VMGraphicsServer();

	      Server.UIAPP = NewUIApp;

	      ExtService.AddServer(Server);

	      // The cast treats the DirectContext3D service as a multi-server service, because only
	      // that type exposes the active-server list read and written here.
	      MultiServerService SvcMulServers = (ExtService as MultiServerService);
	      IList<Guid> ActiveServerIds = SvcMulServers.GetActiveServerIds();
	      ActiveServerIds.Add(Server.GetServerId());
	      SvcMulServers.SetActiveServers(ActiveServerIds);

	      Server.InitGeo();

	      VMREVIT.UICAPP.Idling += Server.UICAPP_Idling;

	      return Server;
      }


    /// <summary>
    /// Runs on every Idling event, but requests a refresh only once per render pass, because
    /// RenderScene sets NeedsUpdate and this handler clears it. Other view types, such as sheets or
    /// schedules, never trigger a refresh, though the flag is still cleared.
    /// </summary>
    void UICAPP_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
      {
	      if (NeedsUpdate == true)
	      {
			    if (VMREVIT.Document.ActiveView is ViewPlan || (VMREVIT.Document.ActiveView is View3D) || (VMREVIT.Document.ActiveView is ViewSection))
			    {
			     UIAPP.ActiveUIDocument.RefreshActiveView();
			    }

				  NeedsUpdate = false;
	      }       
      }


    /// <summary>
    /// Unhooks Idling, then removes every registered DirectContext3D server that is a
    /// VMGraphicsServer instance, not just this one. If the service is not a multi-server service,
    /// only the Idling handler is removed.
    /// </summary>
    void Unregister()
      {
	      VMREVIT.UICAPP.Idling -= UICAPP_Idling;

	      ExternalServiceId ServiceId = ExternalServices.BuiltInExternalServices.DirectContext3DService;
	      MultiServerService MulServers = ExternalServiceRegistry.GetService(ServiceId) as MultiServerService;

	      if (MulServers == null)
		      return;

	      IList<Guid> RegisteredIdList = MulServers.GetRegisteredServerIds();

	      foreach (Guid Id in RegisteredIdList)
	      {
		      VMGraphicsServer Server = MulServers.GetServer(Id) as VMGraphicsServer;
		      if (Server != null)
		      {
			      MulServers.RemoveServer(Id);
		      }
	      }
      }


		/// <summary>
		/// Turns the markers on when either the attacher axes setting or the layout points setting
		/// is enabled, and off only when both are cleared.
		/// </summary>
		public static void Toggle()
			{
				if (WELVANOR.Properties.Settings.Default.AttacherSetting || Properties.Settings.Default.ShowPointsSetting)
				 {
					   VMGraphicsServer.TurnOn();
				 }
					else
					 {
					   VMGraphicsServer.TurnOff();
					 }
			}


		 //TURN ON
		static void TurnOn()
			{
	      // The UIApplication is built from the active document's application. An existing
	      // instance in VMREVIT.GraphicsServer is reused, so repeated calls do not register a
	      // second server.
	      UIApplication UIAPP = new UIApplication(VMREVIT.Document.Application);

	      if (VMREVIT.GraphicsServer == null)
		      VMREVIT.GraphicsServer = CreateServer(UIAPP);

	      // Refreshing redraws the view right away, so the change is visible without waiting for
	      // the next render.
	      UIAPP.ActiveUIDocument.RefreshActiveView();
			}


		static void TurnOff()
			{
				UIApplication UIAPP = new UIApplication(VMREVIT.Document.Application);
				// Clearing the shared reference after unregistering lets a later TurnOn create and
				// register a fresh server.
				if (VMREVIT.GraphicsServer != null)
				{
					VMREVIT.GraphicsServer.Unregister();
					VMREVIT.GraphicsServer = null;
				}

				UIAPP.ActiveUIDocument.RefreshActiveView();
			}


		/// <summary>
		/// Returns the MepElement wrapper only when exactly one element is selected and
		/// MepElement.GetMepElement returns non-null for it. An empty or multiple selection, a
		/// missing UI document or an unset UIAPP all give null, and RenderScene then draws nothing.
		/// The element is resolved through VMREVIT.Document, not through the UI document's own
		/// document.
		/// </summary>
		private MepElement GetSelectedMepElement()
			{
	      if (UIAPP == null)
		      return null;

				if ((UIAPP.ActiveUIDocument == null) || (UIAPP.ActiveUIDocument.Selection == null ))
		      return null;

        List<ElementId> ElementIdList = UIAPP.ActiveUIDocument.Selection.GetElementIds().ToList();

              if (ElementIdList.Count == 1)
               {
                 ElementId ElementId = ElementIdList.First();
                 Element Element = VMREVIT.Document.GetElement(ElementId);

                   if (Element == null)
                     return null;

                   MepElement MepElement = MepElement.GetMepElement(Element);

                   if (MepElement == null)
                     return null;

				return MepElement;
               }

              return null;
			}


		/// <summary>
		/// Builds the template solids at the origin; the translation Trans is by the zero vector,
		/// so it leaves positions unchanged. Axes are modelled along +Z and then rotated: +90°
		/// about Y gives +X, -90° about Y gives -X, -90° about X gives +Y and +90° about X gives
		/// -Y.
		/// </summary>
		private void InitGeo()
      {
	      Transform Trans = Transform.CreateTranslation(new XYZ(0, 0, 0));

	      ZAxisSolid = SolidUtils.CreateTransformed(GetAxis(), Trans);
	      ZAxisArrowSolid = SolidUtils.CreateTransformed(GetArrow(), Trans);

	      C1Solid = SolidUtils.CreateTransformed(GetC1Sphere(), Trans);

			  // Rotating (0,0,1) by +π/2 about Y gives x = sin(π/2) = 1 and z = cos(π/2) = 0, so
			  // this shaft lies along +X.
			  Transform xRotTransform = Transform.CreateRotation(XYZ.BasisY, +Math.PI / 2);
			  XAxisSolid = SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetAxis(), xRotTransform), Trans);
			  XAxisArrowSolid = SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetArrow(), xRotTransform), Trans);

			  Transform xRotTransform2 = Transform.CreateRotation(XYZ.BasisY, -Math.PI / 2);
			  XAxisNegateSolid = SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetAxis(), xRotTransform2), Trans);
			  XAxisNegateArrowSolid = SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetArrow(), xRotTransform2), Trans);

			  // Rotating (0,0,1) by -π/2 about X gives y = -sin(-π/2) = 1, so this shaft lies
			  // along +Y; the +π/2 rotation below gives -Y.
			  Transform yRotTransform = Transform.CreateRotation(XYZ.BasisX, -Math.PI / 2);
			  YAxisSolid = SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetAxis(), yRotTransform), Trans);
			  YAxisArrowSolid = SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetArrow(), yRotTransform), Trans);

			  Transform yRotTransform2 = Transform.CreateRotation(XYZ.BasisX, +Math.PI / 2);
			  YAxisNegateSolid = SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetAxis(), yRotTransform2), Trans);
			  YAxisNegateArrowSolid = SolidUtils.CreateTransformed(SolidUtils.CreateTransformed(GetArrow(), yRotTransform2), Trans);


      // Fifteen identical spheres of diameter PointDiameter, one per point-marker field, in three
      // groups of five.
      VMPointC1 = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointC1A = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointC1B = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointC1C = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointC1D = SolidUtils.CreateTransformed(GetSphere(), Trans);

      VMPointC2 = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointC2A = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointC2B = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointC2C = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointC2D = SolidUtils.CreateTransformed(GetSphere(), Trans);

      VMPointMP = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointMPA = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointMPB = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointMPC = SolidUtils.CreateTransformed(GetSphere(), Trans);
      VMPointMPD = SolidUtils.CreateTransformed(GetSphere(), Trans);
      }


		/// <summary>
		/// Builds the axis shaft. A circle of radius PointDiameter/4 (0.0125) in the XY plane,
		/// closed from two half arcs, is extruded along +Z by 2 × PointDiameter, giving a rod from
		/// z = 0 to z = 0.1.
		/// </summary>
		private Solid GetAxis()
			{
				List<CurveLoop> CurveLoopList = new List<CurveLoop>();
				CurveLoop AxisCurveLoop = new CurveLoop();
				AxisCurveLoop.Append(Arc.Create(XYZ.Zero, 
				                                (PointDiameter/4), 
				                                0, 
				                                (Math.PI), 
				                                XYZ.BasisX, 
				                                XYZ.BasisY));
				AxisCurveLoop.Append(Arc.Create(XYZ.Zero, 
				                                (PointDiameter/4), 
				                                Math.PI, 
				                                (2 * Math.PI), 
				                                XYZ.BasisX, 
				                                XYZ.BasisY));
				CurveLoopList.Add(AxisCurveLoop);
				Solid AxisSolid = GeometryCreationUtilities.CreateExtrusionGeometry(CurveLoopList, XYZ.BasisZ, PointDiameter * 2);

				return AxisSolid;
			}


		/// <summary>
		/// Builds the arrowhead as a blend from a circle of radius PointDiameter/2 (0.025) at z =
		/// 0.1, the top of the shaft, to a circle of radius 0.001 at z = 0.15. The result is close
		/// to a cone whose tip keeps a tiny nonzero radius.
		/// </summary>
		private Solid GetArrow()
			{
				List<CurveLoop> CurveLoopList1 = new List<CurveLoop>();
				CurveLoop CurveLoop1 = new CurveLoop();
				CurveLoop1.Append(Arc.Create(new XYZ(0, 0, (PointDiameter * 2)), 
				                                (PointDiameter/2), 
				                                0, 
				                                (Math.PI), 
				                                XYZ.BasisX, 
				                                XYZ.BasisY));
				CurveLoop1.Append(Arc.Create(new XYZ(0, 0, (PointDiameter * 2)), 
				                                (PointDiameter/2), 
				                                Math.PI, 
				                                (2 * Math.PI), 
				                                XYZ.BasisX, 
				                                XYZ.BasisY));
				CurveLoopList1.Add(CurveLoop1);

				List<CurveLoop> CurveLoopList2 = new List<CurveLoop>();
				CurveLoop CurveLoop2 = new CurveLoop();
				CurveLoop2.Append(Arc.Create(new XYZ(0, 0, (PointDiameter * 2) + PointDiameter), 
				                                (0.001), 
				                                (0), 
				                                (Math.PI), 
				                                XYZ.BasisX, 
				                                XYZ.BasisY));
				CurveLoop2.Append(Arc.Create(new XYZ(0, 0, (PointDiameter * 2) + PointDiameter), 
				                                (0.001), 
				                                Math.PI, 
				                                (2 * Math.PI), 
				                                XYZ.BasisX, 
				                                XYZ.BasisY));
				CurveLoopList2.Add(CurveLoop2);

				Solid ArrowSolid = GeometryCreationUtilities.CreateBlendGeometry(CurveLoop1, CurveLoop2, null);

				return ArrowSolid;
			}


        /// <summary>
        /// Builds a sphere of diameter PointDiameter. A half circle from (0,0,-0.025) through
        /// (0.025,0,0) to (0,0,0.025) is closed by a line back along the Z axis, and that profile
        /// is revolved a full turn around the frame's Z axis.
        /// </summary>
        Solid GetSphere()
        {
            Frame FormUContours = new Frame(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

            List<CurveLoop> UContours = new List<CurveLoop>();

            // Initial the U-shape contours.
            CurveLoop UContour = new CurveLoop();

            // Initial the contour which is a half-circle.
            Arc UArc = Arc.Create(new XYZ(0, 0, -PointDiameter/2),
            	new XYZ(0, 0, PointDiameter/2),
                new XYZ(PointDiameter/2, 0, 0));

            // Connect above two parts together so as to form the U-shape contours
            Line ULine = Line.CreateBound(UArc.GetEndPoint(1), UArc.GetEndPoint(0));

            UContour.Append(UArc);
            UContour.Append(ULine);
            UContours.Add(UContour);

            // Create the form by rotating the half-circle 360 degrees around the Z axis.
            Solid SphereSolid = GeometryCreationUtilities.CreateRevolvedGeometry(FormUContours, UContours, 0, 2.0 * Math.PI);

            return SphereSolid;
        }


		/// <summary>
		/// Same revolution as GetSphere but with radius PointDiameter instead of PointDiameter/2,
		/// so the connector marker is 0.1 across, twice the size of a point sphere.
		/// </summary>
		Solid GetC1Sphere()
        {
            Frame FormUContours = new Frame(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

            List<CurveLoop> UContours = new List<CurveLoop>();

            // Initial the U-shape contours.
            CurveLoop UContour = new CurveLoop();

            // Initial the contour which is a half-circle.
            Arc UArc = Arc.Create(new XYZ(0, 0, -PointDiameter),
            	new XYZ(0, 0, PointDiameter),
                new XYZ(PointDiameter, 0, 0));

            // Connect above two parts together so as to form the U-shape contours
            Line ULine = Line.CreateBound(UArc.GetEndPoint(1), UArc.GetEndPoint(0));

            UContour.Append(UArc);
            UContour.Append(ULine);
            UContours.Add(UContour);

            // Create the form by rotating the half-circle 360 degrees around the Z axis.
            Solid SphereSolid = GeometryCreationUtilities.CreateRevolvedGeometry(FormUContours, UContours, 0, 2.0 * Math.PI);

            return SphereSolid;
        }


        /// <summary>
        /// Starts fresh buffer storages for this pass with the current display style, then fills
        /// them: ordinary elements get connector axes and layout points, while fabrication hangers
        /// get only their point markers. ProcessFaces and ProcessEdges must run last, because they
        /// size the GPU buffers from the counts the fill methods accumulate.
        /// </summary>
        void CreateGeo(MepElement MepElement, DisplayStyle DS)
        {
	      FaceBufferStorage = new RenderingPassBufferStorage(DS);
	      EdgeBufferStorage = new RenderingPassBufferStorage(DS);

	      if (!(MepElement.IsFabHanger()))
	      {
		      CreateAttacherGeo(MepElement);
		      CreatePointGeo(MepElement);
	      }
	      else
	      {
		      CreateHangerPointGeo(MepElement);
	      }

	      ProcessFaces(FaceBufferStorage);
	      ProcessEdges(EdgeBufferStorage);
        }


		/// <summary>
		/// Does nothing unless AttacherSetting is on. The first end connector gets the large grey
		/// sphere. Every end connector gets blue Z, red X and green Y shafts with arrowheads,
		/// placed by its coordinate system, so the triad shows that connector's own orientation.
		/// </summary>
		void CreateAttacherGeo(MepElement MepElement)
        {
			if (!(WELVANOR.Properties.Settings.Default.AttacherSetting))
			 return;

            List<Connector> Connectors =  MepElement.ConnectorManager.Connectors.GetEndConnectors();
            // First() throws on an element without end connectors; RenderScene's catch then
            // unregisters the server.
            Connector PrimaryConnector = Connectors.First();

	      // Transparency 0 keeps the marker opaque, and the grey 128,128,128 sets it apart from
	      // the coloured axes.
	      CreateBufferStorageForSolid(SolidUtils.CreateTransformed(C1Solid, PrimaryConnector.CoordinateSystem), new ColorWithTransparency(128, 128, 128, 0));

	      foreach (Connector Connector in Connectors)
		      {

			      CreateBufferStorageForSolid(SolidUtils.CreateTransformed(ZAxisSolid, Connector.CoordinateSystem),
			                                  new Autodesk.Revit.DB.ColorWithTransparency(0, 0, 255, 0)); //Z Blue

			      CreateBufferStorageForSolid(SolidUtils.CreateTransformed(ZAxisArrowSolid, Connector.CoordinateSystem),
			                                  new Autodesk.Revit.DB.ColorWithTransparency(0, 0, 255, 0)); //Z Blue


			      CreateBufferStorageForSolid(SolidUtils.CreateTransformed(XAxisSolid, Connector.CoordinateSystem), 
			                                  new Autodesk.Revit.DB.ColorWithTransparency(255, 0, 0, 0)); //X Red


			      CreateBufferStorageForSolid(SolidUtils.CreateTransformed(XAxisArrowSolid, Connector.CoordinateSystem), 
			                                  new Autodesk.Revit.DB.ColorWithTransparency(255, 0, 0, 0)); //X Red


			      CreateBufferStorageForSolid(SolidUtils.CreateTransformed(YAxisSolid, Connector.CoordinateSystem), 
			                                  new Autodesk.Revit.DB.ColorWithTransparency(0, 255, 0, 0)); //Y Green


			      CreateBufferStorageForSolid(SolidUtils.CreateTransformed(YAxisArrowSolid, Connector.CoordinateSystem), 
			                                  new Autodesk.Revit.DB.ColorWithTransparency(0, 255, 0, 0)); //Y Green
			    
		      }
        }


        /// <summary>
        /// Does nothing unless ShowPointsSetting is on. Draws up to three groups of five spheres:
        /// the primary layout points, plus the mid points and C2 points derived from them. Each
        /// list must hold at least five points; a shorter one throws, and RenderScene's catch
        /// unregisters the server.
        /// </summary>
        void CreatePointGeo(MepElement MepElement)
        {

	      if (!(Properties.Settings.Default.ShowPointsSetting))
	      	return;

	      List<XYZ> PointList = MepElement.GetPrimaryConnectorLayoutPoints();

	      if (PointList != null)
	      {

	      	CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC1,  Transform.CreateTranslation(PointList[0])),
                                      new Autodesk.Revit.DB.ColorWithTransparency(255, 255, 255, 0));

					CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC1A,  Transform.CreateTranslation(PointList[1])),
                                      new Autodesk.Revit.DB.ColorWithTransparency(0, 255, 0, 0));

	     	 CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC1B,  Transform.CreateTranslation(PointList[2])),
                                      new Autodesk.Revit.DB.ColorWithTransparency(255, 0, 0, 0));

					CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC1C,  Transform.CreateTranslation(PointList[3])),
                                      new Autodesk.Revit.DB.ColorWithTransparency(0, 0, 255, 0));

					CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC1D,  Transform.CreateTranslation(PointList[4])),
                                      new Autodesk.Revit.DB.ColorWithTransparency(255, 255, 0, 0));


					// The mid and C2 lists are derived from the primary list and checked for null
					// separately, so either group can be missing while the others are still drawn.
					List<XYZ> MidPointList = MepElement.GetMidLayoutPoints(PointList);

				 if (MidPointList != null)
				   {
				    CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointMP,  Transform.CreateTranslation(MidPointList[0])),
	                                      new Autodesk.Revit.DB.ColorWithTransparency(255, 255, 255, 0));

						CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointMPA,  Transform.CreateTranslation(MidPointList[1])),
	                                      new Autodesk.Revit.DB.ColorWithTransparency(0, 255, 0, 0));

		     	 CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointMPB,  Transform.CreateTranslation(MidPointList[2])),
	                                      new Autodesk.Revit.DB.ColorWithTransparency(255, 0, 0, 0));

						CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointMPC,  Transform.CreateTranslation(MidPointList[3])),
	                                      new Autodesk.Revit.DB.ColorWithTransparency(0, 0, 255, 0));

						CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointMPD,  Transform.CreateTranslation(MidPointList[4])),
	                                      new Autodesk.Revit.DB.ColorWithTransparency(255, 255, 0, 0));
					   }


						List<XYZ> C2PointList = MepElement.GetC2LayoutPoints(PointList);

						if (C2PointList != null)
						 {

						 	CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC2,  Transform.CreateTranslation(C2PointList[0])),
						                        new Autodesk.Revit.DB.ColorWithTransparency(255, 255, 255, 0));

						CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC2A,  Transform.CreateTranslation(C2PointList[1])),
						                        new Autodesk.Revit.DB.ColorWithTransparency(0, 255, 0, 0));

						CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC2B,  Transform.CreateTranslation(C2PointList[2])),
						                        new Autodesk.Revit.DB.ColorWithTransparency(255, 0, 0, 0));
						CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC2C,  Transform.CreateTranslation(C2PointList[3])),
						                        new Autodesk.Revit.DB.ColorWithTransparency(0, 0, 255, 0));

						CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC2D,  Transform.CreateTranslation(C2PointList[4])),
						                        new Autodesk.Revit.DB.ColorWithTransparency(255, 255, 0, 0));
						}

	      }
        }


		/// <summary>
		/// Hanger variant: the five primary layout points use the VMPointMP spheres. The origins of
		/// the end connectors at index 1 and 2, when present, get white spheres, and index 0 gets
		/// none. Example: a hanger with two end connectors shows the five points plus one sphere at
		/// connector 1.
		/// </summary>
		void CreateHangerPointGeo(MepElement MepElement)
		    {

		      if (!(Properties.Settings.Default.ShowPointsSetting))
		      	return;

		      List<XYZ> PointList = MepElement.GetPrimaryConnectorLayoutPoints();

		      if (PointList != null)
		      {

		        	CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointMP,  Transform.CreateTranslation(PointList[0])),
		                                        new Autodesk.Revit.DB.ColorWithTransparency(255, 255, 255, 0));

						  CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointMPA,  Transform.CreateTranslation(PointList[1])),
		                                        new Autodesk.Revit.DB.ColorWithTransparency(0, 255, 0, 0));

			     	  CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointMPB,  Transform.CreateTranslation(PointList[2])),
		                                        new Autodesk.Revit.DB.ColorWithTransparency(255, 0, 0, 0));

						  CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointMPC,  Transform.CreateTranslation(PointList[3])),
		                                        new Autodesk.Revit.DB.ColorWithTransparency(0, 0, 255, 0));

						  CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointMPD,  Transform.CreateTranslation(PointList[4])),
		                                        new Autodesk.Revit.DB.ColorWithTransparency(255, 255, 0, 0));

		        List<Connector> Connectors =  MepElement.ConnectorManager.Connectors.GetEndConnectors();

						   if (Connectors.Count > 1)
		                   {
		                   	 Connector Connector = Connectors[1];

		                     CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC1,  Transform.CreateTranslation(Connector.Origin)),
		                                        new Autodesk.Revit.DB.ColorWithTransparency(255, 255, 255, 0));

		                      if (Connectors.Count > 2)
		                        {
		                        	Connector = Connectors[2];
		                                CreateBufferStorageForSolid(SolidUtils.CreateTransformed(VMPointC2,  Transform.CreateTranslation(Connector.Origin)),
		                                        new Autodesk.Revit.DB.ColorWithTransparency(255, 255, 255, 0));

		                        }

		                   }

		      }
		    }




		/// <summary>
		/// Appends one solid to both storages. Each face is triangulated at the finest level of
		/// detail (1) and stored with its colour and a normal sampled at the centre of its UV
		/// bounding box, and each edge is tessellated into a polyline. Counts accumulate here
		/// because the Process methods size their buffers from them; a polyline of 5 points adds 5
		/// vertices and 4 segments.
		/// </summary>
		void CreateBufferStorageForSolid(Solid Solid, ColorWithTransparency CWT)
      	{
      	//create a mesh for each face of the solid
      	foreach (Autodesk.Revit.DB.Face Face in Solid.Faces)
      	{
      		Mesh Mesh = Face.Triangulate(1);
		        BoundingBoxUV BBoxUV = Face.GetBoundingBox();
		        UV UV = 0.5 * (BBoxUV.Min + BBoxUV.Max);
		        XYZ XYZ = Face.ComputeNormal(UV);
		        MeshInfo MeshInfo = new MeshInfo(Mesh, XYZ, CWT);
		        FaceBufferStorage.Meshes.Add(MeshInfo);
		        FaceBufferStorage.VertexBufferCount += Mesh.Vertices.Count;
		        FaceBufferStorage.PrimitiveCount += Mesh.NumTriangles;
      	}

      	foreach (Autodesk.Revit.DB.Edge Edge in Solid.Edges)
      	{
	        IList<XYZ> XYZs = Edge.Tessellate();
	        EdgeBufferStorage.VertexBufferCount += XYZs.Count;
	        EdgeBufferStorage.PrimitiveCount += XYZs.Count - 1;
	        EdgeBufferStorage.EdgeXYZs.Add(XYZs);
      	}
      	}


      /// <summary>
      /// Packs every face mesh into one coloured vertex buffer and one triangle index buffer. When
      /// nothing was added it returns without creating buffers, and RenderScene copes with that
      /// because it flushes only when PrimitiveCount is positive.
      /// </summary>
      void ProcessFaces(RenderingPassBufferStorage bufferStorage)
      {
      	List<MeshInfo> Meshes = bufferStorage.Meshes;
	      // Offsets[i] is the position of mesh i's first vertex in the shared buffer, needed
	      // because each mesh numbers its triangle indices from 0.
	      List<int> Offsets = new List<int>();

	      if (Meshes.Count == 0)
		      return;

	      bufferStorage.FormatBits = VertexFormatBits.PositionColored;
	      // Buffer sizes are counted in floats, so the vertex count is multiplied by the number of
	      // floats in one position-and-colour vertex.
	      int bufferSize = VertexPositionColored.GetSizeInFloats() * bufferStorage.VertexBufferCount;
	      Offsets.Add(0);

	      bufferStorage.VertexBuffer = new VertexBuffer(bufferSize);
	      // The buffer must be mapped before the stream can write into it, and it is unmapped
	      // again before drawing.
	      bufferStorage.VertexBuffer.Map(bufferSize);

	      VertexStreamPositionColored vertexStream = bufferStorage.VertexBuffer.GetVertexStreamPositionColored();

	      foreach (MeshInfo MeshInfo in Meshes)
	      {
		      Mesh Mesh = MeshInfo.Mesh;
		      foreach (XYZ Position in Mesh.Vertices)
		      {
			      vertexStream.AddVertex(new VertexPositionColored(Position, MeshInfo.ColorWithTransparency));
		      }
		      // Running total: meshes with 10 and 6 vertices give offsets 0, 10 and 16.
		      Offsets.Add(Offsets.Last() + Mesh.Vertices.Count);
	      }

	      bufferStorage.VertexBuffer.Unmap();

	      int meshSizeIndex = 0;
	      // Index buffer size is counted in short ints: the triangle count from
	      // CreateBufferStorageForSolid times the short ints one IndexTriangle takes.
	      bufferStorage.IndexBufferCount = bufferStorage.PrimitiveCount * IndexTriangle.GetSizeInShortInts();
	      int indexBufferSize = bufferStorage.IndexBufferCount;
	      bufferStorage.IndexBuffer = new IndexBuffer(indexBufferSize);
	      bufferStorage.IndexBuffer.Map(indexBufferSize);

	      IndexStreamTriangle streamTriangle = bufferStorage.IndexBuffer.GetIndexStreamTriangle();

	      foreach (MeshInfo MeshInfo in Meshes)
	      {
		      Mesh Mesh = MeshInfo.Mesh;
		      int offset = Offsets[meshSizeIndex];
		      for (int triangle = 0; triangle < Mesh.NumTriangles; triangle++)
		      {
			      MeshTriangle meshTriangle = Mesh.get_Triangle(triangle);
			      // Mesh-local indices are shifted by the mesh's offset, so with offset 10 the
			      // local triangle (0,1,2) becomes (10,11,12). Each index is read as unsigned,
			      // widened to long for the addition and narrowed back to int.
			      streamTriangle.AddTriangle(new IndexTriangle(((int) ((long) offset + (long) (uint) meshTriangle.get_Index(0))),
				                                          ((int) ((long) offset + (long) (uint) meshTriangle.get_Index(1))),
				                                          ((int) ((long) offset + (long) (uint) meshTriangle.get_Index(2)))));
		      }

		      ++meshSizeIndex;
	      }

	      bufferStorage.IndexBuffer.Unmap();
	      // The vertex format and the effect are built from the same format bits as the vertex
	      // data, so FlushBuffer reads the buffer with a matching layout.
	      bufferStorage.VertexFormat = new VertexFormat(bufferStorage.FormatBits);
	      bufferStorage.EffectInstance = new EffectInstance(bufferStorage.FormatBits);
      }



      /// <summary>
      /// Same packing as ProcessFaces, but for edges: position-only vertices, and one line for each
      /// pair of consecutive polyline points.
      /// </summary>
      void ProcessEdges(RenderingPassBufferStorage bufferStorage)
		  {
		      List<IList<XYZ>> EdgeXYZs = bufferStorage.EdgeXYZs;

		      if (EdgeXYZs.Count == 0)
		        return;

		      bufferStorage.FormatBits = VertexFormatBits.Position;
		      int bufferSize = VertexPosition.GetSizeInFloats() * bufferStorage.VertexBufferCount;
		      List<int> Offsets = new List<int>();
		      Offsets.Add(0);

		      bufferStorage.VertexBuffer = new VertexBuffer(bufferSize);
		      bufferStorage.VertexBuffer.Map(bufferSize);
		      VertexStreamPosition VertexStream = bufferStorage.VertexBuffer.GetVertexStreamPosition();

		      foreach (IList<XYZ> X in EdgeXYZs)
		      {
		        foreach (XYZ Position in X)
		        {
		          VertexStream.AddVertex(new VertexPosition(Position));
		        }
		        Offsets.Add(Offsets.Last() + X.Count);
		      }

		      bufferStorage.VertexBuffer.Unmap();
		      int meshSizeIndex = 0;
		      bufferStorage.IndexBufferCount = bufferStorage.PrimitiveCount * IndexLine.GetSizeInShortInts();
		      int indexBufferSize = bufferStorage.IndexBufferCount;
		      bufferStorage.IndexBuffer = new IndexBuffer(indexBufferSize);
		      bufferStorage.IndexBuffer.Map(indexBufferSize);
		      IndexStreamLine streamLine = bufferStorage.IndexBuffer.GetIndexStreamLine();

		      foreach (IList<XYZ> X in EdgeXYZs)
		      {
		        int offset = Offsets[meshSizeIndex];
		        for (int i = 1; i < X.Count; ++i)
		        {
		          // A polyline of 3 points at offset 5 yields the lines (5,6) and (6,7).
		          streamLine.AddLine(new IndexLine(offset + (i - 1), offset + i));
		        }
		        ++meshSizeIndex;
		      }

		      bufferStorage.IndexBuffer.Unmap();
		      bufferStorage.VertexFormat = new VertexFormat(bufferStorage.FormatBits);
		      bufferStorage.EffectInstance = new EffectInstance(bufferStorage.FormatBits);
		   }



		 /// <summary>
		 /// Revit calls this to draw the view. The buffers are rebuilt from scratch for the current
		 /// selection and display style on every call, and only the face triangles are flushed.
		 /// NeedsUpdate is set even when nothing is selected, so the Idling handler keeps
		 /// requesting refreshes and a new selection appears without further action. Any exception
		 /// unregisters all VMGraphicsServer instances and unhooks Idling.
		 /// </summary>
		 public void RenderScene(View dBView, DisplayStyle displayStyle)
      {
      try
      {
				MepElement MepElement = GetSelectedMepElement();

				if (MepElement != null)
				{
					CreateGeo(MepElement, displayStyle);

				  // Skipping the flush when there are no primitives avoids passing the null
				  // buffers left behind when ProcessFaces returned early.
				  if (FaceBufferStorage.PrimitiveCount > 0)
				    DrawContext.FlushBuffer(FaceBufferStorage.VertexBuffer, FaceBufferStorage.VertexBufferCount, FaceBufferStorage.IndexBuffer, FaceBufferStorage.IndexBufferCount,
				                            FaceBufferStorage.VertexFormat, FaceBufferStorage.EffectInstance, PrimitiveType.TriangleList, 0, FaceBufferStorage.PrimitiveCount);
				}

				NeedsUpdate = true;

      }
      catch (System.Exception)
      {
	      Unregister();
      }


      }
    }
}
