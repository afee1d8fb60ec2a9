/*
 * Holds four size and weight limits for an assembly in a serializable object. Every setter clamps
 * negative input to zero, so stored limits are never negative. Copy builds an independent
 * duplicate, and Volume derives a box volume from three of the limits.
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
  public class WELVANORAssemblySpec
  {
    private double _MaxLength, _MaxWidth, _MaxDepth, _MaxWeight;
    /// <summary>
    /// Example: setting MaxLength to -3 stores 0, while 5 is stored as 5. The other three setters
    /// follow the same rule.
    /// </summary>
    public double MaxLength { get { return _MaxLength; } set { if (value < 0) { _MaxLength = 0; } else { _MaxLength = value; } } }
    public double MaxWidth { get { return _MaxWidth; } set { if (value < 0) { _MaxWidth = 0; } else { _MaxWidth = value; } } }
    public double MaxDepth { get { return _MaxDepth; } set { if (value < 0) { _MaxDepth = 0; } else { _MaxDepth = value; } } }
    public double MaxWeight { get { return _MaxWeight; } set { if (value < 0) { _MaxWeight = 0; } else { _MaxWeight = value; } } }


    public WELVANORAssemblySpec()
    {
    }

    public WELVANORAssemblySpec Copy()
    {
      // Copy assigns through the setters, but values read from this object are already
      // non-negative, so nothing is changed.
      WELVANORAssemblySpec S = new WELVANORAssemblySpec();
      S.MaxLength = MaxLength;
      S.MaxWidth = MaxWidth;
      S.MaxDepth = MaxDepth;
      S.MaxWeight = MaxWeight;
      return S;
    }


    public double Volume()
    {
      // MaxWeight is not used here. With width 2, depth 3 and length 4 the result is 24, and any
      // zero limit makes the volume 0.
      return MaxWidth * MaxDepth * MaxLength;
    }

  }
}
