/*
 * Holds sleeve sizing settings: a type and gauge string plus four distances. Every distance setter
 * clamps negatives to zero. Copy duplicates all six members through the property setters, so the
 * copy keeps the same non-negative values and string references.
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

namespace WELVANOR
{
  [Serializable]
  public class WELVANORSleeveSpec
  {
    /// <summary>
    /// Type and Gauge have no null guard, unlike WELVANORHangerSpec.Type, so null can be stored here.
    /// </summary>
    public string Type { get; set; } = "";
    public string Gauge { get; set; } = "";
    private double _AddSize = 0, _AddLength = 0, _SizeIncrement = 0, _LengthIncrement = 0;
    /// <summary>
    /// Example: AddSize = -0.5 stores 0, while 0.25 is stored unchanged. The same holds for
    /// AddLength, SizeIncrement and LengthIncrement.
    /// </summary>
    public double AddSize { get { return _AddSize; } set { if (value < 0) { _AddSize = 0; } else { _AddSize = value; } } }
    public double AddLength { get { return _AddLength; } set { if (value < 0) { _AddLength = 0; } else { _AddLength = value; } } }
    public double SizeIncrement { get { return _SizeIncrement; } set { if (value < 0) { _SizeIncrement = 0; } else { _SizeIncrement = value; } } }
    public double LengthIncrement { get { return _LengthIncrement; } set { if (value < 0) { _LengthIncrement = 0; } else { _LengthIncrement = value; } } }

    public WELVANORSleeveSpec()
    {
    }

    /// <summary>
    /// Values read from this object are already non-negative, so the setters leave them as they
    /// are.
    /// </summary>
    public WELVANORSleeveSpec Copy()
    {
      WELVANORSleeveSpec S = new WELVANORSleeveSpec();
      S.AddSize = AddSize;
      S.AddLength = AddLength;
      S.SizeIncrement = SizeIncrement;
      S.LengthIncrement = LengthIncrement;
      S.Type = Type;
      S.Gauge = Gauge;
      return S;
    }
  }
}
