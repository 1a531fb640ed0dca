// Stand-in for the Rhino host program (RhinoCommon's RhinoObject and ObjRef), not Rhino itself: a
// document object is its geometry and its own copy of the attributes under an Id that stays when
// the object is replaced.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class RhinoObject
    {
        private readonly RhinoDoc doc;

        internal RhinoObject(RhinoDoc doc, Guid id, GeometryBase geometry, ObjectAttributes attributes)
        {
            this.doc = doc;
            Id = id;
            Geometry = geometry;
            Attributes = attributes;
        }

        public Guid Id { get; }

        public GeometryBase Geometry { get; }

        public ObjectAttributes Attributes { get; set; }

        /// <summary>Writes this object's attributes to the document's object with its Id.</summary>
        public bool CommitChanges()
        {
            return doc.Objects.ModifyAttributes(this, Attributes, true);
        }

        /// <summary>Selects (raising SelectObjects) or unselects the object.</summary>
        public int Select(bool on)
        {
            doc.Objects.Select(this, on);
            return 1;
        }

        public int[] GetGroupList()
        {
            return Attributes.GetGroupList();
        }
    }

    public class ObjRef
    {
        private readonly Guid id;

        public ObjRef(Guid id)
        {
            this.id = id;
        }

        /// <summary>The active document's current object with this Id.</summary>
        public RhinoObject Object()
        {
            return RhinoDoc.ActiveDoc.Objects.Find(id);
        }
    }
}
