/*
 * Traces straight runs of connected system parts in Revit along a direction, then places
 * fabrication hangers on the straights of a run. A SystemRun walks from a seed part through
 * SystemPart.GetNextPart and stops at taps and elbows, using TraversalConnectors to sort each
 * part's connectors into entry, exit and branches. HangIt then builds a HangerRun, which wraps
 * each usable straight in a HangerStraight holding its hanger spec, hanger button and the
 * Clearance zones where no hanger may sit. Placement goes through the straights in run order. Each
 * position is measured from that straight's entry connector and spaced from the shared
 * HangerRun.LastHanger, which every successful placement updates.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;


using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
  /// <summary>
  /// Sorts a part's connectors by travel direction into the one it is entered through, the one it
  /// is left through, and branch connectors. Connectors with an Invalid profile are ignored.
  /// </summary>
  public class TraversalConnectors
  {
    public readonly SystemPart Part;
    public readonly XYZ Direction;
    public readonly List<Connector> BranchConnectors;
    public readonly Connector StartConnector;
    public readonly Connector EndConnector;

    public TraversalConnectors(SystemPart NewPart, XYZ NewDirection)
    {
      Part = NewPart;
      Direction = NewDirection;
      // The list starts with every usable connector, and the two lookups below remove their
      // matches from it, so what is left counts as branches. The entry connector must be taken
      // before the exit, since both draw from the same list.
      BranchConnectors = Part.ConnectorManager.Connectors.GetConnectors().Where(x => x.Shape != ConnectorProfileType.Invalid)
        .ToList();
      StartConnector = GetStartConnector();
      EndConnector = GetEndConnector();
    }

    private Connector GetStartConnector()
    {
      // The entry connector faces back against travel. A part traversed along +X is entered
      // through the connector pointing about -X, within 0.02.
      var result = BranchConnectors.FirstOrDefault(x => x.Direction().IsAlmostEqualTo(Direction.Negate(), 0.02));
      if (result != null)
      {
        BranchConnectors.Remove(result);
        return result;
      }

      return null;
    }

    private Connector GetEndConnector()
    {
      var result = BranchConnectors.FirstOrDefault(x => x.Direction().IsAlmostEqualTo(Direction, 0.02));
      if (result != null)
      {
        BranchConnectors.Remove(result);
        return result;
      }

      // Used when no connector is aligned with travel. The first remaining connector that does not
      // face backward (checked with the default tolerance) becomes the exit, so on a turning part
      // the exit may point sideways.
      result = BranchConnectors.FirstOrDefault(x => !x.Direction().IsAlmostEqualTo(Direction.Negate()));
      if (result != null)
      {
        BranchConnectors.Remove(result);
        return result;
      }

      return null;
    }
  }

  /// <summary>
  /// A chain of parts continuing in one direction from a seed part. It ends at taps, at elbows, or
  /// at a part already collected. Equality compares the part sets, not their order.
  /// </summary>
  public class SystemRun : IEquatable<SystemRun>
  {
    public List<SystemPart> Parts = new List<SystemPart>();
    public readonly XYZ Direction;
    /// <summary>
    /// StartingPart and EndingPart are the first and last entries of Parts.
    /// </summary>
    public SystemPart StartingPart;
    public SystemPart EndingPart;
    /// <summary>
    /// HangerRun is null until InitHangerRun or HangIt creates it.
    /// </summary>
    public HangerRun HangerRun;
    /// <summary>
    /// The fabrication straights among Parts, in the same order, filled once at construction.
    /// </summary>
    public List<FabricationPart> Straights;

    /// <summary>
    /// The seed is always added, even when it is a tap or elbow; only the parts found after it are
    /// filtered by IsPartOfRun. Forward parts are appended and backward ones are inserted at the
    /// front, so Parts stays ordered along Direction. Because IsPartOfRun refuses parts already
    /// collected, a closed loop of parts ends the walk instead of cycling.
    /// </summary>
    public SystemRun(SystemPart SeedPart, XYZ NewDirection, bool SearchBothWays = false)
    {
      Direction = NewDirection;
      StartingPart = SeedPart;
      EndingPart = SeedPart;
      var tracePart = SeedPart;
      while (tracePart != null)
      {
        Parts.Add(tracePart);
        EndingPart = tracePart;
        tracePart = GetNextPart(tracePart);
      }

      if (SearchBothWays)
      {
        tracePart = GetPreviousPart(SeedPart);
        while (tracePart != null)
        {
          Parts.Insert(0, tracePart);
          StartingPart = tracePart;
          tracePart = GetPreviousPart(tracePart);
        }
      }

      Straights = GetStraights();
    }

    /// <summary>
    /// Finds the run beyond StartingPart against this run's direction. The neighbour must not be a
    /// tap, and it must have an exit when entered along the direction of StartingPart's exit
    /// connector. The new run is seeded at that neighbour and walked only forward, along the
    /// neighbour's exit direction. Returns null when any step finds nothing.
    /// </summary>
    public SystemRun RunConnectedToStart()
    {
      if (StartingPart != null)
      {
        var tc = StartingPart.GetTraversalConnectors(Direction.Negate());
        if (tc.EndConnector != null)
        {
          var nextPart = StartingPart.GetNextPart(Direction.Negate());
          if (nextPart != null)
          {
            if (nextPart.PartType != SystemPart.SystemPartType.TAP)
            {
              var tc2 = nextPart.GetTraversalConnectors(tc.EndConnector.Direction());
              if (tc2.EndConnector != null)
              {
                var newRun = new SystemRun(SystemPart.FromElement(nextPart.Element), tc2.EndConnector.Direction());
                return newRun;
              }
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Mirror of RunConnectedToStart, working from EndingPart along Direction.
    /// </summary>
    public SystemRun RunConnectedToEnd()
    {
      if (EndingPart != null)
      {
        var tc = EndingPart.GetTraversalConnectors(Direction);
        if (tc.EndConnector != null)
        {
          var nextPart = EndingPart.GetNextPart(Direction);
          if (nextPart != null)
          {
            if (nextPart.PartType != SystemPart.SystemPartType.TAP)
            {
              var tc2 = nextPart.GetTraversalConnectors(tc.EndConnector.Direction());
              if (tc2.EndConnector != null)
              {
                var newRun = new SystemRun(SystemPart.FromElement(nextPart.Element), tc2.EndConnector.Direction());
                return newRun;
              }
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the downstream neighbour only when IsPartOfRun accepts it, so the constructor's walk
    /// ends at the first tap, elbow or repeated part.
    /// </summary>
    public SystemPart GetNextPart(SystemPart FromPart)
    {
      if (FromPart != null)
      {
        var nextPart = FromPart.GetNextPart(Direction);
        if (nextPart != null)
          if (IsPartOfRun(nextPart))
            return nextPart;
      }

      return null;
    }

    /// <summary>
    /// Upstream counterpart of GetNextPart, used when the constructor also searches backward.
    /// </summary>
    public SystemPart GetPreviousPart(SystemPart FromPart)
    {
      if (FromPart != null)
      {
        var nextPart = FromPart.GetNextPart(Direction.Negate());
        if (nextPart != null)
          if (IsPartOfRun(nextPart))
            return nextPart;
      }

      return null;
    }

    /// <summary>
    /// Each part that has an entry connector is checked. Every branch connector attached to
    /// something yields a new run seeded at the part on the other side. The direction is the
    /// negated direction of that other connector, which points from this run into the branch.
    /// Unconnected branches are skipped, and only the first referenced connector of each branch is
    /// used.
    /// </summary>
    public List<SystemRun> GetBranchingRuns()
    {
      List<SystemRun> result = new List<SystemRun>();
      foreach (var part in Parts)
      {
        var tc = part.GetTraversalConnectors(Direction);
        if (tc.StartConnector != null)
        {
          foreach (var c in tc.BranchConnectors)
          {
            var refconnnectors = c.AllRefs.GetConnectors();
            var refc = refconnnectors.FirstOrDefault();
            if (refc != null)
            {
              var p = SystemPart.FromElement(refc.Owner);
              if (p != null)
              {
                var newRun = new SystemRun(p, refc.Direction().Negate());
                if (newRun != null) result.Add(newRun);
              }
            }
          }
        }
      }

      return result;
    }

    private List<FabricationPart> GetStraights()
    {
      var sparts = Parts.Where(x => x.Element is FabricationPart).ToList();
      var fabparts = new List<FabricationPart>();
      foreach (var s in sparts)
        if (s.Element is FabricationPart fp)
          if (fp.IsAStraight())
            fabparts.Add(fp);

      return fabparts;
    }

    /// <summary>
    /// Taps and elbows end a run, so a run never turns a corner; branches are reached through
    /// GetBranchingRuns instead. Parts already present are rejected so the walk cannot revisit
    /// them.
    /// </summary>
    public bool IsPartOfRun(SystemPart Part)
    {
      if (Part.PartType == SystemPart.SystemPartType.TAP) return false;

      if (Part.PartType == SystemPart.SystemPartType.ELBOW) return false;

      if (Parts.Contains(Part)) return false;

      return true;
    }

    public bool IsRiser()
    {
      // With the loose 0.55 tolerance, a roughly vertical direction, up or down, counts as a
      // riser, not only an exactly plumb one.
      if (Direction.IsAlmostEqualTo(XYZ.BasisZ, 0.55) || Direction.Negate().IsAlmostEqualTo(XYZ.BasisZ, 0.55)) return true;

      return false;
    }

    /// <summary>
    /// Places hangers on each HangerStraight of this run in order, doing nothing for risers. A
    /// straight can go through up to four stages: the run's first hanger, a joint hanger near its
    /// start, hangers stepped at MaxSpacing, and an end hanger near its far end. All spacing is
    /// measured from HangerRun.LastHanger, so hangers on one straight take the previous straight's
    /// hangers into account.
    /// </summary>
    public void HangIt(WELVANORDatabase VDCDatabase, bool IsMultiService)
    {
      if (IsRiser()) return;

      // A new HangerRun is built on each call, so LastHanger starts null and hangers from an
      // earlier call are not tracked in it.
      InitHangerRun(VDCDatabase, IsMultiService);
      var nextHangerDistance = 0d;
      var nextHangerClosestDistance = 0d;
      for (var i = 0; i < HangerRun.Straights.Count; i++)
      {
        var straight = HangerRun.Straights[i];
        if (HangerRun.LastHanger == null)
        {
          // If first hanger on run    
          var closestStart = straight.GetClosestAvailableDistanceFromStart(straight.HangerSpec.JointOffset);
          // When the straight starts at a tap, the first hanger is pushed out so it also keeps
          // MinSpacing from the tap's far end. Example: JointOffset 0.5, MinSpacing 4 and a tap
          // 1.5 long along the run give max(0.5, 4 - 1.5) = 2.5. If 2.5 is blocked, the spot
          // JointOffset short of the far end is tried.
          var connectedElement = straight.TraversalConnectors.StartConnector.GetConnectedElement();
          if (connectedElement is FabricationPart connectedPart)
            if (connectedPart.IsTap())
            {
              var endConnectors = connectedPart.ConnectorManager.Connectors.GetEndConnectors();
              if (endConnectors.Count == 2)
              {
                var connctorDistance =
                  Math.Abs(RevitMethods.VectorDistance(endConnectors[0].Origin, endConnectors[1].Origin,
                    Direction));
                var newOffset = Math.Max(straight.HangerSpec.JointOffset,
                  straight.HangerSpec.MinSpacing - connctorDistance);
                closestStart = straight.GetClosestAvailableDistanceFromStart(newOffset);
                if (closestStart == -1)
                  closestStart = straight.GetClosestAvailableDistanceFromStart(straight.Length -
                    straight.HangerSpec.JointOffset);
              }
            }

          // When nothing fits, LastHanger stays null, so the next straight again tries to place
          // the run's first hanger.
          if (closestStart == -1) continue; // Then straight is too short

          var firstHanger = straight.PlaceHanger(closestStart);
          if (firstHanger == null) continue; // Then straight is too short

          HangerRun.LastHanger = firstHanger;
        }

        // With SupportJoints, a hanger is wanted JointOffset in from the straight's start. If that
        // spot is closer than MinSpacing to the last hanger (for example the first hanger was just
        // placed there), the position MinSpacing from the start is tried instead.
        if (straight.HangerSpec.SupportJoints)
        {
          nextHangerDistance = straight.HangerSpec.JointOffset;
          nextHangerClosestDistance = straight.GetClosestAvailableDistanceFromStart(nextHangerDistance);
          if (nextHangerClosestDistance != -1)
          {
            if (straight.DistanceBetweenHangers(nextHangerClosestDistance) >= straight.HangerSpec.MinSpacing)
            {
              var newHanger = straight.PlaceHanger(nextHangerClosestDistance); // Place joint hanger
              if (newHanger != null) HangerRun.LastHanger = newHanger;
            }
            else
            {
              // Joint hanger is slightly too close to previous hanger
              nextHangerDistance = straight.HangerSpec.MinSpacing;
              nextHangerClosestDistance = straight.GetClosestAvailableDistanceFromStart(nextHangerDistance);
              if (straight.DistanceBetweenHangers(nextHangerClosestDistance) >= straight.HangerSpec.MinSpacing)
              {
                var newHanger = straight.PlaceHanger(nextHangerClosestDistance);
                if (newHanger != null) HangerRun.LastHanger = newHanger;
              }
            }
          }
        }

        // Place a hanger at the max spacing
        nextHangerDistance = Math.Max(straight.DistanceToNewHanger(straight.HangerSpec.MaxSpacing),
          straight.HangerSpec.JointOffset);
        // The target is MaxSpacing past the last hanger, but never nearer the start than
        // JointOffset. Example: DistanceToLastHanger 3 and MaxSpacing 8 give 11. A blocked target
        // is moved to a free clearance edge, and -1 ends the loop.
        nextHangerClosestDistance = straight.GetClosestAvailableDistanceFromStart(nextHangerDistance);
        while (nextHangerClosestDistance != -1)
        {
          var distanceApart = straight.DistanceBetweenHangers(nextHangerClosestDistance);
          // A gap within MinSpacing..MaxSpacing is accepted, and the next target steps a further
          // MaxSpacing from the new hanger.
          if (distanceApart <= straight.HangerSpec.MaxSpacing && distanceApart >= straight.HangerSpec.MinSpacing)
          {
            var newHanger = straight.PlaceHanger(nextHangerClosestDistance);
            if (newHanger == null)
              break; // If hanger is conflicting then accept loss of hanger and dont place here

            HangerRun.LastHanger = newHanger;
            nextHangerDistance = straight.DistanceToNewHanger(straight.HangerSpec.MaxSpacing);
            nextHangerClosestDistance = straight.GetClosestAvailableDistanceFromStart(nextHangerDistance);
            continue;
          }

          // Here the gap is out of range, for example because a clearance pushed the spot. A
          // hanger near the end of one of the two preceding straights is tried first to bridge the
          // gap. The out-of-range spot on this straight is used only if that fails.
          if (!straight.TryPlacePrevious())
          {
            // Else this hanger causes previous hanger to be too close or its too close from last run.
            var newHanger = straight.PlaceHanger(nextHangerClosestDistance); // yes place next hanger
            if (newHanger != null)
            {
              HangerRun.LastHanger = newHanger;
              nextHangerDistance = straight.DistanceToNewHanger(straight.HangerSpec.MaxSpacing);
              nextHangerClosestDistance = straight.GetClosestAvailableDistanceFromStart(nextHangerDistance);
            }
            else
              break; // If hanger is conflicting then accept loss of hanger and dont place here
          }

          // The next target is recomputed from whichever hanger now counts as the last one. If
          // nothing could be placed, the loop has already ended.
          nextHangerDistance = Math.Max(straight.DistanceToNewHanger(straight.HangerSpec.MaxSpacing),
            straight.HangerSpec.JointOffset);
          nextHangerClosestDistance = straight.GetClosestAvailableDistanceFromStart(nextHangerDistance);
        }

        // An end hanger JointOffset short of the far end goes on the run's last straight, and on
        // every straight when SupportJoints is set, provided it keeps MinSpacing from the last
        // hanger.
        if (i == HangerRun.Straights.Count - 1 || straight.HangerSpec.SupportJoints)
        {
          nextHangerDistance = straight.Length - straight.HangerSpec.JointOffset;
          nextHangerClosestDistance = straight.GetClosestAvailableDistanceFromStart(nextHangerDistance);
          if (nextHangerClosestDistance != -1)
            if (straight.DistanceBetweenHangers(nextHangerClosestDistance) >= straight.HangerSpec.MinSpacing)
            {
              var newHanger = straight.PlaceHanger(nextHangerClosestDistance);
              if (newHanger != null)
              {
                HangerRun.LastHanger = newHanger;
                nextHangerDistance = straight.DistanceToNewHanger(straight.HangerSpec.MaxSpacing);
                nextHangerClosestDistance = straight.GetClosestAvailableDistanceFromStart(nextHangerDistance);
              }
            }
        }
      }
    }

    /// <summary>
    /// Must run before any HangerStraight method is used, since they all read state through
    /// HangerRun.
    /// </summary>
    public void InitHangerRun(WELVANORDatabase VDCDatabase, bool IsMultiService)
    {
      HangerRun = new HangerRun(this, VDCDatabase, IsMultiService);
    }

    /// <summary>
    /// Checks membership plus count, so runs holding the same parts in another order are equal.
    /// Contains relies on SystemPart's own equality.
    /// </summary>
    public bool Equals(SystemRun OtherObject)
    {
      if (OtherObject == null) return false;

      return Parts.All(OtherObject.Parts.Contains) && Parts.Count == OtherObject.Parts.Count;
    }
  }


  /// <summary>
  /// One straight of a HangerRun, with the hanger spec, hanger button and no-hanger zones that
  /// apply to it. Positions on it run from 0 at its entry connector to Length, along the run
  /// direction.
  /// </summary>
  public class HangerStraight
  {
    public HangerRun HangerRun;
    public FabricationPart Straight;
    public TraversalConnectors TraversalConnectors;
    public List<Clearance> Clearances;
    public WELVANORHangerSpec HangerSpec;
    public FabricationServiceButton HangerButton;

    /// <summary>
    /// Distance between the entry and exit connectors, or 0 when no entry connector was found.
    /// </summary>
    public double Length
    {
      get
      {
        if (TraversalConnectors.StartConnector != null)
          return TraversalConnectors.StartConnector.Origin.DistanceTo(TraversalConnectors.EndConnector.Origin);

        return 0;
      }
    }

    /// <summary>
    /// Instances come only from GetHangerStraight, which returns null rather than a partly filled
    /// object.
    /// </summary>
    private HangerStraight()
    {
    }

    /// <summary>
    /// Without multi-service, the spec and service come from the straight. With multi-service, the
    /// shared multi-service spec and its service id are used. The exception is a Type of "USE
    /// SERVICE SPECIFIED HANGER": the straight's own spec type is written into the returned spec,
    /// and the straight's service is used. A straight is rejected when no hanger button matches, or
    /// when it is shorter than two joint offsets (e.g. 0.9 long with JointOffset 0.5).
    /// </summary>
    public static HangerStraight GetHangerStraight(FabricationPart NewStraight, HangerRun NewHangerRun,
      WELVANORDatabase VDCDatabase, bool NewMultiService)
    {
      WELVANORHangerSpec newHangerSpec = null;
      var serviceId = 0;
      if (!NewMultiService)
      {
        newHangerSpec = VDCDatabase.GetHangerSpec(NewStraight);
        serviceId = NewStraight.ServiceId;
      }
      else
      {
        newHangerSpec = VDCDatabase.GetMultiServiceHangerSpec();
        if (newHangerSpec.Type == "USE SERVICE SPECIFIED HANGER")
        {
          var specifiedHangerSpec = VDCDatabase.GetHangerSpec(NewStraight);
          newHangerSpec.Type = specifiedHangerSpec.Type;
          serviceId = NewStraight.ServiceId;
        }
        else
        {
          serviceId = VDCDatabase.MultiservieceHangerSpec.MultiServiceID;
        }
      }

      if (newHangerSpec != null)
      {
        var hangerName = newHangerSpec.Type;
        var theHanger = GetHangerButton(serviceId, hangerName);
        if (theHanger != null)
        {
          var result = new HangerStraight();
          result.HangerRun = NewHangerRun;
          // HangerRun.Run must already be set, since the traversal direction comes from it; the
          // HangerRun constructor assigns Run before building straights.
          result.TraversalConnectors = SystemPart.FromElement(NewStraight)
            .GetTraversalConnectors(result.HangerRun.Run.Direction);
          result.Straight = NewStraight;
          result.HangerButton = theHanger;
          result.HangerSpec = newHangerSpec;
          if (result.Length >= result.HangerSpec.JointOffset * 2)
          {
            // Clearances depend on TraversalConnectors, HangerSpec and Length, so they are
            // computed last.
            result.Clearances = result.GetClearances();
            return result;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Searches every palette of the loaded service with the given id. Returns the first hanger
    /// button whose upper-cased name equals HangerName. HangerName is not upper-cased, so it must
    /// already be in upper case to match.
    /// </summary>
    public static FabricationServiceButton GetHangerButton(int ServiceId, string HangerName)
    {
      var services = WELVANORService.GetLoadedServices();
      var commonService = services.FirstOrDefault(x => x.FabService.ServiceId == ServiceId);
      if (commonService != null)
      {
        var paletteCount = commonService.FabService.PaletteCount;
        for (var i = 0; i < paletteCount; i++)
        {
          var buttonCount = commonService.FabService.GetButtonCount(i);
          for (var ii = 0; ii < buttonCount; ii++)
          {
            var currentButton = commonService.FabService.GetButton(i, ii);
            if (currentButton.IsAHanger)
              if (currentButton.Name.ToUpper() == HangerName)
                return currentButton;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Position of the last hanger as given by RevitMethods.VectorDistance from this straight's
    /// entry connector along the run direction, or 0 when no hanger exists yet.
    /// </summary>
    public double DistanceToLastHanger()
    {
      if (HangerRun.LastHanger == null) return 0;

      var distanceToLastHanger = RevitMethods.VectorDistance(TraversalConnectors.StartConnector.Origin,
        HangerRun.LastHanger.Origin, HangerRun.Run.Direction);
      return distanceToLastHanger;
    }

    /// <summary>
    /// Turns a spacing into a position on this straight by adding the last hanger's position,
    /// rounded to 4 decimals. Example: last hanger at 3 and spacing 8 give 11.
    /// </summary>
    public double DistanceToNewHanger(double HangerDistance)
    {
      var newDistance = Math.Round(HangerDistance + DistanceToLastHanger(), 4);
      return newDistance;
    }

    /// <summary>
    /// Inverse of DistanceToNewHanger: candidate 11 with the last hanger at 3 gives a gap of 8.
    /// With no hanger yet, the gap equals the position. Rounding makes values differing only by
    /// floating-point noise compare equal.
    /// </summary>
    public double DistanceBetweenHangers(double NewDistance)
    {
      return Math.Round(NewDistance - DistanceToLastHanger(), 4);
    }

    /// <summary>
    /// Creates the hanger at Distance from the entry connector. Any exception from CreateHanger is
    /// swallowed and yields null, which callers treat as a conflicting spot. A created hanger gets
    /// the rod extension, an optional bearer resize and the spec's Data, and is added to
    /// HangerRun.Hangers. LastHanger is left for callers to set.
    /// </summary>
    public FabricationPart PlaceHanger(double Distance)
    {
      FabricationPart result = null;
      try
      {
        result = FabricationPart.CreateHanger(VMREVIT.Document, HangerButton, Straight.Id,
          TraversalConnectors.StartConnector, Distance, true);
      }
      catch (Exception x)
      {
      }

      if (result != null)
      {
        var rodInfo = result.GetRodInfo();
        if (HangerSpec.RodExtension > 0)
          for (var ri = 0; ri < rodInfo.RodCount; ri++)
            if (rodInfo.IsAttachedToStructure)
              rodInfo.SetRodStructureExtension(ri, HangerSpec.RodExtension);

        // Resizing needs at least two rods, because the rod span is measured between rods 0 and 1.
        if (rodInfo.RodCount > 1)
          if (HangerSpec.RodClearance > 0 || HangerSpec.BearingIncrement > 0)
          {
            var hostedInfo = result.GetHostedInfo();
            Line bearerCenterline = null;
            try
            {
              // A hanger without bearing parts is recorded and returned at once, so it gets
              // neither the resize nor the Data parameter.
              bearerCenterline = hostedInfo.GetBearerCenterline();
            }
            catch (Exception x)
            {
              // Happens when there are no bearing parts
              HangerRun.Hangers.Add(result);
              return result;
            }

            var dimensions = result.GetDimensions();
            var supportedWidthDef = dimensions.FirstOrDefault(x => x.Name == "Supported Width");
            var widthAttribute = dimensions.FirstOrDefault(x => x.Name == "Supported Width");
            if (supportedWidthDef != null || widthAttribute != null)
            {
              var supportedWidth = result.GetDimensionValue(supportedWidthDef);
              var attributeWidth = result.GetDimensionValue(widthAttribute);
              var insulationClearance = HangerSpec.RodClearance + Straight.InsulationThickness;

              var r0 = rodInfo.GetRodEndPosition(0);
              var r1 = rodInfo.GetRodEndPosition(1);
              // Example: bearer 2.0, rods 1.5 apart and supported width 1.0 give a difference of
              // 0.5. A clearance plus insulation of 0.25 gives 2.0 - 0.5 + 0.5 = 2.0. A
              // BearingIncrement of 0.75 rounds 2.667 up to 3, giving 2.25. The bearer grows by
              // 0.25, the width becomes 1.25, and the hanger moves 0.125 against the bearer
              // direction.
              var rodDistance = Math.Abs(RevitMethods.VectorDistance(r0, r1, bearerCenterline.Direction));
              var difference = rodDistance - supportedWidth;
              var adjLength = bearerCenterline.Length;

              if (HangerSpec.RodClearance > 0)
                adjLength = bearerCenterline.Length - difference + insulationClearance * 2;

              if (HangerSpec.BearingIncrement > 0)
              {
                // Rounding to 4 decimals first keeps a ratio like 3.00000001 from being raised to
                // 4.
                var multiplier = Math.Round(adjLength / HangerSpec.BearingIncrement, 4);
                var roundUpMultiplier = Math.Ceiling(multiplier);
                adjLength = HangerSpec.BearingIncrement * roundUpMultiplier;
              }

              var adjustedLength = adjLength - bearerCenterline.Length;

              var newWidth = supportedWidth + adjustedLength;
              result.DisconnectHanger();
              result.SetDimensionValue(supportedWidthDef, newWidth);
              result.Location.Move(bearerCenterline.Direction.Negate() * (adjustedLength / 2));

              // The resize can change the bearer's height, so the centerline is read again and the
              // hanger is moved vertically until its start is back at the original Z.
              var center = bearerCenterline.GetEndPoint(0).Z;
              var c = hostedInfo.GetBearerCenterline().GetEndPoint(0).Z;
              result.Location.Move(XYZ.BasisZ * (center - c));
            }
          }

        // A non-empty Data value is written to the parameter VMParameters resolves for the hanger,
        // when one exists.
        if (HangerSpec.Data != "")
        {
          var parameter = VMParameters.VmData().GetParameterForElement(result);
          parameter?.Set(HangerSpec.Data);
        }

        HangerRun.Hangers.Add(result);
      }

      return result;
    }

    /// <summary>
    /// Each tap blocks an interval centred on its connector's position: connector width plus twice
    /// the tap's insulation plus a fixed 0.3333. Example: a tap at 5 with width 1.0 and insulation
    /// 0.1 blocks 5 ± 0.76665. Intervals are clamped to 0..Length.
    /// </summary>
    private List<Clearance> GetTapClearances()
    {
      var clearances = new List<Clearance>();
      var taps = Straight.GetTaps();
      foreach (var tap in taps)
      {
        var connector = tap.GetConnectorsConnectedToCurve().FirstOrDefault();
        if (connector != null)
        {
          var distance =
            RevitMethods.VectorDistance(TraversalConnectors.StartConnector.Origin, connector.Origin,
              HangerRun.Run.Direction);
          var width = connector.Width() + tap.InsulationThickness * 2 + 0.3333;
          var halfWidth = width / 2;
          var clearanceStart = distance - halfWidth;
          var clearanceEnd = distance + halfWidth;
          if (clearanceStart < 0) clearanceStart = 0;

          if (clearanceEnd > Length) clearanceEnd = Length;

          clearances.Add(new Clearance(clearanceStart, clearanceEnd));
        }
      }

      return clearances;
    }

    /// <summary>
    /// Adds the joint zones 0..JointOffset and Length-JointOffset..Length to the tap zones, then
    /// sorts all by start so conflict lookups see the lowest-starting zone first.
    /// </summary>
    private List<Clearance> GetClearances()
    {
      var clearances = GetTapClearances();
      if (HangerSpec.JointOffset > 0)
      {
        clearances.Add(new Clearance(0, HangerSpec.JointOffset));
        clearances.Add(new Clearance(Length - HangerSpec.JointOffset, Length));
      }

      clearances = clearances.OrderBy(x => x.StartDistance).ToList();
      return clearances;
    }

    /// <summary>
    /// Containment is strict, so a zone's own edges count as free; both search methods rely on this
    /// when they jump to an edge.
    /// </summary>
    private Clearance GetClearanceConflict(double Distance)
    {
      foreach (var c in Clearances)
        if (Distance > c.StartDistance && Distance < c.EndDistance)
          return c;

      return null;
    }

    /// <summary>
    /// A free GivenDistance is returned unchanged, without a spacing check. Otherwise the search
    /// first steps down to the start edge of each blocking zone, then steps up to end edges if that
    /// gets stuck. Example: zones 0-0.5, 4-6 and 9.5-10 on a straight 10 long turn 5 into 4. A
    /// moved result is -1 if still blocked, at Length, or under MinSpacing from the last hanger.
    /// </summary>
    public double GetClosestAvailableDistanceFromStart(double GivenDistance)
    {
      // Not enough room on this straight for a hanger to be placed.
      if (GivenDistance >= Length || GivenDistance <= 0 || Length < HangerSpec.JointOffset * 2)
        return -1;
      var nextDistance = GivenDistance;
      var nextClearance = GetClearanceConflict(GivenDistance);
      if (nextClearance != null)
      {
        // GivenDistance is conflicting, need to adjust down.
        while (nextClearance != null && nextDistance > 0)
        {
          nextDistance = nextClearance.StartDistance;
          nextClearance = GetClearanceConflict(nextDistance);
        }

        // Ending at 0 means the walk ran into the start joint zone, so the search restarts from
        // the zone holding GivenDistance and moves up instead.
        if (nextClearance == null && nextDistance != 0)
        {
          // This Distance is good continue
        }
        else
        {
          nextClearance = GetClearanceConflict(GivenDistance);
          while (nextClearance != null && nextDistance < Length)
          {
            nextDistance = nextClearance.EndDistance;
            nextClearance = GetClearanceConflict(nextDistance);
          }
        }
      }
      else
      {
        return GivenDistance;
      }

      var hangerSpan = DistanceBetweenHangers(nextDistance);
      if (nextClearance != null || nextDistance == Length || hangerSpan < HangerSpec.MinSpacing) return -1;

      return nextDistance;
    }

    /// <summary>
    /// Mirror of GetClosestAvailableDistanceFromStart that moves toward the far end first. With the
    /// zones above, 5 becomes 6. The final position is checked even when GivenDistance is free, and
    /// no MinSpacing check is made, so callers must do it.
    /// </summary>
    public double GetClosestAvailableDistanceFromEnd(double GivenDistance)
    {
      // Not enough room on this straight for a hanger to be placed.
      if (GivenDistance >= Length || GivenDistance <= 0 || Length < HangerSpec.JointOffset * 2)
        return -1;
      var nextDistance = GivenDistance;
      var nextClearance = GetClearanceConflict(GivenDistance);
      if (nextClearance != null)
      {
        // GivenDistance is conflicting, need to adjust down.
        while (nextClearance != null && nextDistance < Length)
        {
          nextDistance = nextClearance.EndDistance;
          nextClearance = GetClearanceConflict(nextDistance);
        }

        if (nextClearance == null && nextDistance != Length)
        {
          // This Distance is good continue
        }
        else
        {
          nextClearance = GetClearanceConflict(GivenDistance);
          while (nextClearance != null && nextDistance > 0)
          {
            nextDistance = nextClearance.StartDistance;
            nextClearance = GetClearanceConflict(nextDistance);
          }
        }
      }

      if (nextClearance != null || nextDistance == 0) return -1;

      return nextDistance;
    }

    /// <summary>
    /// Places a hanger JointOffset short of the far end of the previous straight, or failing that,
    /// of the straight before it. The gap is measured from the last hanger's position on that
    /// earlier straight, against this straight's MinSpacing. On success, LastHanger moves there and
    /// true is returned.
    /// </summary>
    public bool TryPlacePrevious()
    {
      var previousStraight = HangerRun.GetPreviousStraight(this);
      if (previousStraight != null)
      {
        var desiredDistance = previousStraight.Length - previousStraight.HangerSpec.JointOffset;
        var closestDistance = previousStraight.GetClosestAvailableDistanceFromEnd(desiredDistance);
        if (closestDistance != -1)
        {
          var distanceToLastHanger = closestDistance - previousStraight.DistanceToLastHanger();
          if (distanceToLastHanger >= HangerSpec.MinSpacing)
          {
            var result = previousStraight.PlaceHanger(closestDistance);
            if (result != null)
            {
              HangerRun.LastHanger = result;
              return true;
            }
          }
        }

        previousStraight = HangerRun.GetPreviousStraight(previousStraight);
        if (previousStraight != null)
        {
          desiredDistance = previousStraight.Length - previousStraight.HangerSpec.JointOffset;
          closestDistance = previousStraight.GetClosestAvailableDistanceFromEnd(desiredDistance);
          if (closestDistance != -1)
          {
            var distanceToLastHanger = closestDistance - previousStraight.DistanceToLastHanger();
            if (distanceToLastHanger >= HangerSpec.MinSpacing)
            {
              var result = previousStraight.PlaceHanger(closestDistance);
              if (result != null)
              {
                HangerRun.LastHanger = result;
                return true;
              }
            }
          }
        }
      }

      return false;
    }
  }

  /// <summary>
  /// A closed interval of positions along a straight, used as a zone where no hanger may go.
  /// </summary>
  public class Clearance
  {
    public double StartDistance { get; }
    public double EndDistance { get; }

    public double Length
    {
      get { return EndDistance - StartDistance; }
    }

    public Clearance(double NewStartDistance, double NewEndDistance)
    {
      StartDistance = NewStartDistance;
      EndDistance = NewEndDistance;
    }

    /// <summary>
    /// Unlike GetClearanceConflict, both ends count as inside.
    /// </summary>
    public bool IsInside(double Distance)
    {
      if (Distance >= StartDistance && Distance <= EndDistance) return true;

      return false;
    }

    /// <summary>
    /// Subtracts OtherClearance and returns 0 to 2 pieces, dropping zero-length ones. Example: 0-10
    /// minus 3-4 gives 0-3 and 4-10, and 0-10 minus 8-12 gives 0-8. If neither end of
    /// OtherClearance lies inside, this interval comes back unchanged. If one end does and
    /// OtherClearance also covers both ends of this interval, the result is empty.
    /// </summary>
    public List<Clearance> Remove(Clearance OtherClearance)
    {
      var nums = new List<Clearance>();
      if (!IsInside(OtherClearance.StartDistance) && !IsInside(OtherClearance.EndDistance))
      {
        nums.Add(this);
      }
      else if (!(OtherClearance.IsInside(StartDistance) && OtherClearance.IsInside(EndDistance)))
      {
        if (IsInside(OtherClearance.StartDistance) && IsInside(OtherClearance.EndDistance))
        {
          var c1 = new Clearance(StartDistance, OtherClearance.StartDistance);
          if (c1.Length > 0) nums.Add(c1);

          var c2 = new Clearance(OtherClearance.EndDistance, EndDistance);
          if (c2.Length > 0) nums.Add(c2);
        }
        else if (IsInside(OtherClearance.StartDistance))
        {
          var c1 = new Clearance(StartDistance, OtherClearance.StartDistance);
          if (c1.Length > 0) nums.Add(c1);
        }
        else if (IsInside(OtherClearance.EndDistance))
        {
          var c1 = new Clearance(OtherClearance.EndDistance, EndDistance);
          if (c1.Length > 0) nums.Add(c1);
        }
      }

      return nums;
    }
  }

  /// <summary>
  /// Hanger state for one SystemRun: its usable straights in run order, the hangers placed so far,
  /// and LastHanger, the reference point for all spacing. Straights rejected by GetHangerStraight
  /// are absent, so previous and next lookups skip over them.
  /// </summary>
  public class HangerRun
  {
    public SystemRun Run;
    public List<HangerStraight> Straights;

    /// <summary>
    /// Entry connector of the first usable straight, or null when the run has none.
    /// </summary>
    public Connector StartingConnector
    {
      get
      {
        var result = Straights.FirstOrDefault();
        if (result != null) return result.TraversalConnectors.StartConnector;

        return null;
      }
    }

    public List<FabricationPart> Hangers = new List<FabricationPart>();
    public FabricationPart LastHanger;

    public HangerRun(SystemRun NewRun, WELVANORDatabase VDCDatabase, bool IsMultiService)
    {
      Run = NewRun;
      Straights = GetHangerStraights(VDCDatabase, IsMultiService);
    }

    private List<HangerStraight> GetHangerStraights(WELVANORDatabase VDCDatabase, bool IsMultiservice)
    {
      var fabricationParts = Run.Straights;
      var HangerStraights = new List<HangerStraight>();
      foreach (var p in fabricationParts)
      {
        var c = HangerStraight.GetHangerStraight(p, this, VDCDatabase, IsMultiservice);
        if (c != null) HangerStraights.Add(c);
      }

      return HangerStraights;
    }

    /// <summary>
    /// Straights are matched by the FabricationPart they wrap, using ==; the first straight has no
    /// previous one.
    /// </summary>
    public HangerStraight GetPreviousStraight(HangerStraight Straight)
    {
      for (var i = 0; i < Straights.Count; i++)
      {
        var item = Straights[i];
        if (item.Straight == Straight.Straight && i > 0) return Straights[i - 1];
      }

      return null;
    }

    /// <summary>
    /// Same matching as GetPreviousStraight; the last straight has no next one.
    /// </summary>
    public HangerStraight GetNextStraight(HangerStraight Straight)
    {
      for (var i = 0; i < Straights.Count; i++)
      {
        var item = Straights[i];
        if (item.Straight == Straight.Straight && Straights.Count - 1 > i) return Straights[i + 1];
      }

      return null;
    }

    /// <summary>
    /// Returns the first straight, in run order, whose connector-to-connector line holds P's
    /// projection within 0.01. This is not necessarily the nearest straight. Returns null if none
    /// qualifies.
    /// </summary>
    public HangerStraight GetStraightClosestToPoint(XYZ P)
    {
      foreach (var item in Straights)
      {
        var p = RevitMethods.ProjectPointToLine(P, item.Straight.PrimaryConnector().Origin,
          item.Straight.SecondaryConnector().Origin);
        if (RevitMethods.PointIsOnLine(p, item.Straight.PrimaryConnector().Origin,
            item.Straight.SecondaryConnector().Origin, 0.01))
          return item;
      }

      return null;
    }
  }
}
