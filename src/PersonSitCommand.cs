/*
 * Implements a Rhino command that toggles a grouped person figure between sitting and standing. It
 * rotates the marked limb objects in one-degree steps and redraws after each step. All state lives
 * in the document: member user strings carry the body axes (xAxis, yAxis, zAxis), joint markers
 * and a sitInfo counter whose parity picks the direction. csEventHandler.dictgeom holds a stored
 * geometry set per group index. A sit run first rebuilds the group from that stored set, turned so
 * its axes match the current ones, then animates; a stand run animates the reverse rotations on
 * the current members. Each run that reaches the end increments sitInfo on every member, so the
 * next run goes the other way.
 */
using Rhino.Commands;
using Rhino.Input;
using Rhino.Geometry;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using System.Windows.Forms;
using static System.Windows.Forms.AxHost;
using System.Diagnostics.Eventing.Reader;
using System.Data.Common;
using System.Collections.Specialized;
using System.Globalization;

namespace RhinoPersonObject
{
    [CommandStyle(Style.ScriptRunner)]
    public class PersonSitCommand : Command
    {
        /// <summary>
        /// Raised at the start of each run that passes the undo check, before anything is picked;
        /// this command only ever sets it to true.
        /// </summary>
        internal static bool onReplaceFlag = false;
        /// <summary>
        /// Rhino constructs the command when the plugin loads; the constructor records that
        /// instance for the static Instance property.
        /// </summary>
        public PersonSitCommand()
        {
            Instance = this;
        }

        ///<summary>이 명령의 인스턴스입니다.</summary>
        public static PersonSitCommand Instance { get; private set; }

        ///<returns>플러그인에 있는 명령의 영어 이름입니다.</returns>
        public override string EnglishName => "NDudeSit";

        /// <summary>
        /// Returns Cancel while csEventHandler.isUndoing is set, and the picker's own result if the
        /// pick does not succeed. Returns Failure when the picked object is ungrouped, when its
        /// group lacks axis strings, or when a sit run finds no stored set for the group. Otherwise
        /// it returns Success. Malformed axis strings throw from double.Parse rather than returning
        /// a result.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            if (csEventHandler.isUndoing)
            {
                return Result.Cancel;
            }
            PersonSitCommand.onReplaceFlag = true;

            Rhino.DocObjects.ObjRef obj_ref;
            Rhino.Commands.Result getResult = Rhino.Input.RhinoGet.GetOneObject("Select Object", false,
              Rhino.DocObjects.ObjectType.AnyObject, out obj_ref);
            if (getResult != Rhino.Commands.Result.Success || obj_ref == null)
                return getResult;
            Rhino.DocObjects.RhinoObject obj = obj_ref.Object();
            if (obj == null)
            {
                return Result.Failure;
            }

            // Only the first group the picked object belongs to is used; every later step works on
            // that group's members, not on the picked object alone.
            int[] groupIndex = obj.GetGroupList();
            if (groupIndex == null || groupIndex.Length == 0)
            {
                return Result.Failure;
            }
            RhinoObject[] ro = doc.Groups.GroupMembers(groupIndex[0]);

            // Each axis takes its value from the last member, in group order, that carries the
            // key; members without the key are skipped.
            string xP = "", yP = "", zP = "";
            NameValueCollection memberStrings;
            foreach (var item in ro)
            {
                memberStrings = item.Attributes.GetUserStrings();
                foreach (string key in memberStrings.AllKeys)
                {
                    if (key == "xAxis")
                    {
                        xP = memberStrings[key];
                    }

                    if (key == "yAxis")
                    {
                        yP = memberStrings[key];
                    }
                    if (key == "zAxis")
                    {
                        zP = memberStrings[key];
                    }
                }
            }

            // The stored axes must each hold three values separated by semicolons; commas are
            // turned into points so text written with a comma decimal separator still parses. A
            // group without axis strings fails the command; a shorter string throws.
            if (xP == "" || yP == "" || zP == "")
            {
                return Result.Failure;
            }
            string[] xsplitP = xP.Split(';'); //xAxis "0.91;0.23;-0.31"
            double xP1 = double.Parse(xsplitP[0].Replace(',', '.'), CultureInfo.InvariantCulture);
            double xP2 = double.Parse(xsplitP[1].Replace(',', '.'), CultureInfo.InvariantCulture);
            double xP3 = double.Parse(xsplitP[2].Replace(',', '.'), CultureInfo.InvariantCulture);
            string[] ysplitP = yP.Split(';');
            double yP1 = double.Parse(ysplitP[0].Replace(',', '.'), CultureInfo.InvariantCulture);
            double yP2 = double.Parse(ysplitP[1].Replace(',', '.'), CultureInfo.InvariantCulture);
            double yP3 = double.Parse(ysplitP[2].Replace(',', '.'), CultureInfo.InvariantCulture);
            string[] zsplitP = zP.Split(';');
            double zP1 = double.Parse(zsplitP[0].Replace(',', '.'), CultureInfo.InvariantCulture);
            double zP2 = double.Parse(zsplitP[1].Replace(',', '.'), CultureInfo.InvariantCulture);
            double zP3 = double.Parse(zsplitP[2].Replace(',', '.'), CultureInfo.InvariantCulture);


            // These are the figure's current axes. They are the target orientation for rebuilt
            // geometry, and yHuman is the rotation axis for the whole animation.
            Vector3d xHuman = new Vector3d(xP1, xP2, xP3);
            Vector3d yHuman = new Vector3d(yP1, yP2, yP3);
            Vector3d zHuman = new Vector3d(zP1, zP2, zP3);

            Vector3d zP_Person = new Vector3d(0,0,0);
            Vector3d xP_Person = new Vector3d(0, 0, 0);
            Vector3d yP_Person = new Vector3d(0, 0, 0);

            string mySitInfo = null;
            // nextSit ends as the last integer sitInfo found among the members, or 0 if none
            // parses. Even means sit and odd means stand; for example, members holding "3" give 3,
            // so this run stands up.
            var nextSit = 0;
            foreach (var item in ro)
            {
                if(mySitInfo == null)
                {
                    mySitInfo = item.Attributes.GetUserString("sitInfo");
                    
                }
                
                string nextSitInfo = item.Attributes.GetUserString("sitInfo");
                if (!string.IsNullOrEmpty(nextSitInfo))
                {
                    int previousValue;
                    if (int.TryParse(nextSitInfo, out previousValue))
                    {
                        nextSit = previousValue;
                    }
                }
                item.CommitChanges();
            }
            if(nextSit % 2 == 0) //Sit
            {
                // Returns before any object is deleted when no stored set exists for the group.
                if (!csEventHandler.dictgeom.TryGetValue(groupIndex[0], out var originalGeometryList))
                {
                    return Result.Failure;
                }
                var geomList = originalGeometryList;
                var newObjectIDs = new List<Guid>();

                // Stored entries and members are paired by index, and the loop stops at the
                // shorter list. A member is replaced only when its deletion succeeds, and failed
                // additions are left out of the group.
                for (int i = 0; i < ro.Length && i < geomList.Count; i++)
                {
                    GeometryBase newGeometry = geomList[i].Item1.Duplicate();
                    ObjectAttributes newAttributes = geomList[i].Item2.Duplicate();
                    bool wasDeleted = doc.Objects.Delete(ro[i], true);
                    if (wasDeleted)
                    {
                        Guid newObjectID = doc.Objects.Add(newGeometry, newAttributes);
                        if (newObjectID != Guid.Empty)
                        {
                            newObjectIDs.Add(newObjectID);
                        }
                    }
                }
                if (newObjectIDs.Count > 0)
                {
                    doc.Groups.AddToGroup(groupIndex[0], newObjectIDs);
                }
                // Re-fetches the members so the axis read below sees the restored objects.
                ro = doc.Groups.GroupMembers(groupIndex[0]);
            }

            // For a sit run these are the stored set's axes; for a stand run nothing was restored,
            // so they repeat the first read. A key missing from every member keeps the earlier
            // value, because assignment happens only on a match.
            foreach (var item in ro)
            {
                //get current x,y,z vector of the person object
                NameValueCollection userStrings = item.Attributes.GetUserStrings();
                //xAxis , yAxis , zAxis

                foreach (string key in userStrings.AllKeys)
                {
                    if (key == "xAxis")
                    {
                        xP = userStrings[key];
                    }

                    if (key == "yAxis")
                    {
                        yP = userStrings[key];
                    }
                    if (key == "zAxis")
                    {
                        zP = userStrings[key];
                    }
                }
            }
            xsplitP = xP.Split(';'); //xAxis "0.91;0.23;-0.31"
            xP1 = double.Parse(xsplitP[0].Replace(',', '.'), CultureInfo.InvariantCulture);
            xP2 = double.Parse(xsplitP[1].Replace(',', '.'), CultureInfo.InvariantCulture);
            xP3 = double.Parse(xsplitP[2].Replace(',', '.'), CultureInfo.InvariantCulture);
            ysplitP = yP.Split(';');
            yP1 = double.Parse(ysplitP[0].Replace(',', '.'), CultureInfo.InvariantCulture);
            yP2 = double.Parse(ysplitP[1].Replace(',', '.'), CultureInfo.InvariantCulture);
            yP3 = double.Parse(ysplitP[2].Replace(',', '.'), CultureInfo.InvariantCulture);
            zsplitP = zP.Split(';');
            zP1 = double.Parse(zsplitP[0].Replace(',', '.'), CultureInfo.InvariantCulture);
            zP2 = double.Parse(zsplitP[1].Replace(',', '.'), CultureInfo.InvariantCulture);
            zP3 = double.Parse(zsplitP[2].Replace(',', '.'), CultureInfo.InvariantCulture);

            xP_Person = new Vector3d(xP1, xP2, xP3);
            yP_Person = new Vector3d(yP1, yP2, yP3);
            zP_Person = new Vector3d(zP1, zP2, zP3);

            // update location
            Plane sit_plane = new Plane(obj.Geometry.GetBoundingBox(true).Center, xP_Person, yP_Person);
            // Both planes share the picked object's bounding-box centre, so sit_xform is a pure
            // rotation about that point that takes the stored axes onto the current ones. Example:
            // stored x (1,0,0), y (0,1,0) and current x (0,1,0), y (-1,0,0) give a 90-degree turn
            // about world Z through the centre.
            Plane replace_plane = new Plane(obj.Geometry.GetBoundingBox(true).Center, xHuman, yHuman);
            Transform sit_xform = Transform.PlaneToPlane(sit_plane, replace_plane);

            // The members are replaced again, now by copies of every stored entry turned by
            // sit_xform and stamped with the current axes, so the figure keeps its present
            // orientation before it sits.
            if(nextSit % 2 == 0) //Sit
            {
                if (!csEventHandler.dictgeom.TryGetValue(groupIndex[0], out var originalGeometryList))
                {
                    return Result.Failure;
                }
                var geomList = new List<Tuple<GeometryBase, ObjectAttributes>>();
                var newObjectIDs = new List<Guid>();
                for (int i = 0; i < ro.Length; i++)
                {
                    doc.Objects.Delete(ro[i], true);
                }
                foreach(var item in originalGeometryList)
                {
                    GeometryBase newGeometry = item.Item1.Duplicate();
                    ObjectAttributes newAttributes = item.Item2.Duplicate();
                    newGeometry.Transform(sit_xform);
                    newAttributes.SetUserString("xAxis", $"{xHuman.X};{xHuman.Y};{xHuman.Z}");
                    newAttributes.SetUserString("yAxis", $"{yHuman.X};{yHuman.Y};{yHuman.Z}");
                    newAttributes.SetUserString("zAxis", $"{zHuman.X};{zHuman.Y};{zHuman.Z}");
                    Guid newObjectID = doc.Objects.Add(newGeometry, newAttributes);
                    if (newObjectID != Guid.Empty)
                    {
                        newObjectIDs.Add(newObjectID);
                    }
                    // The dictionary entry becomes these turned copies, so a later sit run starts
                    // from this orientation. Its transform is the identity if the figure's axes
                    // have not changed since.
                    geomList.Add(new Tuple<GeometryBase, ObjectAttributes>(newGeometry, newAttributes));
                }
                csEventHandler.dictgeom[groupIndex[0]] = geomList;
                if (newObjectIDs.Count > 0)
                {
                    doc.Groups.AddToGroup(groupIndex[0], newObjectIDs);
                }
                //Person replacement is finished
                ro = doc.Groups.GroupMembers(groupIndex[0]);
            }
            


            // Each point stays Point3d.Unset when no member carries its marker.
            Point3d pRKnee = Point3d.Unset, pLKnee = Point3d.Unset, rightFloorPos = Point3d.Unset,
                leftFloorPos = Point3d.Unset, neckJointPos = Point3d.Unset, centerBodyPos = Point3d.Unset,
                leftLegJointPos = Point3d.Unset, rightLegJointPos = Point3d.Unset, leftLegAnklePos = Point3d.Unset,
                rightLegAnklePos = Point3d.Unset, quadLeft = Point3d.Unset, quadRight = Point3d.Unset;

            foreach (var item in ro)
            {
                if(item != null)
                {
                    // Markers are tested in an else-if chain, so a member flagged with several of
                    // them records only the first match in this order.
                    if (item.Attributes.GetUserString("leftKnee") == "true")
                    {
                        pLKnee = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("rightKnee") == "true")
                    {
                        pRKnee = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("rightFloor") == "true")
                    {
                        rightFloorPos = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("leftFloor") == "true")
                    {
                        leftFloorPos = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("neck") == "true")
                    {
                        neckJointPos = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("centerBody") == "true")
                    {
                        centerBodyPos = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("leftLegJoint") == "true")
                    {
                        leftLegJointPos = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("rightLegJoint") == "true")
                    {
                        rightLegJointPos = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("leftLegAnkle") == "true")
                    {
                        leftLegAnklePos = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("rightLegAnkle") == "true")
                    {
                        rightLegAnklePos = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("leftQuad") == "true")
                    {
                        quadLeft = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (item.Attributes.GetUserString("rightQuad") == "true")
                    {
                        quadRight = item.Geometry.GetBoundingBox(true).Center;
                    }
                    else if (mySitInfo == null)
                    {
                        mySitInfo = item.Attributes.GetUserString("sitInfo");
                    }

                    var nextSitInfo = item.Attributes.GetUserString("sitInfo");
                    if (!string.IsNullOrEmpty(nextSitInfo))
                    {
                        mySitInfo = nextSitInfo;
                    }
                    item.CommitChanges();
                }

            }
            double stepAngle = 0.5 / 180.0 * Math.PI;
            // total is a quarter turn, π/2 radians, which is the full sweep of the animation.
            double total = Math.PI / 2;

            // torsoUp starts as the midpoint of the floor markers, but it is recomputed from the
            // leg joints before any rotation uses it.
            Point3d leftLegJointLoc = Point3d.Unset, rightLegJointLoc = Point3d.Unset, torsoUp = new Point3d((rightFloorPos.X + leftFloorPos.X) / 2, (rightFloorPos.Y + leftFloorPos.Y) / 2, (rightFloorPos.Z + leftFloorPos.Z) / 2);

            
            foreach (var item in ro)
            {
                if (item != null && item.Geometry != null && item.Attributes.GetUserString("centerBody") == "true")
                {
                    centerBodyPos = item.Geometry.GetBoundingBox(true).Center;
                }

                if (item == null)
                    continue;
                item.CommitChanges();
            }

            // With one-degree steps the animation loop below runs about 90 times.
            stepAngle = 1.0 / 180.0 * Math.PI;
            double conditionController = centerBodyPos.X;

            //Person Sit Animation.
            // Joint positions are re-read before each member moves, so each rotation pivots on
            // where the joints are after the previous ones.
            for (double angle = 0; angle < total; angle += stepAngle)
            {
                foreach (var item in ro)
                {
                    foreach (var item2 in ro)
                    {
                        if (item2.Attributes.GetUserString("leftLegJoint") == "true")
                        {
                            leftLegJointLoc = item2.Geometry.GetBoundingBox(true).Center;
                        }
                        else if (item2.Attributes.GetUserString("rightLegJoint") == "true")
                        {
                            rightLegJointLoc = item2.Geometry.GetBoundingBox(true).Center;
                        }
                        else if (item2.Attributes.GetUserString("leftKnee") == "true")
                        {
                            pLKnee = item2.Geometry.GetBoundingBox(true).Center;
                        }
                        else if (item2.Attributes.GetUserString("rightKnee") == "true")
                        {
                            pRKnee = item2.Geometry.GetBoundingBox(true).Center;
                        }
                        else if (item2.Attributes.GetUserString("rightFloor") == "true")
                        {
                            rightFloorPos = item2.Geometry.GetBoundingBox(true).Center;
                        }
                        else if (item2.Attributes.GetUserString("leftFloor") == "true")
                        {
                            leftFloorPos = item2.Geometry.GetBoundingBox(true).Center;
                        }
                        else if (item2.Attributes.GetUserString("centerBody") == "true")
                        {
                            centerBodyPos = item2.Geometry.GetBoundingBox(true).Center;
                        }
                        item2.CommitChanges();
                    }
                    // torsoUp is the midpoint of the two leg joints; for example, joints at
                    // (0,0,10) and (4,0,10) give (2,0,10), the pivot for the upper body.
                    torsoUp = new Point3d((leftLegJointLoc.X + rightLegJointLoc.X) / 2, (leftLegJointLoc.Y + rightLegJointLoc.Y) / 2, (leftLegJointLoc.Z + rightLegJointLoc.Z) / 2);

                    // Sit: each upper leg turns one step about its own knee around yHuman, with
                    // the positive sense given by the right-hand rule.
                    if (nextSit % 2 == 0) //Sit
                    {
                        NameValueCollection userStrings = item.Attributes.GetUserStrings();
                        if (item.Attributes.GetUserString("upperRightLeg") == "true")
                        {
                            RotateLeg(doc, item.Id, pRKnee, yHuman, stepAngle);
                        }
                        else if (item.Attributes.GetUserString("upperLeftLeg") == "true")
                        {
                            RotateLeg(doc, item.Id, pLKnee, yHuman, stepAngle);
                        }
                        else if (item.Attributes.GetUserString("sitUpperBody") == "true")
                        {
                            // The upper body turns one step with the left knee, then one step the
                            // opposite way about torsoUp. Opposite equal turns about parallel axes
                            // compose to a pure translation, so the pair moves the upper body
                            // without changing its orientation.
                            RotateLeg(doc, item.Id, pLKnee, yHuman, stepAngle);
                            RotateLeg(doc, item.Id, torsoUp, -yHuman, stepAngle);
                        }
                        // Members that already have a sitInfo key are rewritten with the unchanged
                        // nextSit on every step; the value only advances after the loop.
                        if (userStrings.AllKeys.Contains("sitInfo"))
                        {
                            item.Attributes.SetUserString("sitInfo", nextSit.ToString());
                            item.CommitChanges();
                        }
                    }
                    else
                    {
                        // Stand: the same rotations with the axis negated, and for the upper body
                        // in reverse order, so each step undoes one sit step. Sit applies knee(+)
                        // then torsoUp(−); stand applies torsoUp(+) then knee(−).
                        NameValueCollection userStrings = item.Attributes.GetUserStrings();
                        if (item.Attributes.GetUserString("upperRightLeg") == "true")
                        {
                            RotateLeg(doc, item.Id, pRKnee, -yHuman, stepAngle);
                        }
                        else if (item.Attributes.GetUserString("upperLeftLeg") == "true")
                        {
                            RotateLeg(doc, item.Id, pLKnee, -yHuman, stepAngle);
                        }
                        else if (item.Attributes.GetUserString("sitUpperBody") == "true")
                        {

                            RotateLeg(doc, item.Id, torsoUp, yHuman, stepAngle);
                            RotateLeg(doc, item.Id, pLKnee, -yHuman, stepAngle);
                        }
                        if (userStrings.AllKeys.Contains("sitInfo"))
                        {
                            item.Attributes.SetUserString("sitInfo", nextSit.ToString());
                            item.CommitChanges();
                        }
                    }

                    item.CommitChanges();

                }
                conditionController = centerBodyPos.X;

                //refresh current objects in ro array after replacing
                for (int i = 0; i < ro.Count(); i++)
                {
                    // The transforms made in this step replaced the document objects, so each
                    // member is looked up again by its Id. This lets the next step read the
                    // replaced objects.
                    ro[i] = new ObjRef(ro[i].Id).Object();
                }
                // Redrawing after every step is what makes the turn visible as an animation.
                doc.Views.Redraw();
            }
            // Incrementing flips the parity for the next run: a stored 0 sits and leaves 1, and a
            // 1 stands and leaves 2.
            nextSit++;

            foreach (var item in ro)
            {
                item.Attributes.SetUserString("sitInfo", nextSit.ToString());
                item.CommitChanges();
            }
            return Result.Success;
        }

        
        /// <summary>
        /// Rotates one document object by stepAngle radians about the line through pivot along
        /// yaxis. Passing true replaces the original instead of adding a copy, and a negated axis
        /// turns it the other way.
        /// </summary>
        private void RotateLeg(RhinoDoc doc, Guid id, Point3d pivot,
        Vector3d yaxis, double stepAngle)
        {
            Transform xform = Rhino.Geometry.Transform.Rotation(stepAngle, yaxis, pivot);
            doc.Objects.Transform(id, xform, true);
        }

    }
    
    

}
