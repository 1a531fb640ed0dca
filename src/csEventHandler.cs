using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Linq;



namespace RhinoPersonObject
{
    /// <summary>
    /// Has no instance members, so every handler reads and writes the same static flags and caches,
    /// and each handler's early returns depend on what the others set earlier in the same command.
    /// </summary>
    internal class csEventHandler
    {
        /// <summary>
        /// Set by onBeginCommand when Undo starts and cleared by onEndCommand; while true,
        /// OnReplaceRhinoObject only translates cached geometry and skips its interaction check.
        /// </summary>
        internal static bool undoOnReplaceFlag = false;
        /// <summary>
        /// Picks the swing plane: true constrains to arc (red) and, in onSelect, starts axis at
        /// _yAxis; false uses arcYZ (green) and _xAxis.
        /// </summary>
        internal static bool xFlag = false;
        internal static bool sitFlag = false;
        internal static bool upFlag = false;
        /// <summary>
        /// Set when an allBody object is Alt+dragged, so onRotate ignores that command's transform;
        /// cleared by onEndCommand.
        /// </summary>
        internal static bool dragFlag = false;

        internal static bool active = false;
        /// <summary>
        /// Starts true, so onSelect and the non-undo branch of OnReplaceRhinoObject return early
        /// until the first command ends; Undo sets it again.
        /// </summary>
        internal static bool isUndoing = true;
        /// <summary>
        /// Same start and reset rule as isUndoing; read by onSelect and OnReplaceRhinoObject as one
        /// more early-return guard.
        /// </summary>
        internal static bool isUndoingArmRotate = true;
        /// <summary>
        /// Set by onRotate so the selection events raised during a transform command do not start a
        /// swing in onSelect.
        /// </summary>
        internal static bool rotateSelect = false;
        /// <summary>
        /// Set by onRotate; lets OnReplaceRhinoObject continue during a command in which
        /// isUndoingAllBody is also set.
        /// </summary>
        internal static bool isUndoingRotate = false;
        /// <summary>
        /// Set by Undo and by OnReplaceRhinoObject when the selection count is a multiple of 40;
        /// until onEndCommand it stops later replacements unless isUndoingRotate is set.
        /// </summary>
        internal static bool isUndoingAllBody = false;

        /// <summary>
        /// Set by onSelect before its swing so the replacements that RotateArmDown causes pass the
        /// running-command guard in OnReplaceRhinoObject, which clears it after one pass.
        /// </summary>
        internal static bool onSelectActive = false;
        /// <summary>
        /// Pivot of the current swing; location is the moving end, used as the GetPoint base point
        /// and as the start of the angle measure in Gp_DynamicDraw.
        /// </summary>
        internal static Point3d rotationLocation = Point3d.Unset;
        internal static Point3d location = Point3d.Unset;
        /// <summary>
        /// Parts moved by the current swing; rebuilt by each onSelect and read by Gp_DynamicDraw
        /// while the point is picked.
        /// </summary>
        internal static List<RhinoObject> otherObjects = new List<RhinoObject>();
        /// <summary>
        /// Group of the figure last copied with CopyToClipboard or Alt+Drag; onAdd reads it as the
        /// source key in dictgeom, while several methods declare a local of the same name.
        /// </summary>
        internal static int groupId;
        /// <summary>
        /// Unsigned swing angle in radians, rewritten by every Gp_DynamicDraw frame; onSelect uses
        /// the last value once the pick ends.
        /// </summary>
        internal static double angle = 0.0;

        internal static double leftLegJointToFootRadian;
        internal static double rightLegJointToFootRadian;
        internal static double leftKneeToFootRadian;
        internal static double rightKneeToFootRadian;
        internal static double leftKneeToFootRadianZ;
        internal static double rightKneeToFootRadianZ;

        internal static double BodyToLeftLegGlobal;
        internal static double BodyToRightLegGlobal;

        /// <summary>
        /// Last object that started a swing, written near the end of onSelect's setup; onSelect's
        /// own local of the same name hides it until then.
        /// </summary>
        internal static RhinoObject rhinoObj;
        /// <summary>
        /// Part whose rotated copies are compared with the cursor to choose the swing direction,
        /// set during onSelect's branch selection.
        /// </summary>
        internal static RhinoObject locationObj;

        /// <summary>
        /// Re-entrancy guard for onSelect: the swing itself changes the selection and replaces
        /// objects, which raise events that call back in.
        /// </summary>
        internal static bool isProcessing = false;

        /// <summary>
        /// Figure axes parsed from the group's user strings in onSelect; _xAxis and _yAxis give the
        /// second direction of the two guide planes.
        /// </summary>
        internal static Vector3d _xAxis;
        internal static Vector3d _yAxis;
        internal static Vector3d _zAxis;

        private static List<RhinoObject> selectedObjectsBefore = new List<RhinoObject>();


        /// <summary>
        /// Cache keyed by group id, each entry a list of geometry and attribute copies; onRotate
        /// transforms it, OnReplaceRhinoObject translates it and onAdd copies it, each time storing
        /// a new list of duplicates instead of mutating the cached objects.
        /// </summary>
        internal static Dictionary<int, List<Tuple<GeometryBase, ObjectAttributes>>> dictgeom = new Dictionary<int, List<Tuple<GeometryBase, ObjectAttributes>>>();
        /// <summary>
        /// Groups whose cache the current Undo already shifted; cleared by onEndCommand.
        /// </summary>
        private static HashSet<int> ProcessedGroups = new HashSet<int>();

        /// <summary>
        /// Created and shown on the first selection of an allBody object; once non-null it is not
        /// created or positioned again.
        /// </summary>
        internal static PopupMenu popup = null;



        /// <summary>
        /// Multiplies vector by the 3x3 matrix whose columns are rotationX, rotationY and
        /// rotationZ, so translation is ignored and only direction changes; with a 90 degree turn
        /// about Z the columns are (0,1,0), (-1,0,0), (0,0,1) and (1,0,0) maps to (0,1,0).
        /// </summary>
        private static Vector3d TransformVector(Vector3d vector, Vector3d rotationX, Vector3d rotationY, Vector3d rotationZ)
        {
            double newX = vector.X * rotationX.X + vector.Y * rotationY.X + vector.Z * rotationZ.X;
            double newY = vector.X * rotationX.Y + vector.Y * rotationY.Y + vector.Z * rotationZ.Y;
            double newZ = vector.X * rotationX.Z + vector.Y * rotationY.Z + vector.Z * rotationZ.Z;

            return new Vector3d(newX, newY, newZ);
        }


        /// <summary>
        /// Parses an "x;y;z" string into three doubles; for example "1,5;0;2" becomes "1.5;0;2" and
        /// then [1.5, 0, 2]. Text with fewer than three parts or unparsable numbers throws, and
        /// both callers catch that and keep zeros.
        /// </summary>
        private static double[] ParseValues(string value)
        {
            string cleanedValue = value.Replace(',', '.'); // Otherwise it will parse with ','
            
            string[] values = cleanedValue.Split(';');
            if (values.Length != 3)
            {
                values = cleanedValue.Split(',');
            }
            return new double[]
            {
                double.Parse(values[0], CultureInfo.InvariantCulture),
                double.Parse(values[1], CultureInfo.InvariantCulture),
                double.Parse(values[2], CultureInfo.InvariantCulture)
            };
        }



        /// <summary>
        /// Runs when objects are transformed: if the first object belongs to a figure, the stored
        /// axis vectors are rotated by the transform's linear part and written back to every
        /// transformed object, and the group's cache is moved by the full transform.
        /// </summary>
        public static void onRotate(object sender, RhinoTransformObjectsEventArgs e)
        {
            // These two flags are set before any early return, so onSelect and
            // OnReplaceRhinoObject see that a transform happened in this command even when the
            // handler skips the update.
            isUndoingRotate = true;
            rotateSelect = true;
            // A replacement in progress (PersonSitCommand.onReplaceFlag) or an Alt+Drag copy
            // leaves axes and cache as they are.
            if (PersonSitCommand.onReplaceFlag) { return; }
            if (dragFlag) { return; }
            // Unhooks the paste handler, so objects the transform adds are not copied into the
            // cache by onAdd.
            RhinoDoc.AddRhinoObject -= onAdd;
            // The first transformed object stands for the whole figure; its first group is the
            // cache key.
            Guid guid = e.Objects.FirstOrDefault().Id;
            RhinoObject firstObject = RhinoDoc.ActiveDoc.Objects.Find(guid);
            if (firstObject.Attributes.GetUserString("allBody") == "true") { }
            else { return; }
            int groupId = firstObject.Attributes.GetGroupList()[0];
            string stringX = "";
            string stringY = "";
            string stringZ = "";
            // countXYZ counts axis keys across all transformed objects; the three strings keep the
            // last value seen for each key.
            int countXYZ = 0;
            foreach (RhinoObject obj in e.Objects)
            {
                NameValueCollection userStrings = obj.Attributes.GetUserStrings();
                foreach (string key in userStrings.AllKeys)
                {
                    if (key == "xAxis")
                    {
                        stringX = userStrings[key];
                        countXYZ++;
                    }
                    else if (key == "yAxis")
                    {
                        stringY =userStrings[key];
                        countXYZ++;
                    }
                    else if (key == "zAxis")
                    {
                        stringZ = userStrings[key];
                        countXYZ++;
                    }
                }
            }
            // No axis strings on any transformed object means there is nothing to rotate.
            if (countXYZ == 0) { return; }
            double xValueX = 0.0;
            double xValueY = 0.0;
            double xValueZ = 0.0;
            double yValueX = 0.0;
            double yValueY = 0.0;
            double yValueZ = 0.0;
            double zValueX = 0.0;
            double zValueY = 0.0;
            double zValueZ = 0.0;
            // Parsing stops at the first failure, so components already read are kept and the rest
            // stay zero; if "yAxis" fails, yAxis and zAxis become zero vectors.
            try
            {
                double[] xvalues = ParseValues(stringX);
                xValueX = xvalues[0];
                xValueY = xvalues[1];
                xValueZ = xvalues[2];

                double[] yvalues = ParseValues(stringY);
                yValueX = yvalues[0];
                yValueY = yvalues[1];
                yValueZ = yvalues[2];

                double[] zvalues = ParseValues(stringZ);
                zValueX = zvalues[0];
                zValueY = zvalues[1];
                zValueZ = zvalues[2];
            }
            catch { }
            Vector3d xAxis = new Vector3d(xValueX, xValueY, xValueZ);
            Vector3d yAxis = new Vector3d(yValueX, yValueY, yValueZ);
            Vector3d zAxis = new Vector3d(zValueX, zValueY, zValueZ);


            // Columns of the transform's upper 3x3 block; any scale in the transform is applied to
            // the axes too, while the translation column is left out.
            Vector3d rotationX = new Vector3d(e.Transform.M00, e.Transform.M10, e.Transform.M20);
            Vector3d rotationY = new Vector3d(e.Transform.M01, e.Transform.M11, e.Transform.M21);
            Vector3d rotationZ = new Vector3d(e.Transform.M02, e.Transform.M12, e.Transform.M22);

            // Transform the original vectors
            xAxis = TransformVector(xAxis, rotationX, rotationY, rotationZ);
            yAxis = TransformVector(yAxis, rotationX, rotationY, rotationZ);
            zAxis = TransformVector(zAxis, rotationX, rotationY, rotationZ);

            //Stores new output values in userString
            foreach (RhinoObject obj in e.Objects)
            {
                ObjectAttributes rotatedAttributes = obj.Attributes.Duplicate();
                // Interpolation formats doubles with the current culture, so a comma-decimal
                // culture writes "1,5;0;2", which ParseValues turns back into dots.
                rotatedAttributes.SetUserString("xAxis", $"{xAxis.X};{xAxis.Y};{xAxis.Z}");
                rotatedAttributes.SetUserString("yAxis", $"{yAxis.X};{yAxis.Y};{yAxis.Z}");
                rotatedAttributes.SetUserString("zAxis", $"{zAxis.X};{zAxis.Y};{zAxis.Z}");
                // quiet is true, so the attribute change raises no command-line message.
                RhinoDoc.ActiveDoc.Objects.ModifyAttributes(obj, rotatedAttributes, true);
            }

            // Groups absent from the cache are left out; for cached groups, every stored pair is
            // duplicated, moved by the same full transform and given the new axis strings.
            if (dictgeom.TryGetValue(groupId, out var geomAndAttributes))
            {
                // Works on duplicates so geometry in the previous list is never transformed in
                // place.
                List<Tuple<GeometryBase, ObjectAttributes>> duplicatedGeomAndAttributes = geomAndAttributes.Select(value => Tuple.Create(value.Item1.Duplicate(), value.Item2.Duplicate())).ToList();

                List<Tuple<GeometryBase, ObjectAttributes>> rotatedGeomAndAttributes = new List<Tuple<GeometryBase, ObjectAttributes>>();
                foreach (var item in duplicatedGeomAndAttributes)
                {
                    GeometryBase geometry = item.Item1;
                    ObjectAttributes attributes = item.Item2;

                    geometry.Transform(e.Transform);

                    attributes.SetUserString("xAxis", $"{xAxis.X};{xAxis.Y};{xAxis.Z}");
                    attributes.SetUserString("yAxis", $"{yAxis.X};{yAxis.Y};{yAxis.Z}");
                    attributes.SetUserString("zAxis", $"{zAxis.X};{zAxis.Y};{zAxis.Z}");

                    rotatedGeomAndAttributes.Add(Tuple.Create(geometry, attributes));
                }
                dictgeom[groupId] = rotatedGeomAndAttributes;
            }
        }

        /// <summary>
        /// Handles object replacement in two modes. During Undo, the first replaced object of a
        /// cached group gives a translation (new bounding-box center minus old) that is applied to
        /// the group's cache. Otherwise it puts back parts tagged "interaction" = "false" after
        /// they are moved.
        /// </summary>
        internal static void OnReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs e)
        {
            if (undoOnReplaceFlag)
            {
                RhinoObject oldObj = e.OldRhinoObject;
                RhinoObject newObj = e.NewRhinoObject;

                if (oldObj == null || newObj == null) return;
                // A null group list gives -1, which the next check treats as ungrouped.
                int groupId = oldObj.Attributes.GetGroupList()?.FirstOrDefault() ?? -1;

                // Undo replaces every object of the group one by one. ProcessedGroups lets only
                // the first replacement shift that group's cache, so the cache is not moved once
                // per object. onEndCommand empties the set, so each Undo shifts a group once.
                if (groupId == -1 || ProcessedGroups.Contains(groupId)) return;

                // Only the centers are compared, so an Undo is mirrored in the cache as a pure
                // move; old center (0,0,0) and new (5,0,0) shift every cached copy by (5,0,0).
                BoundingBox oldBoundingBox = oldObj.Geometry.GetBoundingBox(true);
                BoundingBox newBoundingBox = newObj.Geometry.GetBoundingBox(true);

                Point3d oldCenter = oldBoundingBox.Center;
                Point3d newCenter = newBoundingBox.Center;
                Transform transform = Rhino.Geometry.Transform.Translation(newCenter - oldCenter);

                // Only a cached group is marked processed, so for a group with no cache entry each
                // replacement repeats the lookup and does nothing.
                if (dictgeom.TryGetValue(groupId, out var geomAndAttributes))
                {
                    List<Tuple<GeometryBase, ObjectAttributes>> duplicatedGeomAndAttributes = geomAndAttributes.Select(value => Tuple.Create(value.Item1.Duplicate(), value.Item2.Duplicate())).ToList();

                    List<Tuple<GeometryBase, ObjectAttributes>> movedGeomAndAttributes = new List<Tuple<GeometryBase, ObjectAttributes>>();
                    foreach (var item in duplicatedGeomAndAttributes)
                    {
                        GeometryBase geometry = item.Item1.Duplicate();
                        ObjectAttributes attributes = item.Item2.Duplicate();

                        geometry.Transform(transform);

                        movedGeomAndAttributes.Add(Tuple.Create(geometry, attributes));
                    }
                    dictgeom[groupId] = movedGeomAndAttributes;
                    ProcessedGroups.Add(groupId);
                }
            }
            else
            {

                // The non-undo branch runs outside commands, or inside one only when onSelect
                // started the swing, and never while an undo flag is set.
                if (RhinoDoc.ActiveDoc.IsCommandRunning && !onSelectActive) { return; }
                if (isUndoing) { return; }
                // During an all-body undo, only a command in which onRotate ran may continue.
                if (isUndoingAllBody && !isUndoingRotate) { return; }
                if (isUndoingArmRotate) { return; }
                // onSelectActive lasts for one replacement; later ones in the same command need a
                // new onSelect.
                RhinoDoc.AddRhinoObject -= onAdd;
                onSelectActive = false;
                // Selected objects, ignoring lights and grips.
                List<RhinoObject> objects = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(false, false).ToList();

                // A selection of more than one whose count is a multiple of 40, such as 40 or 80,
                // sets isUndoingAllBody and stops here; 39 or 41 objects carry on to the
                // interaction check.
                if (objects.Count() > 1)
                {
                    if (objects.Count() % 40 == 0)
                    {
                        isUndoingAllBody = true;
                        return;
                    }
                }

                // The old object is looked up again by id, so the test reads the attributes of the
                // object now stored under that id.
                if (new ObjRef(e.OldRhinoObject.Id).Object().Attributes.GetUserString("interaction") == "false")
                {
                    // A replacement keeps the id, so deleting oldObjId removes the moved object,
                    // while the old geometry re-added under a new id puts the part back in place.
                    var oldObjId = e.OldRhinoObject.Id;
                    GeometryBase oldGeom = e.OldRhinoObject.Geometry;

                    Rhino.DocObjects.ObjectAttributes existingAttributes = e.OldRhinoObject.Attributes.Duplicate();
                    // The copy is added before the delete so the part is never missing from the
                    // document between the two calls.
                    Guid id = RhinoDoc.ActiveDoc.Objects.Add(oldGeom);
                    RhinoDoc.ActiveDoc.Objects.Delete(oldObjId, true);
                    RhinoObject newObj = RhinoDoc.ActiveDoc.Objects.Find(id);
                    // The copied attributes, user strings included, are set on the new object and
                    // then committed quietly with ModifyAttributes.
                    newObj.Attributes = existingAttributes;
                    foreach (string key in existingAttributes.GetUserStrings())
                    {
                        string value = existingAttributes.GetUserString(key);
                        newObj.Attributes.SetUserString(key, value);
                    }
                    Rhino.RhinoDoc.ActiveDoc.Objects.ModifyAttributes(newObj, existingAttributes, true);

                    // The user is told why the part snapped back.
                    RhinoApp.WriteLine("This object cannot be moved");
                }
            }
        }

        /// <summary>
        /// Arms state for the command about to run; onEndCommand undoes all of it, and the replace
        /// and transform events of the same command fall between the two.
        /// </summary>
        internal static void onBeginCommand(object sender, CommandEventArgs e)
        {
            // Called at every command start, before any command-specific step.
            keyboardHook.StartListening();
            // Undo sets all three undo guards so the non-undo branch of OnReplaceRhinoObject and
            // onSelect stay idle and replacements only shift the cache.
            if (e.CommandEnglishName == "Undo")
            {
                undoOnReplaceFlag = true;
                isUndoing = true;
                isUndoingArmRotate = true;
                isUndoingAllBody = true;
            }
            // Alt+Drag of a figure part records its group as the copy source and hooks onAdd so
            // the copies get a cache entry; the Alt flag is reset whether or not a figure was
            // dragged.
            if (e.CommandEnglishName == "Drag" && keyboardHook.altKeyFlag)
            {
                var rhobj = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(true, true).FirstOrDefault();
                if (rhobj?.Attributes.GetUserString("allBody") == "true")
                {
                    RhinoApp.WriteLine("Can not copy Use NDudeCreateMethod");
                    groupId = rhobj.Attributes.GetGroupList().FirstOrDefault();
                    dragFlag = true;
                    RhinoDoc.AddRhinoObject += onAdd;
                }
                keyboardHook.altKeyFlag = false;
            }

            // Records the source group for a later Paste; non-figure selections leave the previous
            // groupId.
            if (e.CommandEnglishName == "CopyToClipboard")
            {
                var rhobj = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(true, true).FirstOrDefault();
                if (rhobj?.Attributes.GetUserString("allBody") == "true")
                {
                    groupId = rhobj.Attributes.GetGroupList().FirstOrDefault();
                }
            }

            // Paste hooks onAdd whatever is selected, and onAdd copies from the last recorded
            // groupId.
            if (e.CommandEnglishName == "Paste")
                RhinoDoc.AddRhinoObject += onAdd;
        }

        /// <summary>
        /// Runs for each added object while hooked by Paste or Alt+Drag, and gives the new figure's
        /// group its own copy of the source group's cache.
        /// </summary>
        internal static void onAdd(object sender, RhinoObjectEventArgs e)
        {
            // Objects created while a document loads are skipped.
            if (RhinoDoc.ActiveDoc.IsInitializing) { return; }
            RhinoObject rhobj = RhinoDoc.ActiveDoc.Objects.Find(e.ObjectId);
            if (rhobj == null)
            {
                return;
            }
            // Only figure parts that belong to a group go on.
            if (rhobj.Attributes.GetUserString("allBody") == "true") { }
            else { return; }

            var groupList = rhobj.Attributes.GetGroupList();
            if (groupList == null || groupList.Length == 0)
            {
                return;
            }

            //Gets the groupdId
            int groupId = groupList[0];


            // The indexer needs csEventHandler.groupId to be a key in dictgeom.
            var geom = dictgeom[csEventHandler.groupId];
            // Duplicates every pair so the source and the new group share no geometry or attribute
            // objects. Each added part of the group repeats this and stores an equal list.
            var clonedGeom = geom.ToList().ConvertAll(tuple => new Tuple<GeometryBase, ObjectAttributes>(tuple.Item1.Duplicate(), tuple.Item2.Duplicate()));

            dictgeom[groupId] = clonedGeom;
            
     
        }




        /// <summary>
        /// Clears every per-command flag and unhooks onAdd when any command ends, so a guard set for
        /// one command does not leak into the next. It runs after the command's replace and
        /// transform events, which is why those events can still see the flags.
        /// </summary>
        internal static void onEndCommand(object sender, CommandEventArgs e)
        {
            isUndoing = false;
            isUndoingAllBody = false ;
            isUndoingRotate = false ;
            undoOnReplaceFlag = false;
            isUndoingArmRotate = false;
            rotateSelect = false;
            dragFlag = false;
            // Also clears PersonSitCommand.onReplaceFlag, which onRotate checks.
            PersonSitCommand.onReplaceFlag = false;
            // Lets the next Undo shift each group's cache once more.
            ProcessedGroups.Clear();
            RhinoDoc.AddRhinoObject -= onAdd;
        }

        /// <summary>
        /// Starts an interactive limb swing when a figure part is selected outside any command. It
        /// gathers the group, locates joints, picks the segment, draws guide circles, reads a point
        /// constrained to one circle and rotates the segment, all inside one undo record that the
        /// finally block closes.
        /// </summary>
        internal static void onSelect(object sender, RhinoObjectSelectionEventArgs e)
        {
            // Unhooks the paste handler hooked by Paste or Alt+Drag, so objects added here (the
            // guide circles) are not treated as pasted figures.
            RhinoDoc.AddRhinoObject -= onAdd;

            // No swing while a command runs, while an undo guard is up, or while onRotate marked a
            // transform.
            if (RhinoDoc.ActiveDoc.IsCommandRunning) { return; }
            if (isUndoingArmRotate) { return; }
            if (isUndoing) { return; }
            if (rotateSelect) { return; }

            // The swing changes the selection, which raises this event again; isProcessing makes
            // those nested calls return at once.
            if (isProcessing) return;
            // Zero means no undo record was opened; the finally block ends only a record that was
            // begun.
            uint serialNumber = 0;
            // Set before the try so the replacements raised by RotateArmDown pass the
            // running-command guard in OnReplaceRhinoObject.
            onSelectActive = true;

            try
            {
                // Everything from here to the finally block, guide circles included, becomes a
                // single undo step, and even early returns below still close the record.
                serialNumber = RhinoDoc.ActiveDoc.BeginUndoRecord("Custom Rotate");
                isProcessing = true;
                // The moved-part list from the previous swing is dropped first.
                otherObjects.Clear();
                // Only the first object of the selection event is considered, and the rest of the
                // method works from it.
                RhinoObject rhinoObj = e.RhinoObjects.FirstOrDefault();
                if (rhinoObj.Attributes.GetUserString("allBody") == "true")
                {
                   //Opens popupmenu window to show commands
                   if (popup == null)
                   {
                       popup = new PopupMenu();
                       Eto.Drawing.RectangleF screenBounds = Eto.Forms.Screen.PrimaryScreen.Bounds;
                       int popupWidth = 400; // Proximated width of your popup
                       int popupHeight = 200; // Proximated height of your popup
                
                       // Calculate the desired position
                       int popupX = (int)screenBounds.Width - popupWidth;
                       int popupY = 20; // 20 pixels below the top of the screen
                
                       // The popup's top-left corner goes 400 pixels left of the primary screen's
                       // right edge and 20 below its top; a 1920-pixel-wide screen puts it at
                       // (1520, 20).
                       popup.Location = new Eto.Drawing.Point(popupX, popupY);
                       popup.Show();
                   }
     
                }
                else { return; }

                // Reduces the selection to the clicked part unless it is tagged "interaction" =
                // "false"; the isProcessing guard keeps these selection changes from starting a
                // nested swing.
                if (rhinoObj.Attributes.GetUserString("interaction") != "false")
                {
                    RhinoDoc.ActiveDoc.Objects.UnselectAll();
                    rhinoObj.Select(true);
                }

                if (rhinoObj == null)
                {
                    return;
                }

                // results gets every document object that shares at least one group with the
                // clicked part, each listed once.
                List<RhinoObject> results = new List<RhinoObject>();

                if (rhinoObj != null)
                {
                    if (rhinoObj.Attributes == null) return;
                    int[] groups = rhinoObj.Attributes.GetGroupList();
                    if (groups != null && groups.Length > 0)
                    {
                        var allObj = RhinoDoc.ActiveDoc.Objects;
                        if (allObj != null)
                        {
                            // Scans the whole object table, skipping objects without attributes.
                            foreach (var item in allObj)
                            {
                                if (item?.Attributes  == null)
                                {
                                    continue;
                                }

                                int[] itemGroups = item.Attributes.GetGroupList();
                                if (itemGroups != null && itemGroups.Intersect(groups).Any())
                                {
                                    // Check if the item is already in the results to prevent duplicates
                                    if (!results.Contains(item))
                                    {
                                        results.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }

                // Joint positions; a tag that no part of the group carries leaves its point Unset.
                Point3d leftLegJointLoc = Point3d.Unset;
                Point3d rightLegJointLoc = Point3d.Unset;
                Point3d leftKneeLoc = Point3d.Unset;
                Point3d rightKneeLoc = Point3d.Unset;
                Point3d rightLegAnkleLoc = Point3d.Unset;
                Point3d leftLegAnkleLoc = Point3d.Unset;
                Point3d leftHandLoc = Point3d.Unset;
                Point3d rightHandLoc = Point3d.Unset;
                Point3d rightHandAnkleLoc = Point3d.Unset;
                Point3d leftHandAnkleLoc = Point3d.Unset;
                Point3d leftArmJointLoc = Point3d.Unset;
                Point3d rightArmJointLoc = Point3d.Unset;
                Point3d leftShoulderLoc = Point3d.Unset;
                Point3d rightShoulderLoc = Point3d.Unset;
                Point3d rightFloorLoc = Point3d.Unset;
                Point3d leftFloorLoc = Point3d.Unset;

                string stringX = "";
                string stringY = "";
                string stringZ = "";

                // Each joint position is the center of its part's bounding box; the else-if chain
                // gives each part only its first matching tag.
                foreach (var item in results)
                {
                    if (item.Attributes.GetUserString("leftLegJoint") == "true")
                    {
                        leftLegJointLoc = item.Geometry.GetBoundingBox(true).Center;
                    }

                    else if (item.Attributes.GetUserString("leftKnee") == "true")
                    {
                        leftKneeLoc = item.Geometry.GetBoundingBox(true).Center;
                    }

                    else if (item.Attributes.GetUserString("rightLegJoint") == "true")
                    {
                        rightLegJointLoc = item.Geometry.GetBoundingBox(true).Center;
                    }

                    else if (item.Attributes.GetUserString("rightKnee") == "true")
                    {
                        rightKneeLoc = item.Geometry.GetBoundingBox(true).Center;
                    }

                    else if (item.Attributes.GetUserString("rightLegAnkle") == "true")
                    {
                        rightLegAnkleLoc = item.Geometry.GetBoundingBox(true).Center;
                    }

                    else if (item.Attributes.GetUserString("leftLegAnkle") == "true")
                    {
                        leftLegAnkleLoc = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("leftHandAnkle") == "true")
                    {
                        leftHandAnkleLoc = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("LeftArmJoint") == "true")
                    {
                        leftArmJointLoc = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("rightHandAnkle") == "true")
                    {
                        rightHandAnkleLoc = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("rightArmJoint") == "true")
                    {
                        rightArmJointLoc = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("LeftArmJoint") == "true")
                    {
                        leftArmJointLoc = item.Geometry.GetBoundingBox(true).Center;

                    }
                     else if (item.Attributes.GetUserString("leftShoulder") == "true")
                    {
                        leftShoulderLoc = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("rightShoulder") == "true")
                    {
                        rightShoulderLoc = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("rightFloor") == "true")
                    {
                        rightFloorLoc = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("leftFloor") == "true")
                    {
                        leftFloorLoc = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("leftHand") == "true")
                    {
                        leftHandLoc = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("rightHand") == "true")
                    {
                        rightHandLoc = item.Geometry.GetBoundingBox(true).Center;
                    }


                    // Axis strings are read from every part, so if parts disagree the last one in
                    // results decides.
                    NameValueCollection userStrings = item.Attributes.GetUserStrings();
                    foreach (string key in userStrings.AllKeys)
                    {
                        if (key == "xAxis")
                        {
                            stringX = userStrings[key];
                        }
                        if (key == "yAxis")
                        {
                            stringY = userStrings[key];
                        }
                        if (key == "zAxis")
                        {
                            stringZ = userStrings[key];
                        }
                    }
                }

                double xValueX = 0.0;
                double xValueY = 0.0;
                double xValueZ = 0.0;
                double yValueX = 0.0;
                double yValueY = 0.0;
                double yValueZ = 0.0;
                double zValueX = 0.0;
                double zValueY = 0.0;
                double zValueZ = 0.0;
                // Same partial-parse rule as in onRotate: components read before a failure are
                // kept and the rest stay zero.
                try
                {
                    double[] xvalues = ParseValues(stringX);
                    xValueX = xvalues[0];
                    xValueY = xvalues[1];
                    xValueZ = xvalues[2];

                    double[] yvalues = ParseValues(stringY);
                    yValueX = yvalues[0];
                    yValueY = yvalues[1];
                    yValueZ = yvalues[2];

                    double[] zvalues = ParseValues(stringZ);
                    zValueX = zvalues[0];
                    zValueY = zvalues[1];
                    zValueZ = zvalues[2];
                }
                catch { }
                // Kept in static fields because the guide planes below are built from them.
                _xAxis = new Vector3d(xValueX, xValueY, xValueZ);
                _yAxis = new Vector3d(yValueX, yValueY, yValueZ);
                _zAxis = new Vector3d(zValueX, zValueY, zValueZ);

                // First tells whether any segment rule matched the clicked part; later it is
                // reused as the chosen swing direction.
                bool boolean = false;

                // Stores the clicked part in the static field for use beyond this handler.
                RhinoObject selectedObject = rhinoObj;
                csEventHandler.rhinoObj = selectedObject;

                // The first matching rule wins. Selecting the left knee or quad swings the thigh:
                // the left-leg parts listed below move, the pivot is the left leg joint, the
                // moving end is the left knee and the left floor part serves as locationObj.
                if (selectedObject.Attributes.GetUserString("leftKnee") == "true" || selectedObject.Attributes.GetUserString("leftQuad") == "true")
                {

                    foreach (var item in results)
                    {
                        if (item.Attributes.GetUserString("leftKnee") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("leftKaval") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("leftLegAnkle") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("leftFoot") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("underLeftLeg") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("leftQuad") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        if (item.Attributes.GetUserString("leftFloor") == "true")
                        {
                            locationObj = item;
                        }
                    }

                    rotationLocation = leftLegJointLoc;
                    location = leftKneeLoc;
                    boolean = true;
                }
                else if (selectedObject.Attributes.GetUserString("rightKnee") == "true" || selectedObject.Attributes.GetUserString("rightQuad") == "true")
                {

                    foreach (var item in results)
                    {
                        if (item.Attributes.GetUserString("rightKnee") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightKaval") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightLegAnkle") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightFoot") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("underRightLeg") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightQuad") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        if (item.Attributes.GetUserString("rightFloor") == "true")
                        {
                            locationObj = item;
                        }
                    }
                    rotationLocation = rightLegJointLoc;
                    location = rightKneeLoc;
                    boolean = true;
                }
                else if (selectedObject.Attributes.GetUserString("leftLegAnkle") == "true" || selectedObject.Attributes.GetUserString("leftFoot") == "true" || selectedObject.Attributes.GetUserString("leftKaval") == "true")
                {

                    foreach (var item in results)
                    {
                        if (item.Attributes.GetUserString("leftKnee") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("leftKaval") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("leftLegAnkle") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("leftFoot") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("underLeftLeg") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        if (item.Attributes.GetUserString("leftFloor") == "true")
                        {
                            locationObj = item;
                        }
                    }
                    rotationLocation = leftKneeLoc;
                    location = leftFloorLoc;
                    boolean = true;
                }
                else if (selectedObject.Attributes.GetUserString("rightLegAnkle") == "true" || selectedObject.Attributes.GetUserString("rightFoot") == "true" || selectedObject.Attributes.GetUserString("rightKaval") == "true")
                {

                    foreach (var item in results)
                    {
                        if (item.Attributes.GetUserString("rightKnee") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightKaval") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightLegAnkle") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightFoot") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("underRightLeg") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        if (item.Attributes.GetUserString("rightFloor") == "true")
                        {
                            locationObj = item;
                        }
                    }
                    rotationLocation = rightKneeLoc;
                    location = rightFloorLoc;
                    boolean = true;
                }
                else if (selectedObject.Attributes.GetUserString("leftHandAnkle") == "true" || selectedObject.Attributes.GetUserString("leftHand") == "true" || selectedObject.Attributes.GetUserString("leftForearm") == "true")
                {
                    // The hand-ankle test is a separate if, so a part tagged both leftHandAnkle
                    // and leftHand is still checked for the hand tag.
                    foreach (var item in results)
                    {
                        if (item.Attributes.GetUserString("leftHandAnkle") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        if (item.Attributes.GetUserString("leftHand") == "true" && !otherObjects.Contains(item))
                        {
                            locationObj = item;
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("leftForearm") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("LeftArmJoint") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                    }
                    rotationLocation = leftArmJointLoc;
                    location = leftHandLoc;
                    boolean = true;
                }
                else if (selectedObject.Attributes.GetUserString("rightHandAnkle") == "true" || selectedObject.Attributes.GetUserString("rightHand") == "true" || selectedObject.Attributes.GetUserString("rightForearm") == "true")
                {
                    foreach (var item in results)
                    {
                        if (item.Attributes.GetUserString("rightHandAnkle") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        if (item.Attributes.GetUserString("rightHand") == "true" && !otherObjects.Contains(item))
                        {
                            locationObj = item;
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightForearm") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightArmJoint") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                    }
                    rotationLocation = rightArmJointLoc;
                    location = rightHandLoc;
                    boolean = true;
                }
                else if (selectedObject.Attributes.GetUserString("LeftArmJoint") == "true" || selectedObject.Attributes.GetUserString("leftBiceps") == "true")
                {
                    foreach (var item in results)
                    {
                        if (item.Attributes.GetUserString("leftHandAnkle") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        if (item.Attributes.GetUserString("leftHand") == "true" && !otherObjects.Contains(item))
                        {
                            locationObj = item;
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("leftForearm") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("LeftArmJoint") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("leftArm") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                    }
                    rotationLocation = leftShoulderLoc;
                    location = leftArmJointLoc;
                    boolean = true;
                }
                else if (selectedObject.Attributes.GetUserString("rightArmJoint") == "true" || selectedObject.Attributes.GetUserString("rightBiceps") == "true")
                {
                    foreach (var item in results)
                    {
                        if (item.Attributes.GetUserString("rightHandAnkle") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        if (item.Attributes.GetUserString("rightHand") == "true" && !otherObjects.Contains(item))
                        {
                            locationObj = item;
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightForearm") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightArmJoint") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                        else if (item.Attributes.GetUserString("rightArm") == "true" && !otherObjects.Contains(item))
                        {
                            otherObjects.Add(item);
                        }
                    }
                    rotationLocation = rightShoulderLoc;
                    location = rightArmJointLoc;
                    boolean = true;
                }
                // No rule matched, so nothing is drawn or moved; the finally block still closes
                // the undo record.
                if (!boolean) { return; }
                // Both circles are centered on the pivot and pass through the moving end. Example:
                // pivot (0,0,10), end (0,0,5) and _xAxis (1,0,0) give radius 5, vector (0,0,5),
                // and an xzPlane spanned by Z and X whose normal is (0,1,0), so arc lies in the
                // world XZ plane through (0,0,5).
                double radius = location.DistanceTo(rotationLocation);
                Vector3d vector = rotationLocation - location;
                xzPlane = new Plane(location, vector, _xAxis);
                yzPlane = new Plane(location, vector, _yAxis);
                arc = new Circle(xzPlane, rotationLocation, radius);
                arcYZ = new Circle(yzPlane, rotationLocation, radius);
                // The red and green guide circles are added as document objects and deleted after
                // the pick in both outcomes, inside the same undo record.
                var guid = RhinoDoc.ActiveDoc.Objects.AddCircle(arc, new ObjectAttributes { ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = System.Drawing.Color.Red });
                var guidYZ = RhinoDoc.ActiveDoc.Objects.AddCircle(arcYZ, new ObjectAttributes { ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = System.Drawing.Color.Green });
                

                // Gp_DynamicDraw overwrites axis and color on each preview frame with the chosen
                // plane's normal, so these starting values stand only when no frame was drawn.
                if (xFlag)
                {
                    axis = _yAxis;
                    color = System.Drawing.Color.Red;
                    constrainCircle = arc;

                   
                }
                else
                {
                    axis = _xAxis;
                    color = System.Drawing.Color.Green;
                    constrainCircle = arcYZ;
                }
               
                // The static GetPoint is reused by every swing, so the handler is unhooked before
                // it is hooked and the preview runs once per redraw.
                gp.DynamicDraw -= Gp_DynamicDraw;
                gp.DynamicDraw += Gp_DynamicDraw;
                // The moving end is the base point, without a rubber-band line.
                gp.SetBasePoint(location, false);
                // A circle with zero radius, as when pivot and moving end coincide, is not valid,
                // and the pick then runs unconstrained.
                if (constrainCircle.IsValid)
                {
                    gp.Constrain(constrainCircle.ToNurbsCurve(), false);
                }
               
                // Blocks until the user picks or cancels; meanwhile every mouse move calls
                // Gp_DynamicDraw, which updates angle and axis.
                gp.Get();

                // On success the direction is chosen again against the picked point, by the same
                // trial the preview uses, and angle is the value from the last preview frame.
                if (gp.CommandResult() == Rhino.Commands.Result.Success)
                {
                    var point = gp.Point();

                    // VectorAngle gives only 0 to pi, so both signs are tried: transTo turns by
                    // angle about axis, transFrom about -axis, and the copy of locationObj that
                    // lands nearer the picked point decides.
                    Transform transTo = Transform.Rotation(angle, axis, rotationLocation);
                    Transform transFrom = Transform.Rotation(angle, -axis, rotationLocation);

                    if (otherObjects != null && otherObjects.Count > 0)
                    {
                        foreach (var other in otherObjects)
                        {
                            if (other != null && other.Geometry is Brep)
                            {
                                if (other == locationObj)
                                {
                                    var duplicateToBrep = ((Brep)other.Geometry).DuplicateBrep();
                                    var duplicateFromBrep = ((Brep)other.Geometry).DuplicateBrep();
                                    duplicateToBrep.Transform(transTo);
                                    duplicateFromBrep.Transform(transFrom);
                                    if (duplicateToBrep.GetBoundingBox(true).Center.DistanceTo(point) < duplicateFromBrep.GetBoundingBox(true).Center.DistanceTo(point))
                                    {
                                        boolean = true;
                                    }
                                    else { boolean = false; }
                                }
                            }
                        }
                    }

                    if (boolean)
                    {
                        // Commits the swing with the sign the trial chose; each moved part is
                        // replaced by a rotated copy.
                        RotateArmDown(RhinoDoc.ActiveDoc, otherObjects, rotationLocation, axis, angle);
                    }
                    else
                    {
                        RotateArmDown(RhinoDoc.ActiveDoc, otherObjects, rotationLocation, -axis, angle);
                    }

                    // The guide circles are removed after the parts are moved.
                    RhinoDoc.ActiveDoc.Objects.Delete(guid, true);
                    RhinoDoc.ActiveDoc.Objects.Delete(guidYZ, true);

                }
                else
                {
                    RhinoDoc.ActiveDoc.Objects.Delete(guid, true);
                    RhinoDoc.ActiveDoc.Objects.Delete(guidYZ, true);
                }
            }
            finally
            {
                // Runs on every exit, early returns and exceptions included, so the re-entrancy
                // guard never stays set and an opened undo record is always closed.
                isProcessing = false;
                if (serialNumber != 0)
                {
                    RhinoDoc.ActiveDoc.EndUndoRecord(serialNumber);
                }
            }
        }

        /// <summary>
        /// Rotates every listed object by stepAngle radians about yaxis through pivot. The
        /// true argument deletes the source objects, so each one is replaced by a transformed copy.
        /// That raises replace events, which the isProcessing and selection guards handle.
        /// </summary>
        public static void RotateArmDown(RhinoDoc doc, List<RhinoObject> objects, Point3d pivot, Vector3d yaxis, double stepAngle)
        {
            foreach (var rhinoObject in objects)
            {
                if (rhinoObject != null)
                {
                    // The same rotation is built for each part, so all listed parts turn rigidly
                    // about one pivot.
                    Transform trans = Transform.Rotation(stepAngle, yaxis, pivot);
                    RhinoDoc.ActiveDoc.Objects.Transform(rhinoObject.Id, trans, true);
                }
            }
        }

        /// <summary>
        /// Rotation axis shared between onSelect and Gp_DynamicDraw; each preview frame sets it to
        /// the normal of the active guide plane.
        /// </summary>
        internal static Vector3d axis = Vector3d.Unset;
        /// <summary>
        /// Wire color of the preview, red for the arc plane and green for the arcYZ plane.
        /// </summary>
        internal static Color color = System.Drawing.Color.Red;

        /// <summary>
        /// Circle that onSelect constrains the pick to before the first preview frame.
        /// </summary>
        internal static Circle constrainCircle = new Circle();

        /// <summary>
        /// One GetPoint object reused for every swing, so its handler and constraint carry over
        /// between calls until they are set again.
        /// </summary>
        internal static GetPoint gp = new GetPoint();

        /// <summary>
        /// Guide planes through the moving end; their normals serve as rotation axes in the
        /// preview.
        /// </summary>
        internal static Plane xzPlane = new Plane();
        internal static Plane yzPlane = new Plane();

        /// <summary>
        /// Guide circles built by onSelect in xzPlane and yzPlane around the pivot; the preview
        /// switches the constraint between them.
        /// </summary>
        internal static Circle arc = new Circle();
        internal static Circle arcYZ = new Circle();

        /// <summary>
        /// Preview for each mouse move during the pick. It takes the active plane's normal as axis,
        /// measures the unsigned angle from the pivot-to-end direction to the pivot-to-cursor
        /// direction, chooses a sign by trial on locationObj, and draws rotated copies of every
        /// Brep part in otherObjects. Parts that are not Breps are neither drawn nor used in the
        /// trial.
        /// </summary>
        internal static void Gp_DynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            // Re-reads xFlag on every frame, so a change during the pick switches plane, color and
            // constraint circle at once.
            if (xFlag)
            {
                axis = xzPlane.ZAxis;
                color = System.Drawing.Color.Red;
                gp.Constrain(arc.ToNurbsCurve(), false);
            }
            else
            {
                axis = yzPlane.ZAxis;
                color = System.Drawing.Color.Green;
                gp.Constrain(arcYZ.ToNurbsCurve(), false);
            }

            // Example: pivot (0,0,10), end (0,0,5) and cursor (5,0,10) give unit vectors (0,0,-1)
            // and (1,0,0), so angle is pi/2.
            Point3d point = e.CurrentPoint;
            var currentVector = point - rotationLocation;
            var originalVector = location - rotationLocation;
            currentVector.Unitize();
            originalVector.Unitize();
            angle = Vector3d.VectorAngle(originalVector, currentVector);

            Transform transTo = Transform.Unset;
            Transform transFrom = Transform.Unset;

            // Both signed rotations are built because VectorAngle never returns a negative angle.
            transTo = Transform.Rotation(angle, axis, rotationLocation);
            transFrom = Transform.Rotation(angle, -axis, rotationLocation);
            bool boolean = false;
            // Same nearer-copy trial as in onSelect: only the part equal to locationObj decides,
            // and if none matches boolean stays false and the -axis rotation is used.
            if (otherObjects != null && otherObjects.Count > 0)
            {
                foreach (var other in otherObjects)
                {
                    if (other != null && other.Geometry is Brep)
                    {
                        if (other == locationObj)
                        {
                            var duplicateToBrep = ((Brep)other.Geometry).DuplicateBrep();
                            var duplicateFromBrep = ((Brep)other.Geometry).DuplicateBrep();
                            duplicateToBrep.Transform(transTo);
                            duplicateFromBrep.Transform(transFrom);
                            if (duplicateToBrep.GetBoundingBox(true).Center.DistanceTo(point) < duplicateFromBrep.GetBoundingBox(true).Center.DistanceTo(point))
                            {
                                boolean = true;
                            }
                            else { boolean = false; }
                        }
                    }
                }
            }
            // Only duplicates are transformed and drawn; the document objects stay put until
            // onSelect commits the swing.
            if (otherObjects != null && otherObjects.Count > 0)
            {
                foreach (var other in otherObjects)
                {
                    if (other != null && other.Geometry is Brep)
                    {
                        Brep brep = ((Brep)other.Geometry).DuplicateBrep();
                        if (boolean)
                        {
                            brep.Transform(transTo);
                            if (e.Display != null)
                            {
                                e.Display.DrawBrepWires(brep, color);
                            }
                        }
                        else
                        {
                            brep.Transform(transFrom);
                            if (e.Display != null)
                            {
                                e.Display.DrawBrepWires(brep, color);
                            }
                        }
                    }
                }
            }
        }
    }
}
