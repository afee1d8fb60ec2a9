/*
 * Describes how one tag is placed: a logical name, the tag type string, a location and offset
 * along the length, a location and offset across the width, and an auto-tag flag. The static
 * factories build preset lists. For a category there are twelve entries, and the round and
 * rectangular variants differ only in some width locations. The hanger factory builds seven
 * entries, and a single blank custom entry is also available. Each type string is built as "VM FAB
 * " + category + " " + name. The two name-list methods return exactly the type strings of the
 * matching factories in the same order, so a tag added to one must be added to the other.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using MELRALOR;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB.Mechanical;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Autodesk.Revit.DB.Events;
using System.Windows.Media.Media3D;

namespace WELVANOR
{
  [Serializable]
  public class WELVANORTagSpec
  {

    /// <summary>
    /// Unlike the other spec classes, these offsets are not clamped, so negative values are stored
    /// as given.
    /// </summary>
    private double _LengthOffset = 0, _WidthOffset = 0;

    public string Name { get; set; } = "";
    public string Type { get; set; } = "";
    /// <summary>
    /// The only constructor overwrites these initial values, so they matter only when an object is
    /// populated without it.
    /// </summary>
    public string LengthLocation { get; set; } = "CENTER";
    public double LengthOffset { get { return _LengthOffset; } set { _LengthOffset = value; } }
    public string WidthLocation { get; set; } = "CENTER";
    public double WidthOffset { get { return _WidthOffset; } set { _WidthOffset = value; } }
    /// <summary>
    /// Kept as text rather than bool. The presets use only "TRUE" and "FALSE", and no other value
    /// is rejected.
    /// </summary>
    public string AutoTag { get; set; } = "FALSE";

    /// <summary>
    /// Stores all seven arguments as given, with no null or range checks.
    /// </summary>
    public WELVANORTagSpec(string NewName, string NewType, string NewLengthLocation, double NewLengthOffset, string NewWidthLocation, double NewWidthOffset, string NewAutoTag)
    {
      Name = NewName;
      Type = NewType;
      LengthLocation = NewLengthLocation;
      LengthOffset = NewLengthOffset;
      WidthLocation = NewWidthLocation;
      WidthOffset = NewWidthOffset;
      AutoTag = NewAutoTag;
    }

    public WELVANORTagSpec Copy()
    {
      // Passes every member to the constructor, so the copy matches field for field.
      WELVANORTagSpec spec = new WELVANORTagSpec(Name, Type, LengthLocation, LengthOffset, WidthLocation, WidthOffset, AutoTag);
      return spec;
    }

    /// <summary>
    /// Returns a new list on every call, so callers may modify it freely. Example: with Category
    /// "DUCT" the first entry's Type is "VM FAB DUCT SIZE". A null Category concatenates as empty,
    /// giving "VM FAB  SIZE" with a double space.
    /// </summary>
    public static List<WELVANORTagSpec> GetRectDefaultTagSpecs(string Category)
    {
      List<WELVANORTagSpec> Tags = new List<WELVANORTagSpec>();

      Tags.Add(new WELVANORTagSpec("SIZE", "VM FAB " + Category + " SIZE", "C1", 2.0, "CENTER/ABOVE", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("ELEVATION", "VM FAB " + Category + " ELEVATION", "C2", 2.0, "CENTER/BELOW", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("COMBO", "VM FAB " + Category + " COMBO", "C1", 2.0, "CENTER/ABOVE", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("NUMBER", "VM FAB " + Category + " NUMBER", "C2", 2.0, "CENTER/BELOW", 2.0, "TRUE"));
      // LENGTH and SLOPE use "CENTER" along the length with a zero offset, while most other
      // presets use a 2.0 offset.
      Tags.Add(new WELVANORTagSpec("LENGTH", "VM FAB " + Category + " LENGTH", "CENTER", 0.0, "BOTTOM/BELOW", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("OFFSET", "VM FAB " + Category + " OFFSET", "C1", 2.0, "CENTER/BELOW", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("ANGLE", "VM FAB " + Category + " ANGLE", "C1", 2.0, "TOP/ABOVE", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("RADIUS", "VM FAB " + Category + " RADIUS", "C1", 2.0, "BELOW", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("SLOPE", "VM FAB " + Category + " SLOPE", "CENTER", 0.0, "BELOW", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("EXT1", "VM FAB " + Category + " EXT1", "C1", 2.0, "BOTTOM/BELOW", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("EXT2", "VM FAB " + Category + " EXT2", "C2", 2.0, "BOTTOM/BELOW", 2.0, "TRUE"));
      // ALIAS is the only preset with zero offsets in both directions.
      Tags.Add(new WELVANORTagSpec("ALIAS", "VM FAB " + Category + " ALIAS", "CENTER", 0.0, "CENTER", 0.0, "FALSE"));

      return Tags;
    }

    /// <summary>
    /// Returns the same twelve names, order, types, length locations, offsets and flags as the
    /// rectangular list. The differences are width locations: LENGTH, EXT1 and EXT2 use
    /// "CENTER/BELOW" instead of "BOTTOM/BELOW", and ANGLE uses "ABOVE" instead of "TOP/ABOVE".
    /// </summary>
    public static List<WELVANORTagSpec> GetRoundDefaultTagSpecs(string Category)
    {
      List<WELVANORTagSpec> Tags = new List<WELVANORTagSpec>();

      Tags.Add(new WELVANORTagSpec("SIZE", "VM FAB " + Category + " SIZE", "C1", 2.0, "CENTER/ABOVE", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("ELEVATION", "VM FAB " + Category + " ELEVATION", "C2", 2.0, "CENTER/BELOW", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("COMBO", "VM FAB " + Category + " COMBO", "C1", 2.0, "CENTER/ABOVE", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("NUMBER", "VM FAB " + Category + " NUMBER", "C2", 2.0, "CENTER/BELOW", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("LENGTH", "VM FAB " + Category + " LENGTH", "CENTER", 0.0, "CENTER/BELOW", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("OFFSET", "VM FAB " + Category + " OFFSET", "C1", 2.0, "CENTER/BELOW", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("ANGLE", "VM FAB " + Category + " ANGLE", "C1", 2.0, "ABOVE", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("RADIUS", "VM FAB " + Category + " RADIUS", "C1", 2.0, "BELOW", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("SLOPE", "VM FAB " + Category + " SLOPE", "CENTER", 0.0, "BELOW", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("EXT1", "VM FAB " + Category + " EXT1", "C1", 2.0, "CENTER/BELOW", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("EXT2", "VM FAB " + Category + " EXT2", "C2", 2.0, "CENTER/BELOW", 2.0, "TRUE"));
      Tags.Add(new WELVANORTagSpec("ALIAS", "VM FAB " + Category + " ALIAS", "CENTER", 0.0, "CENTER", 0.0, "FALSE"));

      return Tags;
    }

    /// <summary>
    /// The category is fixed to HANGER. All seven entries share the "SUPPORT A" length location
    /// with zero offset, "CENTER" width location with offset 2.0, and "FALSE" auto-tag, so they
    /// differ only in name and type.
    /// </summary>
    public static List<WELVANORTagSpec> GetDefaultHangerTagSpecs()
    {
      List<WELVANORTagSpec> Tags = new List<WELVANORTagSpec>();

      Tags.Add(new WELVANORTagSpec("SIZE", "VM FAB HANGER SIZE", "SUPPORT A", 0.0, "CENTER", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("ELEVATION", "VM FAB HANGER ELEVATION", "SUPPORT A", 0.0, "CENTER", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("COMBO", "VM FAB HANGER COMBO", "SUPPORT A", 0.0, "CENTER", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("NUMBER", "VM FAB HANGER NUMBER", "SUPPORT A", 0.0, "CENTER", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("ALIAS", "VM FAB HANGER ALIAS", "SUPPORT A", 0.0, "CENTER", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("LOAD", "VM FAB HANGER LOAD", "SUPPORT A", 0.0, "CENTER", 2.0, "FALSE"));
      Tags.Add(new WELVANORTagSpec("POINT LOAD", "VM FAB HANGER POINT LOAD", "SUPPORT A", 0.0, "CENTER", 2.0, "FALSE"));

      return Tags;
    }

    /// <summary>
    /// Type is left empty, so the caller must supply a tag type before the spec names a real tag.
    /// </summary>
    public static WELVANORTagSpec GetDefaultCustomTagSpec()
    {
      WELVANORTagSpec Tag = new WELVANORTagSpec("CUSTOM", "", "CENTER", 0.0, "CENTER", 0.0, "FALSE");
      return Tag;
    }

    /// <summary>
    /// The order and text match the Type values of GetRectDefaultTagSpecs and
    /// GetRoundDefaultTagSpecs, so Names[i] equals the i-th preset's Type for the same Category.
    /// </summary>
    public static List<string> GetVMTagNames(string Category)
    {
      List<string> Names = new List<string>();
      Names.Add("VM FAB " + Category + " SIZE");
      Names.Add("VM FAB " + Category + " ELEVATION");
      Names.Add("VM FAB " + Category + " COMBO");
      Names.Add("VM FAB " + Category + " NUMBER");
      Names.Add("VM FAB " + Category + " LENGTH");
      Names.Add("VM FAB " + Category + " OFFSET");
      Names.Add("VM FAB " + Category + " ANGLE");
      Names.Add("VM FAB " + Category + " RADIUS");
      Names.Add("VM FAB " + Category + " SLOPE");
      Names.Add("VM FAB " + Category + " EXT1");
      Names.Add("VM FAB " + Category + " EXT2");
      Names.Add("VM FAB " + Category + " ALIAS");
      return Names;
    }

    /// <summary>
    /// Matches the Type values of GetDefaultHangerTagSpecs entry for entry and in the same order.
    /// </summary>
    public static List<string> GetVMHangerTagNames()
    {
      List<string> Names = new List<string>();
      Names.Add("VM FAB HANGER SIZE");
      Names.Add("VM FAB HANGER ELEVATION");
      Names.Add("VM FAB HANGER COMBO");
      Names.Add("VM FAB HANGER NUMBER");
      Names.Add("VM FAB HANGER ALIAS");
      Names.Add("VM FAB HANGER LOAD");
      Names.Add("VM FAB HANGER POINT LOAD");
      return Names;
    }
  }
}
