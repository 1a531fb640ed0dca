/*
 * Places a copy of a stored human figure at a point the user picks. On first use, bytes from
 * Repos.repoSerialized are deserialized through FigureBinder into a dictionary of geometry and
 * attributes, which is cached statically for later runs. Each run finds joint centres from marker
 * objects tagged by user strings in the cached figure and writes leg distances and joint angles to
 * csEventHandler. It then copies the figure and translates the copies so the floor midpoint lands
 * on the picked point. The copies go into the document on "PersonLayer" inside a new group and
 * into csEventHandler.dictgeom under that group index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoPersonObject
{
    public class CreatePersonCommand : Command
    {
        /// <summary>
        /// The name the user types to run this command.
        /// </summary>
        public override string EnglishName => "NDudeCreate";

        /// <summary>
        /// Lets the stored bytes create only the figure: its dictionary and Rhino's geometry and
        /// object attributes. Any other type is refused before it is created.
        /// </summary>
        private class FigureBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null when the name cannot be resolved; null matches none of
                // the checks below, so the binder throws for it too.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                // The dictionary is written along with its entry array, its KeyValuePair element
                // type and its comparer, so those types must pass as well as the dictionary
                // itself. IsAssignableFrom admits every concrete GeometryBase subclass, such as
                // curves, meshes or breps.
                if (type == typeof(Dictionary<GeometryBase, ObjectAttributes>) || type == typeof(KeyValuePair<GeometryBase, ObjectAttributes>)
                    || type == typeof(KeyValuePair<GeometryBase, ObjectAttributes>[]) || type == EqualityComparer<GeometryBase>.Default.GetType()
                    || type == typeof(ObjectAttributes) || typeof(GeometryBase).IsAssignableFrom(type))
                {
                    return type;
                }
                throw new SerializationException("The stored figure holds a type it may not: " + typeName);
            }
        }

        public static object DeserializeFromBytes(byte[] bytes)
        {
            // Every type named in the stream passes through FigureBinder before it is created, so
            // a refused type aborts the whole Deserialize call.
            var formatter = new BinaryFormatter { Binder = new FigureBinder() };
            using (var stream = new MemoryStream(bytes))
            {
                // The caller casts the returned object to the figure dictionary type.
                return formatter.Deserialize(stream);
            }
        }

        private int groupCounter = 1;
        /// <summary>
        /// Static, so one deserialized figure serves every instance and run of the command for the
        /// session; it is only read later, never changed.
        /// </summary>
        private static Dictionary<GeometryBase, ObjectAttributes> cachedDict = null;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetPoint getPoint = new GetPoint();
            getPoint.SetCommandPrompt("Select the point");
            // Cancelling or giving anything other than a point ends the command with Failure
            // before any document change.
            if (getPoint.Get() != GetResult.Point)
            {
                RhinoApp.WriteLine("No point selected.");
                return Result.Failure;
            }

            var p1 = getPoint.Point();

            // The stored figure is deserialized only once per session and kept in a static field
            // shared by all runs of the command. If the bytes hold any other type, FigureBinder
            // refuses it and Deserialize throws.
            if (cachedDict == null)
            {
                byte[] dicSerialized = Repos.repoSerialized.getObjectData();
                // The as cast leaves cachedDict null if the root object is some other allowed
                // type, such as a lone geometry object.
                cachedDict = DeserializeFromBytes(dicSerialized) as Dictionary<GeometryBase, ObjectAttributes>;
            }

            Dictionary<GeometryBase, ObjectAttributes> objectAttributesDictionary = cachedDict;

            // Copies both keys and values because the translation below changes geometry in place.
            // Without the copies the cached figure would move, and the next run would start from
            // an already shifted figure.
            Dictionary<GeometryBase, ObjectAttributes> newDict = objectAttributesDictionary.ToDictionary(
                item => item.Key.Duplicate(),
                item => item.Value.Duplicate()
            );

            // Create a new group for each placement
            int groupIndex = doc.Groups.Add();

            string layerName = "PersonLayer";
            // A result of -1 is treated as "not found", and only then is the layer created, so
            // repeated runs reuse one layer.
            int layerIndex = doc.Layers.FindByFullPath(layerName, true);

            if (layerIndex == -1) // Layer doesn't exist, create a new one
            {
                var layer = new Layer();
                layer.Name = layerName;
                layerIndex = doc.Layers.Add(layer);
            }

            // A point keeps Unset if no entry in the figure carries its tag.
            Point3d leftFloorPoint = Point3d.Unset;
            Point3d rightFloorPoint = Point3d.Unset;
            Point3d neckPoint = Point3d.Unset;
            Point3d centerBody = Point3d.Unset;
            Point3d leftLegJoint = Point3d.Unset;
            Point3d rightLegJoint = Point3d.Unset;
            Point3d leftKnee = Point3d.Unset;
            Point3d rightKnee = Point3d.Unset;
            Point3d leftAnkle = Point3d.Unset;
            Point3d rightAnkle = Point3d.Unset;
            Point3d leftPointLeg = Point3d.Unset;
            Point3d rightPointLeg = Point3d.Unset;

            // Reads markers from the untranslated originals; a translation changes neither
            // distances nor angles, so the values match those of the placed copy. Each entry
            // matches only the first tag in this chain it has. If two entries share a tag, the one
            // enumerated last wins.
            foreach (KeyValuePair<GeometryBase, ObjectAttributes> entry in objectAttributesDictionary)
            {
                GeometryBase geom = entry.Key;
                ObjectAttributes attr = entry.Value;

                if (attr.GetUserString("leftFloor") == "true")
                {
                    leftFloorPoint = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("rightFloor") == "true")
                {
                    rightFloorPoint = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("neck") == "true")
                {
                    neckPoint = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("centerBody") == "true")
                {
                    centerBody = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("leftLegJoint") == "true")
                {
                    leftLegJoint = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("rightLegJoint") == "true")
                {
                    rightLegJoint = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("leftKnee") == "true")
                {
                    leftKnee = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("rightKnee") == "true")
                {
                    rightKnee = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("leftLegAnkle") == "true")
                {
                    leftAnkle = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("rightLegAnkle") == "true")
                {
                    rightAnkle = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("leftQuad") == "true")
                {
                    leftPointLeg = geom.GetBoundingBox(true).Center;
                }
                else if (attr.GetUserString("rightQuad") == "true")
                {
                    rightPointLeg = geom.GetBoundingBox(true).Center;
                }
            }

            // Calculate the distance of the centerBody from the left and right legs

            double bodyToLeftLegDistance = centerBody.DistanceTo(leftPointLeg);
            // These results go to static-looking fields on csEventHandler rather than being
            // returned, so other code reads them from there after the command runs.
            csEventHandler.BodyToLeftLegGlobal = bodyToLeftLegDistance;

            double bodyToRightLegDistance = centerBody.DistanceTo(rightPointLeg);

            csEventHandler.BodyToRightLegGlobal = bodyToRightLegDistance;


            // Midpoint of the two floor markers. For example, floor points (0,0,0) and (4,2,0)
            // give (2,1,0).
            Point3d pointMidfloorLeftRight = new Point3d((leftFloorPoint.X + rightFloorPoint.X) / 2,
                                             (leftFloorPoint.Y + rightFloorPoint.Y) / 2,
                                             (leftFloorPoint.Z + rightFloorPoint.Z) / 2);

            Vector3d globalZAxis = new Vector3d(0, 0, 1);
            Vector3d leftFootvector = leftLegJoint - leftKnee;
            // VectorAngle gives radians from 0 to π. For example, a hip at (0,0,10) and a knee at
            // (0,0,5) give (0,0,5), which lies along Z, so the angle is 0.
            double radLeftFoot = Vector3d.VectorAngle(leftFootvector, globalZAxis);
            csEventHandler.leftLegJointToFootRadian = radLeftFoot;

            Vector3d rightFootvector = rightLegJoint - rightKnee;
            double radRightFoot = Vector3d.VectorAngle(rightFootvector, globalZAxis);
            csEventHandler.rightLegJointToFootRadian = radRightFoot;

            Vector3d leftKneetofooteVect = leftKnee - leftFloorPoint;
            Vector3d leftLegVectortoFoot = leftKnee - leftLegJoint;
            // Both vectors start at the knee. For a straight leg with the hip at (0,0,10), the
            // knee at (0,0,5) and the floor at (0,0,0), they are (0,0,5) and (0,0,-5), so the
            // angle is π.
            double radLeftKneetoFoot = Vector3d.VectorAngle(leftKneetofooteVect, leftLegVectortoFoot);
            csEventHandler.leftKneeToFootRadian = radLeftKneetoFoot;

            Vector3d rightKneetofooteVect = rightKnee - rightFloorPoint;
            Vector3d rightLegVectortoFoot = rightKnee - rightLegJoint;
            double radRightKneetoFoot = Vector3d.VectorAngle(rightKneetofooteVect, rightLegVectortoFoot);
            csEventHandler.rightKneeToFootRadian = radRightKneetoFoot;

            Vector3d leftKneetofooteVectz = leftKnee - leftAnkle;
            double radLeftKneetoFootZ = Vector3d.VectorAngle(leftKneetofooteVectz, globalZAxis);
            csEventHandler.leftKneeToFootRadianZ = radLeftKneetoFootZ;

            Vector3d rightKneetofooteVectz = rightKnee - rightAnkle;
            double radRightKneetoFootZ = Vector3d.VectorAngle(rightKneetofooteVectz, globalZAxis);
            csEventHandler.rightKneeToFootRadianZ = radRightKneetoFootZ;

            // Translate the objects so that the midpoint between the floor points is moved to the selected point
            // A pure translation: the figure keeps the stored orientation and scale, and only the
            // floor midpoint is moved onto p1.
            Vector3d translationVector = p1 - pointMidfloorLeftRight;
            // Continuing the midpoint example, a picked point of (10,10,0) gives a translation of
            // (8,9,0).
            Transform transform = Transform.Translation(translationVector);


            // Create a new list to store the new dictionary items
            var newItems = new List<Tuple<GeometryBase, ObjectAttributes>>();

            // Loop through the dictionary and apply the transformation
            foreach (KeyValuePair<GeometryBase, ObjectAttributes> entry in newDict)
            {
                GeometryBase geom = entry.Key;

                // Changes the duplicated geometry in place, so the tuple below holds the moved
                // copy.
                geom.Transform(transform);

                // Create a new item with the transformed geometry and its attributes
                ObjectAttributes attr = entry.Value;
                var newItem = new Tuple<GeometryBase, ObjectAttributes>(geom, attr);

                // Add the new item to the new list
                newItems.Add(newItem);

            }


            // Loop through newItems and add them to the Rhino document
            foreach (var item in newItems)
            {
                GeometryBase geom = item.Item1;
                ObjectAttributes attr = item.Item2;

                // Every object from this run lands in the list for this run's group index, so
                // csEventHandler.dictgeom can find a placed figure's parts by group.
                if (csEventHandler.dictgeom.ContainsKey(groupIndex))
                {
                    csEventHandler.dictgeom[groupIndex].Add(item);
                }
                else
                {
                    csEventHandler.dictgeom.Add(
                        groupIndex,
                        new List<Tuple<GeometryBase, ObjectAttributes>>() { item }
                    );
                }

                // The object is added with the stored attributes first. Its layer is then set on
                // the document object's attributes, and CommitChanges makes that change take
                // effect.
                Guid objectId = doc.Objects.Add(geom, attr);
                var rhObject = new ObjRef(objectId).Object();
                rhObject.Attributes.LayerIndex = layerIndex;
                rhObject.CommitChanges();

                // Grouping lets the whole figure be selected and moved as one.
                doc.Groups.AddToGroup(groupIndex, objectId);

            }

            // Redraws the views so the new figure shows up.
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
