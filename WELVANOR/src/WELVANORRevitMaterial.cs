/*
 * Represents a Revit material only by its upper-cased name, so instances are serializable and
 * compare by that name, with "NONE" standing for no material. GetRevitMaterialDefinition maps a
 * name back to a material in the document held by VMREVIT, and SetToParameter writes the result
 * onto a material parameter. Equality and hashing both use only Name.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR {

    [Serializable()]
    public class WELVANORRevitMaterial : IEquatable<WELVANORRevitMaterial> {
        public readonly string Name;
        public WELVANORRevitMaterial(Material NewMaterial) {
            if (NewMaterial == null) { this.Name = "NONE"; } else { this.Name = NewMaterial.Name.ToUpper(); }
        }
        public override string ToString() {
            return this.Name;
        }
        public Material GetRevitMaterialDefinition() {
            // Both "NONE" and "BY CATEGORY" resolve to null, which SetToParameter writes as
            // InvalidElementId.
            if(this.Name == "NONE") { return null; }
            if(this.Name == "BY CATEGORY") { return null; }

            List<Material> Materials = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(Material)).Cast<Material>().ToList();
            return Materials.Where(x => x.Name.ToUpper() == this.Name.ToUpper()).FirstOrDefault();
        }

        public void SetToParameter(Parameter P) {
            // A parameter that already shows a specific material is left alone. Only an empty
            // parameter, or one whose display text is "<BY CATEGORY>", gets written.
            if(P.HasValue) {
                string Val = P.AsValueString().ToUpper();
                if(Val != "<BY CATEGORY>") { return; }
            }
            Material M = this.GetRevitMaterialDefinition();
            if(M == null) { P.Set(ElementId.InvalidElementId); return; }
            P.Set(M.Id);
        }

        public static List<WELVANORRevitMaterial> GetWELVANORRevitMaterials() {
            var RevitMaterials = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(Material)).Cast<Material>().ToList();
            List<WELVANORRevitMaterial> NewMaterials = new List<WELVANORRevitMaterial>();
            RevitMaterials.ForEach(x => {
                NewMaterials.Add(new WELVANORRevitMaterial(x));
            });
            // Entries are sorted by name, and the "NONE" entry is inserted after sorting so it
            // always sits first. Materials whose names differ only in case become equal entries.
            NewMaterials = NewMaterials.OrderBy(x => x.Name).ToList();

            WELVANORRevitMaterial NoneMaterial= new WELVANORRevitMaterial(null);
            NewMaterials.Insert(0,NoneMaterial);
            return NewMaterials;
        }

        public bool Equals(WELVANORRevitMaterial OtherObject) {
            if(OtherObject == null) { return false; }
            return this.Name == OtherObject.Name;
        }

        public override bool Equals(object OtherObject) {
            return Equals(OtherObject as WELVANORRevitMaterial);
        }

        public override int GetHashCode() {
            return this.Name.GetHashCode();
        }
    }
}
