/*
 * Holds the settings for one opening: AddWidth, AddHeight and AddLength, the SizeIncrement and
 * LengthIncrement steps, width and height offsets, and the strings ItmName, Type, Orientation,
 * IncludeInsulation and Data. Setters of the five Add and Increment values turn negative input
 * into zero, while both offsets take any value. Copy duplicates every setting into a new instance.
 * ConvertedToFeet starts from Copy and converts the seven numbers, leaving the source untouched.
 */
using System;
using System.CodeDom;

namespace WELVANOR
{
    [Serializable]
    public class WELVANOROpeningSpec
    {
        private double _AddWidth;
        private double _AddHeight;
        private double _AddLength;
        private double _SizeIncrement;
        private double _LengthIncrement;
        private double _WidthOffset;
        private double _HeightOffset;
        public double AddWidth
        {
            get
            {
                return _AddWidth;
            }
            set
            {
                // Negative input is stored as zero rather than rejected: setting -2 leaves
                // AddWidth at 0, while zero and positive values pass through unchanged. AddHeight,
                // AddLength, SizeIncrement and LengthIncrement follow the same rule.
                if (value < 0)
                {
                    _AddWidth = 0;
                    return;
                }
                _AddWidth = value;
            }
        }
        public double AddHeight
        {
            get
            {
                return _AddHeight;
            }
            set
            {
                if (value < 0)
                {
                    _AddHeight = 0;
                    return;
                }
                _AddHeight = value;
            }
        }
        public double AddLength
        {
            get
            {
                return _AddLength;
            }
            set
            {
                if (value < 0)
                {
                    _AddLength = 0;
                    return;
                }
                _AddLength = value;
            }
        }
        public double SizeIncrement
        {
            get
            {
                return _SizeIncrement;
            }
            set
            {
                if (value < 0)
                {
                    _SizeIncrement = 0;
                    return;
                }
                _SizeIncrement = value;
            }
        }
        public double LengthIncrement
        {
            get
            {
                return _LengthIncrement;
            }
            set
            {
                if (value < 0)
                {
                    _LengthIncrement = 0;
                    return;
                }
                _LengthIncrement = value;
            }
        }
        /// <summary>
        /// Unlike the five values above, the offsets are stored as given, so negative values
        /// survive.
        /// </summary>
        public double WidthOffset
        {
            get
            {
                return _WidthOffset;
            }
            set
            {
                _WidthOffset = value;
            }
        }
        public double HeightOffset
        {
            get
            {
                return _HeightOffset;
            }
            set
            {
                _HeightOffset = value;
            }
        }
        public string ItmName { get; set; } = "";
        public string Type { get; set; } = "";
        public string Orientation { get; set; } = "HORIZONTAL";
        /// <summary>
        /// IncludeInsulation is a string defaulting to "TRUE", not a bool, so comparisons must use
        /// the text.
        /// </summary>
        public string IncludeInsulation { get; set; } = "TRUE";
        public string Data { get; set; } = "";

        /// <summary>
        /// Lets the custom opening grids add a row, as WELVANORHangerSpec's does for the hanger
        /// grids. The row's list gives its shape; its orientation stays HORIZONTAL until chosen.
        /// </summary>
        public WELVANOROpeningSpec()
        {
        }

        /// <summary>
        /// Stores the orientation text as given; VMRDBService passes "HORIZONTAL" or "VERTICAL".
        /// </summary>
        public WELVANOROpeningSpec(string NewOrientation)
        {
            this.Orientation = NewOrientation;
        }

        public WELVANOROpeningSpec Copy()
        {
            // Orientation goes through the constructor, and the numeric values pass through their
            // setters again, which changes nothing since stored values already meet the clamp.
            WELVANOROpeningSpec NewSpec = new WELVANOROpeningSpec(this.Orientation);
            NewSpec.ItmName = this.ItmName;
            NewSpec.Type = this.Type;
            NewSpec.IncludeInsulation = this.IncludeInsulation;
            NewSpec.AddWidth = this.AddWidth;
            NewSpec.AddHeight = this.AddHeight;
            NewSpec.AddLength = this.AddLength;
            NewSpec.SizeIncrement = this.SizeIncrement;
            NewSpec.LengthIncrement = this.LengthIncrement;
            NewSpec.WidthOffset = this.WidthOffset;
            NewSpec.HeightOffset = this.HeightOffset;
            NewSpec.Data = this.Data;
            return NewSpec;
        }

        public WELVANOROpeningSpec ConvertedToFeet()
        {
            // Starting from Copy carries over the strings, so only the numbers need converting.
            // Each is replaced by its InchOrMMToFeet value, and the five clamped ones still pass
            // the negative-to-zero check.
            WELVANOROpeningSpec NewSpec = this.Copy();

            NewSpec.AddWidth = this.AddWidth.InchOrMMToFeet();
            NewSpec.AddHeight = this.AddHeight.InchOrMMToFeet();
            NewSpec.AddLength = this.AddLength.InchOrMMToFeet();
            NewSpec.SizeIncrement = this.SizeIncrement.InchOrMMToFeet();
            NewSpec.LengthIncrement = this.LengthIncrement.InchOrMMToFeet();
            NewSpec.WidthOffset = this.WidthOffset.InchOrMMToFeet();
            NewSpec.HeightOffset = this.HeightOffset.InchOrMMToFeet();

            return NewSpec;
        }
    }
}
