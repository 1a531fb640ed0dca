// Stand-in for the Rhino host program (RhinoCommon's RhinoDoc and its tables), not Rhino itself:
// one active document holding objects, groups and layers in memory, raising the document events
// that Rhino raises. There is no viewport: nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public class RhinoDoc
    {
        private uint undoSerialNumber;

        private RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Groups = new GroupTable(this);
            Layers = new LayerTable();
            Views = new ViewTable();
        }

        public static RhinoDoc ActiveDoc { get; private set; }

        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;

        public static event EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObject;

        public static event EventHandler<RhinoTransformObjectsEventArgs> BeforeTransformObjects;

        public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;

        public static event EventHandler EndOpenDocument;

        public ObjectTable Objects { get; }

        public GroupTable Groups { get; }

        public LayerTable Layers { get; }

        public ViewTable Views { get; }

        public bool IsCommandRunning { get; internal set; }

        /// <summary>True while a file is read into the document; no file is read here.</summary>
        public bool IsInitializing
        {
            get { return false; }
        }

        /// <summary>
        /// Nothing is recorded here and the description is ignored; in Rhino the record lets Undo
        /// revert the changes made until EndUndoRecord.
        /// </summary>
        public uint BeginUndoRecord(string description)
        {
            return ++undoSerialNumber;
        }

        /// <summary>
        /// Only checks that the number was handed out; in Rhino this closes the undo record.
        /// </summary>
        public bool EndUndoRecord(uint undoRecordSerialNumber)
        {
            return undoRecordSerialNumber != 0 && undoRecordSerialNumber <= undoSerialNumber;
        }

        /// <summary>Host side: a new empty document becomes the active one.</summary>
        public static RhinoDoc New()
        {
            ActiveDoc = new RhinoDoc();
            return ActiveDoc;
        }

        /// <summary>Host side: a document is opened and becomes the active one.</summary>
        public static RhinoDoc Open()
        {
            RhinoDoc doc = New();
            EndOpenDocument?.Invoke(doc, EventArgs.Empty);
            return doc;
        }

        /// <summary>
        /// Host side: what a transform command (Rotate, Move) does: BeforeTransformObjects once for
        /// the whole set, then each object is replaced by its transformed copy.
        /// </summary>
        public void TransformObjects(IEnumerable<Guid> objectIds, Transform xform)
        {
            Guid[] ids = objectIds.ToArray();
            BeforeTransformObjects?.Invoke(this, new RhinoTransformObjectsEventArgs(ids.Select(Objects.Find).ToArray(), xform));
            foreach (Guid id in ids)
            {
                Objects.Transform(id, xform, true);
            }
        }

        internal void OnAdd(RhinoObject added)
        {
            AddRhinoObject?.Invoke(this, new RhinoObjectEventArgs(added));
        }

        internal void OnReplace(RhinoObject oldObject, RhinoObject newObject)
        {
            ReplaceRhinoObject?.Invoke(this, new RhinoReplaceObjectEventArgs(oldObject, newObject));
        }

        internal void OnSelect(RhinoObject selected)
        {
            SelectObjects?.Invoke(this, new RhinoObjectSelectionEventArgs(selected));
        }
    }
}

namespace Rhino.DocObjects
{
    public class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs(RhinoObject rhinoObject)
        {
            TheObject = rhinoObject;
        }

        public RhinoObject TheObject { get; }

        public Guid ObjectId
        {
            get { return TheObject.Id; }
        }
    }

    public class RhinoReplaceObjectEventArgs : EventArgs
    {
        internal RhinoReplaceObjectEventArgs(RhinoObject oldObject, RhinoObject newObject)
        {
            OldRhinoObject = oldObject;
            NewRhinoObject = newObject;
        }

        public RhinoObject OldRhinoObject { get; }

        public RhinoObject NewRhinoObject { get; }
    }

    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        internal RhinoObjectSelectionEventArgs(params RhinoObject[] objects)
        {
            RhinoObjects = objects;
        }

        public RhinoObject[] RhinoObjects { get; }
    }

    public class RhinoTransformObjectsEventArgs : EventArgs
    {
        internal RhinoTransformObjectsEventArgs(RhinoObject[] objects, Transform xform)
        {
            Objects = objects;
            Transform = xform;
        }

        public RhinoObject[] Objects { get; }

        public Transform Transform { get; }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        private readonly RhinoDoc doc;
        private readonly List<RhinoObject> objects = new List<RhinoObject>();
        private readonly HashSet<Guid> selected = new HashSet<Guid>();

        internal ObjectTable(RhinoDoc doc)
        {
            this.doc = doc;
        }

        public Guid Add(GeometryBase geometry)
        {
            return Add(geometry, null);
        }

        /// <summary>Adds copies of the geometry and the attributes as a new object.</summary>
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            var added = new RhinoObject(doc, Guid.NewGuid(), geometry.Duplicate(), attributes?.Duplicate() ?? new ObjectAttributes());
            objects.Add(added);
            doc.OnAdd(added);
            return added.Id;
        }

        public Guid AddCircle(Circle circle, ObjectAttributes attributes)
        {
            return Add(new ArcCurve(circle), attributes);
        }

        public RhinoObject Find(Guid objectId)
        {
            return objects.FirstOrDefault(o => o.Id == objectId);
        }

        public bool Delete(RhinoObject obj, bool quiet)
        {
            return Delete(obj.Id, quiet);
        }

        /// <summary>
        /// Unlike Rhino, no delete event is raised and quiet is ignored; the Id is also dropped
        /// from the selection.
        /// </summary>
        public bool Delete(Guid objectId, bool quiet)
        {
            selected.Remove(objectId);
            return objects.RemoveAll(o => o.Id == objectId) > 0;
        }

        /// <summary>
        /// Transforms a copy of the object; with deleteOriginal the copy replaces the object under
        /// the same Id and ReplaceRhinoObject is raised, otherwise the copy is added as a new object.
        /// </summary>
        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
        {
            RhinoObject original = Find(objectId);
            if (original == null)
            {
                return Guid.Empty;
            }
            GeometryBase geometry = original.Geometry.Duplicate();
            geometry.Transform(xform);
            if (!deleteOriginal)
            {
                return Add(geometry, original.Attributes);
            }
            var replacement = new RhinoObject(doc, objectId, geometry, original.Attributes.Duplicate());
            objects[objects.IndexOf(original)] = replacement;
            doc.OnReplace(original, replacement);
            return objectId;
        }

        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
        {
            RhinoObject current = Find(obj.Id);
            if (current == null)
            {
                return false;
            }
            // Unlike Rhino, no attributes-modified event is raised.
            current.Attributes = newAttributes.Duplicate();
            return true;
        }

        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips)
        {
            return objects.Where(o => selected.Contains(o.Id)).ToList();
        }

        /// <summary>
        /// Unlike Rhino, no deselect event is raised, neither here nor when Select unselects a
        /// single object.
        /// </summary>
        public int UnselectAll()
        {
            int count = selected.Count;
            selected.Clear();
            return count;
        }

        internal void Select(RhinoObject obj, bool on)
        {
            if (!on)
            {
                selected.Remove(obj.Id);
            }
            else if (selected.Add(obj.Id))
            {
                doc.OnSelect(Find(obj.Id));
            }
        }

        public IEnumerator<RhinoObject> GetEnumerator()
        {
            return objects.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class GroupTable
    {
        private readonly RhinoDoc doc;
        private int count;

        internal GroupTable(RhinoDoc doc)
        {
            this.doc = doc;
        }

        /// <summary>Adds a new empty group and gives its index.</summary>
        public int Add()
        {
            return count++;
        }

        public bool AddToGroup(int groupIndex, Guid objectId)
        {
            RhinoObject obj = doc.Objects.Find(objectId);
            if (obj == null || groupIndex < 0 || groupIndex >= count)
            {
                return false;
            }
            obj.Attributes.AddToGroup(groupIndex);
            return true;
        }

        public bool AddToGroup(int groupIndex, IEnumerable<Guid> objectIds)
        {
            bool all = true;
            foreach (Guid id in objectIds)
            {
                all &= AddToGroup(groupIndex, id);
            }
            return all;
        }

        public RhinoObject[] GroupMembers(int groupIndex)
        {
            return doc.Objects.Where(o => o.Attributes.IsInGroup(groupIndex)).ToArray();
        }
    }

    public class LayerTable
    {
        private readonly List<Layer> layers = new List<Layer>();

        /// <summary>Index of the top-level layer with that name, or -1.</summary>
        public int FindByFullPath(string layerPath, bool ignoreDeletedLayers)
        {
            return layers.FindIndex(l => l.Name == layerPath);
        }

        public int Add(Layer layer)
        {
            layers.Add(layer);
            return layers.Count - 1;
        }
    }

    public class ViewTable
    {
        /// <summary>There is no viewport here: nothing is drawn.</summary>
        public void Redraw()
        {
        }
    }
}
