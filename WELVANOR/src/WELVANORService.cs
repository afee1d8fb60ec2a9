/*
 * Wraps fabrication services and service types from the document's fabrication configuration.
 * WELVANORService holds the Revit service and derives its display name and group from the service
 * name. GetButtons walks every palette and button to build WELVANORButton instances.
 * WELVANORServiceType finds types by probing IDs and keeps those with non-blank names. Both
 * classes compare by ID.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class WELVANORService : System.IEquatable<WELVANORService>
    {
        public FabricationService FabService { get; private set; }
        /// <summary>
        /// Both defaults start as null and are not set anywhere in this class.
        /// </summary>
        public WELVANORSpec DefaultSpec = null;
        public WELVANORMaterial DefaultMaterial = null;
        public string Name
        {
            get
            {
                // The upper-cased raw name goes through VMRDBService.GetServiceName, so Name and
                // the sort in both listing methods depend on that mapping.
                return VMRDBService.GetServiceName(FabService.Name.ToUpper());
            }
        }

        public string GroupName
        {
            get
            {
                string CurrentName = FabService.Name.ToUpper();
                if (CurrentName.Contains(":"))
                {
                    int indexFirst = CurrentName.LastIndexOf(":");
                    // Everything before the last colon is the group, so "A:B:C" gives "A:B". A
                    // name without a colon gives "NONE", and ":X" gives an empty string.
                    return CurrentName[..indexFirst];
                }
                else
                {
                    return "NONE";
                }
            }
        }

        public WELVANORService(FabricationService NewService)
        {
            FabService = NewService;
        }

        /// <summary>
        /// Same as GetServices but limited to loaded services; both sort by the mapped Name.
        /// </summary>
        public static List<WELVANORService> GetLoadedServices()
        {
            IList<FabricationService> DefinitionList = VMREVIT.Document.FabConfig().GetAllLoadedServices();
            List<WELVANORService> ResultList = new();
            foreach (FabricationService Definition in DefinitionList)
            {
                WELVANORService NewServiceDef = new(Definition);
                ResultList.Add(NewServiceDef);
            }
            return ResultList.OrderBy(x => x.Name).ToList();
        }

        public static List<WELVANORService> GetServices()
        {
            IList<FabricationService> DefinitionList = VMREVIT.Document.FabConfig().GetAllServices();
            List<WELVANORService> ResultList = new();
            foreach (FabricationService Definition in DefinitionList)
            {
                WELVANORService NewServiceDef = new(Definition);
                ResultList.Add(NewServiceDef);
            }
            return ResultList.OrderBy(x => x.Name).ToList();
        }

        public List<WELVANORButton> GetButtons()
        {
            List<WELVANORButton> Result = new();
            for (int P = 0; P < FabService.PaletteCount; P++)
            {
                // b holds the button count for palette P, read once per palette before its buttons
                // are visited.
                for (int b = FabService.GetButtonCount(P), B = 0; B < b; B++)
                {
                    WELVANORButton NewButton = new(FabService.ServiceId, P, B);
                    // Each check resolves the button again from the configuration; only buttons
                    // for which IsValid() returns true are kept.
                    if (NewButton.GetFabButton().IsValid())
                    {
                        Result.Add(NewButton);
                    }
                }
            }
            return Result;
        }

        public override string ToString()
        {
            return Name;
        }

        public bool Equals(WELVANORService OtherObject)
        {
            if (OtherObject == null) { return false; }
            // Services match on ServiceId alone, regardless of name or defaults.
            return FabService.ServiceId == OtherObject.FabService.ServiceId;
        }
    }

    [System.Serializable]
    public class WELVANORServiceType : System.IEquatable<WELVANORServiceType>
    {
        public readonly int ID;

        public WELVANORServiceType(int NewID)
        {
            ID = NewID;
        }

        public string GetName()
        {
            return VMREVIT.Document.FabConfig().GetServiceTypeName(ID).ToUpper();
        }

        public static List<WELVANORServiceType> GetServiceTypes()
        {
            List<WELVANORServiceType> SpecificationList = new();
            // IDs 0 to 999 are each probed and kept when their name is not blank, so a type with
            // ID 1000 or higher is never listed.
            for(int x = 0; x < 1000; x++)
            {
                string TypeName = VMREVIT.Document.FabConfig().GetServiceTypeName(x);
                if(!string.IsNullOrWhiteSpace(TypeName))
                {
                    SpecificationList.Add(new WELVANORServiceType(x));
                }
            }
            // The unfiltered lookup returns names as stored; sorting uses the upper-cased GetName.
            return SpecificationList.OrderBy(x => x.GetName()).ToList();
        }

        public override string ToString()
        {
            return GetName();
        }

        public bool Equals(WELVANORServiceType OtherObject)
        {
            if (OtherObject == null) { return false; }
            return ID == OtherObject.ID;
        }
    }
}
