/*
 * Holds the settings for one fabrication service, keyed by its Revit service ID. The settings
 * cover graphics, hanger sizes, opening allowances, tag layouts, sleeves and assemblies, each kept
 * separately for rectangular, round and oval shapes. Name, Group, GetHangerList and ToString read
 * live data by looking up ID in the fabrication configuration that VMREVIT.Document.FabConfig()
 * returns, so nothing about the service itself is cached. The settings persist through
 * serialization. OnSerializing sorts the hanger lists by MaxSize before writing. OnDeserialized
 * refills any setting that comes back null with the same defaults the field initializers give,
 * then removes entries named CUSTOM from the standard tag lists. Equality uses ID alone.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace WELVANOR
{
    [Serializable]
    public class VMRDBService : IEquatable<VMRDBService>
    {
        /// <summary>
        /// Revit fabrication service ID, set once in the constructor and the only value Equals
        /// compares.
        /// </summary>
        public readonly int ID;
        /// <summary>
        /// Looked up on every read rather than stored, so it follows renames in the fabrication
        /// configuration and needs VMREVIT.Document to yield one. Example: a service called "Hvac:
        /// Supply" is upper-cased to "HVAC: SUPPLY" and GetServiceName returns "SUPPLY".
        /// </summary>
        public string Name
        {
            get
            {
                FabricationService FabService = VMREVIT.Document.FabConfig().GetService(ID);
                return GetServiceName(FabService.Name.ToUpper());
            }
        }

        /// <summary>
        /// A name like "GROUP: SUPPLY" splits at its last colon. The service name is the text after
        /// that colon, skipping one space if the colon is followed by one.
        /// </summary>
        public static string GetServiceName(string Name)
        {
            // Without a colon the whole name is the service name, e.g. "EXHAUST" stays "EXHAUST";
            // the result keeps whatever case the caller passed in.
            if (Name.Contains(":"))
            {
                int Index = Name.LastIndexOf(":");
                // Example: "HVAC: SUPPLY" has its colon at index 4, so Substring(6) gives
                // "SUPPLY". "HVAC:SUPPLY" gives "SUPPLY", and a name ending in ":" gives "".
                int Start = (Index + 1 < Name.Length && Name[Index + 1] == ' ') ? Index + 2 : Index + 1;
                return Name.Substring(Start);
            }
            return Name;
        }

        /// <summary>
        /// Text before the last colon of the upper-cased service name, without trimming. Example:
        /// "HVAC: SUPPLY" has its colon at index 4, so Substring(0, 4) gives "HVAC"; "A:B:C" gives
        /// "A:B", pairing with GetServiceName, which keeps "C". A name with no colon reports the
        /// group "NONE".
        /// </summary>
        public string Group
        {
            get
            {
                FabricationService FabService = VMREVIT.Document.FabConfig().GetService(ID);
                string Name = FabService.Name.ToUpper();

                if (Name.Contains(":"))
                {
                    int Index = Name.LastIndexOf(":");
                    return Name.Substring(0,Index);
                }
                return "NONE";
            }
        }

        /// <summary>
        /// Service type ID -1 here; OnDeserialized rebuilds the same default, seeded with LineColor
        /// and FillColor, when stored data lacks it.
        /// </summary>
        public WELVANORGraphicSpec GraphicSpecs { get; set; } = new WELVANORGraphicSpec(-1);
        /// <summary>
        /// Hanger specs per shape; OnSerializing reorders each list by MaxSize ascending before it
        /// is written.
        /// </summary>
        public List<WELVANORHangerSpec> RectHangerSpecs { get; set; } = new List<WELVANORHangerSpec>();
        public List<WELVANORHangerSpec> RoundHangerSpecs { get; set; } = new List<WELVANORHangerSpec>();
        public List<WELVANORHangerSpec> OvalHangerSpecs { get; set; } = new List<WELVANORHangerSpec>();

        /// <summary>
        /// One horizontal and one vertical straight opening per shape, plus a list of custom
        /// openings below; OnDeserialized treats each shape's three opening settings as one set.
        /// </summary>
        public WELVANOROpeningSpec RectStraightHorizontalOpeningSpec { get; set; } = new WELVANOROpeningSpec("HORIZONTAL");
        public WELVANOROpeningSpec RectStraightVerticalOpeningSpec { get; set; } = new WELVANOROpeningSpec("VERTICAL");

        public WELVANOROpeningSpec RoundStraightHorizontalOpeningSpec { get; set; } = new WELVANOROpeningSpec("HORIZONTAL");
        public WELVANOROpeningSpec RoundStraightVerticalOpeningSpec { get; set; } = new WELVANOROpeningSpec("VERTICAL");

        public WELVANOROpeningSpec OvalStraightHorizontalOpeningSpec { get; set; } = new WELVANOROpeningSpec("HORIZONTAL");
        public WELVANOROpeningSpec OvalStraightVerticalOpeningSpec { get; set; } = new WELVANOROpeningSpec("VERTICAL");

        public List<WELVANOROpeningSpec> RectCustomOpeningSpecs { get; set; } = new List<WELVANOROpeningSpec>();
        public List<WELVANOROpeningSpec> RoundCustomOpeningSpecs { get; set; } = new List<WELVANOROpeningSpec>();
        public List<WELVANOROpeningSpec> OvalCustomOpeningSpecs { get; set; } = new List<WELVANOROpeningSpec>();

        /// <summary>
        /// Standard tag lists start from the defaults WELVANORTagSpec builds for the given
        /// category. The Custom lists below start empty and hold the user's own tags, and
        /// OnDeserialized keeps those out of these lists by removing names starting with CUSTOM.
        /// </summary>
        public List<WELVANORTagSpec> RectDuctworkTagSpecs { get; set; } = WELVANORTagSpec.GetRectDefaultTagSpecs("DUCT");
        public List<WELVANORTagSpec> RectPipeworkTagSpecs { get; set; } = WELVANORTagSpec.GetRectDefaultTagSpecs("PIPE");
        public List<WELVANORTagSpec> RectElectricalTagSpecs { get; set; } = WELVANORTagSpec.GetRectDefaultTagSpecs("ELECTRICAL");
        public List<WELVANORTagSpec> RectHangerTagSpecs { get; set; } = WELVANORTagSpec.GetDefaultHangerTagSpecs();

        public List<WELVANORTagSpec> RectDuctworkCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> RectPipeworkCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> RectElectricalCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> RectHangerCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();

        public List<WELVANORTagSpec> RoundDuctworkTagSpecs { get; set; } = WELVANORTagSpec.GetRoundDefaultTagSpecs("DUCT");
        public List<WELVANORTagSpec> RoundPipeworkTagSpecs { get; set; } = WELVANORTagSpec.GetRoundDefaultTagSpecs("PIPE");
        public List<WELVANORTagSpec> RoundElectricalTagSpecs { get; set; } = WELVANORTagSpec.GetRoundDefaultTagSpecs("ELECTRICAL");
        public List<WELVANORTagSpec> RoundHangerTagSpecs { get; set; } = WELVANORTagSpec.GetDefaultHangerTagSpecs();

        public List<WELVANORTagSpec> RoundDuctworkCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> RoundPipeworkCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> RoundElectricalCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> RoundHangerCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();

        /// <summary>
        /// Oval lists take the rectangular defaults, both here and when OnDeserialized refills
        /// them.
        /// </summary>
        public List<WELVANORTagSpec> OvalDuctworkTagSpecs { get; set; } = WELVANORTagSpec.GetRectDefaultTagSpecs("DUCT");
        public List<WELVANORTagSpec> OvalPipeworkTagSpecs { get; set; } = WELVANORTagSpec.GetRectDefaultTagSpecs("PIPE");
        public List<WELVANORTagSpec> OvalElectricalTagSpecs { get; set; } = WELVANORTagSpec.GetRectDefaultTagSpecs("ELECTRICAL");
        public List<WELVANORTagSpec> OvalHangerTagSpecs { get; set; } = WELVANORTagSpec.GetDefaultHangerTagSpecs();

        public List<WELVANORTagSpec> OvalDuctworkCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> OvalPipeworkCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> OvalElectricalCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> OvalHangerCustomTagSpecs { get; set; } = new List<WELVANORTagSpec>();

        /// <summary>
        /// Service-level colours as WPF colour strings (White gives "#FFFFFFFF"); OnDeserialized
        /// copies them into GraphicSpecs when that has to be rebuilt.
        /// </summary>
        public string LineColor { get; set; } = Colors.White.ToString();
        public string FillColor { get; set; } = Colors.White.ToString();

        public List<WELVANORTagSpec> RectTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> RoundTagSpecs { get; set; } = new List<WELVANORTagSpec>();
        public List<WELVANORTagSpec> OvalTagSpecs { get; set; } = new List<WELVANORTagSpec>();

        public WELVANORSleeveSpec RectSleeveSpecs { get; set; } = new WELVANORSleeveSpec();
        public WELVANORSleeveSpec RoundSleeveSpecs { get; set; } = new WELVANORSleeveSpec();
        public WELVANORSleeveSpec OvalSleeveSpecs { get; set; } = new WELVANORSleeveSpec();

        public WELVANORAssemblySpec RectAssemblySpecs { get; set; } = new WELVANORAssemblySpec();
        public WELVANORAssemblySpec RoundAssemblySpecs { get; set; } = new WELVANORAssemblySpec();
        public WELVANORAssemblySpec OvalAssemblySpecs { get; set; } = new WELVANORAssemblySpec();

        /// <summary>
        /// Only ID is set; every other setting comes from its field initializer.
        /// </summary>
        public VMRDBService(int NewID)
        {
            this.ID = NewID;
        }

        /// <summary>
        /// Scans every button on every palette of the service and keeps the hanger ones. Names are
        /// upper-cased before Distinct, so "Clevis" and "CLEVIS" on two palettes yield one entry,
        /// and the result is sorted with the default string comparer. A service without hanger
        /// buttons gives an empty list.
        /// </summary>
        public List<string> GetHangerList()
        {
            FabricationService FabService = VMREVIT.Document.FabConfig().GetService(ID);
            List<string> Items = new List<string>();

            for (int i = 0; i < FabService.PaletteCount; i++)
            {
                for (int j = 0; j < FabService.GetButtonCount(i); j++)
                {
                    FabricationServiceButton FabButton = FabService.GetButton(i, j);

                    if (FabButton.IsAHanger == true)
                    {
                        Items.Add(FabButton.Name.ToUpper());
                    }
                }
            }

            Items = Items.Distinct().ToList();
            return Items.OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Same upper-case, de-duplicate and sort steps as GetHangerList, but the buttons come from
        /// WELVANORButton.GetOpeningButtons for this ID rather than from a palette scan.
        /// </summary>
        public List<string> GetOpeningList()
        {
            List<WELVANORButton> OpeningButtons = WELVANORButton.GetOpeningButtons(ID);
            List<string> Items = new List<string>();

            foreach (WELVANORButton Button in OpeningButtons)
            {
                FabricationServiceButton FabButton = Button.GetFabButton();
                Items.Add(FabButton.Name.ToUpper());
            }

            Items = Items.Distinct().ToList();
            return Items.OrderBy(x => x).ToList();
        }

        public string GetRuleFilterName()
        {
            // Keeps only the letters and digits of Name, so spaces and punctuation vanish.
            // Example: "SUPPLY AIR-1" becomes "SUPPLYAIR1" and the result is "VM SUPPLYAIR1". Two
            // services whose names differ only in punctuation get the same filter name.
            String Name = new String(this.Name.Where(x => Char.IsLetterOrDigit(x)).ToArray()).ToUpper();
            Name = "VM " + Name;
            return Name;
        }

        /// <summary>
        /// Goes through Name, so each call queries the fabrication configuration.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        [System.Runtime.Serialization.OnSerializing]
        void OnSerializing(System.Runtime.Serialization.StreamingContext sc)
        {
            // OrderBy is stable, so specs with equal MaxSize keep their relative order; each list
            // is replaced by a new sorted list, not sorted in place.
            RectHangerSpecs = RectHangerSpecs.OrderBy(x => x.MaxSize).ToList();
            RoundHangerSpecs = RoundHangerSpecs.OrderBy(x => x.MaxSize).ToList();
            OvalHangerSpecs = OvalHangerSpecs.OrderBy(x => x.MaxSize).ToList();
        }

        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext sc)
        {
            // Deserialization does not run the field initializers or constructor, so any setting
            // absent from the stored data arrives null. Each check below restores the default the
            // initializer would have given.
            if(this.RectAssemblySpecs == null)
            {
                this.RectAssemblySpecs = new WELVANORAssemblySpec();
            }

            if (this.RoundAssemblySpecs == null)
            {
                this.RoundAssemblySpecs = new WELVANORAssemblySpec();
            }

            if (this.OvalAssemblySpecs == null)
            {
                this.OvalAssemblySpecs = new WELVANORAssemblySpec();
            }

            if (this.RectDuctworkTagSpecs == null)
            {
                this.RectDuctworkTagSpecs = WELVANORTagSpec.GetRectDefaultTagSpecs("DUCT");
            }
            if (this.RectPipeworkTagSpecs == null)
            {
                this.RectPipeworkTagSpecs = WELVANORTagSpec.GetRectDefaultTagSpecs("PIPE");
            }
            if (this.RectElectricalTagSpecs == null)
            {
                this.RectElectricalTagSpecs = WELVANORTagSpec.GetRectDefaultTagSpecs("ELECTRICAL");
            }
            // An existing hanger tag list that has no LOAD entry gets both LOAD and POINT LOAD
            // appended. Only the LOAD name is checked, so the pair is added together, and a list
            // that already has LOAD is left alone.
            if (this.RectHangerTagSpecs == null)
            {
                this.RectHangerTagSpecs = WELVANORTagSpec.GetDefaultHangerTagSpecs();
            }
            else if(this.RectHangerTagSpecs.Any(x => x.Name == "LOAD") == false)
            {
                this.RectHangerTagSpecs.Add(new WELVANORTagSpec("LOAD", "VM FAB HANGER LOAD", "SUPPORT A", 0, "CENTER", 2.0, "FALSE"));
                this.RectHangerTagSpecs.Add(new WELVANORTagSpec("POINT LOAD", "VM FAB HANGER POINT LOAD", "SUPPORT A", 0, "CENTER", 2.0, "FALSE"));
            }

            if (this.RectDuctworkCustomTagSpecs == null)
            {
                this.RectDuctworkCustomTagSpecs = new List<WELVANORTagSpec>();
            }
            if (this.RectPipeworkCustomTagSpecs == null)
            {
                this.RectPipeworkCustomTagSpecs = new List<WELVANORTagSpec>();
            }
            if (this.RectElectricalCustomTagSpecs == null)
            {
                this.RectElectricalCustomTagSpecs = new List<WELVANORTagSpec>();
            }
            if (this.RectHangerCustomTagSpecs == null)
            {
                this.RectHangerCustomTagSpecs = new List<WELVANORTagSpec>();
            }

            // Runs after the null checks above, which guarantee these lists exist. Any entry whose
            // name starts with CUSTOM is dropped from the standard list, so custom tags live only
            // in the Custom lists.
            this.RectDuctworkTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));
            this.RectPipeworkTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));
            this.RectElectricalTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));
            this.RectHangerTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));

            // The round and oval blocks repeat the rectangular steps in the same order.
            if (this.RoundDuctworkTagSpecs == null)
            {
                this.RoundDuctworkTagSpecs = WELVANORTagSpec.GetRoundDefaultTagSpecs("DUCT");
            }
            if (this.RoundPipeworkTagSpecs == null)
            {
                this.RoundPipeworkTagSpecs = WELVANORTagSpec.GetRoundDefaultTagSpecs("PIPE");
            }
            if (this.RoundElectricalTagSpecs == null)
            {
                this.RoundElectricalTagSpecs = WELVANORTagSpec.GetRoundDefaultTagSpecs("ELECTRICAL");
            }
            if (this.RoundHangerTagSpecs == null)
            {
                this.RoundHangerTagSpecs = WELVANORTagSpec.GetDefaultHangerTagSpecs();
            }
            else if(this.RoundHangerTagSpecs.Any(x => x.Name == "LOAD") == false)
            {
                this.RoundHangerTagSpecs.Add(new WELVANORTagSpec("LOAD", "VM FAB HANGER LOAD", "SUPPORT A", 0, "CENTER", 2.0, "FALSE"));
                this.RoundHangerTagSpecs.Add(new WELVANORTagSpec("POINT LOAD", "VM FAB HANGER POINT LOAD", "SUPPORT A", 0, "CENTER", 2.0, "FALSE"));
            }

            if (this.RoundDuctworkCustomTagSpecs == null)
            {
                this.RoundDuctworkCustomTagSpecs = new List<WELVANORTagSpec>();
            }
            if (this.RoundPipeworkCustomTagSpecs == null)
            {
                this.RoundPipeworkCustomTagSpecs = new List<WELVANORTagSpec>();
            }
            if (this.RoundElectricalCustomTagSpecs == null)
            {
                this.RoundElectricalCustomTagSpecs = new List<WELVANORTagSpec>();
            }
            if (this.RoundHangerCustomTagSpecs == null)
            {
                this.RoundHangerCustomTagSpecs = new List<WELVANORTagSpec>();
            }

            this.RoundDuctworkTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));
            this.RoundPipeworkTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));
            this.RoundElectricalTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));
            this.RoundHangerTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));

            if (this.OvalDuctworkTagSpecs == null)
            {
                this.OvalDuctworkTagSpecs = WELVANORTagSpec.GetRectDefaultTagSpecs("DUCT");
            }
            if (this.OvalPipeworkTagSpecs == null)
            {
                this.OvalPipeworkTagSpecs = WELVANORTagSpec.GetRectDefaultTagSpecs("PIPE");
            }
            if (this.OvalElectricalTagSpecs == null)
            {
                this.OvalElectricalTagSpecs = WELVANORTagSpec.GetRectDefaultTagSpecs("ELECTRICAL");
            }
            if (this.OvalHangerTagSpecs == null)
            {
                this.OvalHangerTagSpecs = WELVANORTagSpec.GetDefaultHangerTagSpecs();
            }
            else if (this.OvalHangerTagSpecs.Any(x => x.Name == "LOAD") == false)
            {
                this.OvalHangerTagSpecs.Add(new WELVANORTagSpec("LOAD", "VM FAB HANGER LOAD", "SUPPORT A", 0, "CENTER", 2.0, "FALSE"));
                this.OvalHangerTagSpecs.Add(new WELVANORTagSpec("POINT LOAD", "VM FAB HANGER POINT LOAD", "SUPPORT A", 0, "CENTER", 2.0, "FALSE"));
            }

            if (this.OvalDuctworkCustomTagSpecs == null)
            {
                this.OvalDuctworkCustomTagSpecs = new List<WELVANORTagSpec>();
            }
            if (this.OvalPipeworkCustomTagSpecs == null)
            {
                this.OvalPipeworkCustomTagSpecs = new List<WELVANORTagSpec>();
            }
            if (this.OvalElectricalCustomTagSpecs == null)
            {
                this.OvalElectricalCustomTagSpecs = new List<WELVANORTagSpec>();
            }
            if (this.OvalHangerCustomTagSpecs == null)
            {
                this.OvalHangerCustomTagSpecs = new List<WELVANORTagSpec>();
            }


            this.OvalDuctworkTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));
            this.OvalPipeworkTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));
            this.OvalElectricalTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));
            this.OvalHangerTagSpecs.RemoveAll(x => x.Name.StartsWith("CUSTOM"));

            // The three opening settings of a shape are reset together. If any one is missing, the
            // horizontal and vertical specs return to their defaults and the custom list is
            // emptied, even if the other two were stored.
            if (this.RectStraightHorizontalOpeningSpec == null || this.RectStraightVerticalOpeningSpec == null || this.RectCustomOpeningSpecs == null)
            {
                this.RectStraightHorizontalOpeningSpec = new WELVANOROpeningSpec("HORIZONTAL");
                this.RectStraightVerticalOpeningSpec = new WELVANOROpeningSpec("VERTICAL");
                this.RectCustomOpeningSpecs = new List<WELVANOROpeningSpec>();
            }

            if (this.RoundStraightHorizontalOpeningSpec == null || this.RoundStraightVerticalOpeningSpec == null || this.RoundCustomOpeningSpecs == null)
            {
                this.RoundStraightHorizontalOpeningSpec = new WELVANOROpeningSpec("HORIZONTAL");
                this.RoundStraightVerticalOpeningSpec = new WELVANOROpeningSpec("VERTICAL");
                this.RoundCustomOpeningSpecs = new List<WELVANOROpeningSpec>();
            }

            if (this.OvalStraightHorizontalOpeningSpec == null || this.OvalStraightVerticalOpeningSpec == null || this.OvalCustomOpeningSpecs == null)
            {
                this.OvalStraightHorizontalOpeningSpec = new WELVANOROpeningSpec("HORIZONTAL");
                this.OvalStraightVerticalOpeningSpec = new WELVANOROpeningSpec("VERTICAL");
                this.OvalCustomOpeningSpecs = new List<WELVANOROpeningSpec>();
            }

            // A rebuilt GraphicSpecs takes the service-level LineColor and FillColor, so colours
            // stored on the service carry over; an existing GraphicSpecs is left as read.
            if (this.GraphicSpecs == null)
            {
                this.GraphicSpecs = new WELVANORGraphicSpec(-1);
                this.GraphicSpecs.LineColor = this.LineColor;
                this.GraphicSpecs.FillColor = this.FillColor;
            }
        }

        /// <summary>
        /// Matches on ID only, so two instances with different settings for the same service are
        /// equal.
        /// </summary>
        public bool Equals(VMRDBService Other)
        {
            if (ID == Other.ID)
            {
                return true;
            }
            return false;
        }
    }
}
