/*
 * Stores hanger placement settings: a type name, a service id, seven non-negative distances, a
 * joint flag and a free-form Data string. All numeric setters clamp negatives to zero, and Type
 * turns null into "NONE". Copy duplicates every member. An OnDeserialized hook restores an empty
 * Data after formatter-based deserialization, because constructors and initializers are skipped
 * there.
 */
using System;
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
using System.Runtime.Serialization;

namespace WELVANOR
{
  [Serializable]
  public class WELVANORHangerSpec
  {
    private string _Type = "";
    /// <summary>
    /// The initial value is "", so a new spec reports "" rather than "NONE" until something assigns
    /// null.
    /// </summary>
    public string Type { get { return _Type; } set { if (value == null) { value = "NONE"; } _Type = value; } }
    /// <summary>
    /// A plain field with no clamping or validation, so any int, including negatives, is kept.
    /// </summary>
    public int MultiServiceID;
    private double _MaxSize = 0, _MaxSpacing = 0, _MinSpacing = 0, _JointOffset = 0, _RodClearance = 0, _BearingIncrement = 0, _RodExtension = 0;
    /// <summary>
    /// May hold any text, and null is allowed through the setter. The deserialization hook below
    /// only repairs null after loading.
    /// </summary>
    public string Data { get; set; } = "";
    /// <summary>
    /// Example: MaxSpacing = -1 stores 0. MinSpacing is not checked against MaxSpacing, so Min can
    /// exceed Max.
    /// </summary>
    public double MaxSize { get { return _MaxSize; } set { if (value < 0) { _MaxSize = 0; } else { _MaxSize = value; } } }
    public double MaxSpacing { get { return _MaxSpacing; } set { if (value < 0) { _MaxSpacing = 0; } else { _MaxSpacing = value; } } }
    public double MinSpacing { get { return _MinSpacing; } set { if (value < 0) { _MinSpacing = 0; } else { _MinSpacing = value; } } }
    public bool SupportJoints { get; set; }
    public double JointOffset { get { return _JointOffset; } set { if (value < 0) { _JointOffset = 0; } else { _JointOffset = value; } } }
    public double RodClearance { get { return _RodClearance; } set { if (value < 0) { _RodClearance = 0; } else { _RodClearance = value; } } }
    public double BearingIncrement { get { return _BearingIncrement; } set { if (value < 0) { _BearingIncrement = 0; } else { _BearingIncrement = value; } } }
    public double RodExtension { get { return _RodExtension; } set { if (value < 0) { _RodExtension = 0; } else { _RodExtension = value; } } }

    public WELVANORHangerSpec()
    {
    }

    /// <summary>
    /// Every member is copied through its setter. Strings are immutable, so sharing their
    /// references leaves the copy independent.
    /// </summary>
    public WELVANORHangerSpec Copy()
    {
      WELVANORHangerSpec S = new WELVANORHangerSpec();
      S.Type = Type;
      S.MaxSize = MaxSize;
      S.MaxSpacing = MaxSpacing;
      S.MinSpacing = MinSpacing;
      S.JointOffset = JointOffset;
      S.RodClearance = RodClearance;
      S.BearingIncrement = BearingIncrement;
      S.RodExtension = RodExtension;
      S.SupportJoints = SupportJoints;
      S.MultiServiceID = MultiServiceID;
      S.Data = Data;
      return S;
    }

    /// <summary>
    /// Runs after formatter deserialization, not after XmlSerializer. Field initializers do not run
    /// there, so Data can arrive as null if the stream held null; this puts back the "" that
    /// callers expect.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext sc)
    {
      if (Data == null)
      {
        Data = "";
      }
    }
  }
}
