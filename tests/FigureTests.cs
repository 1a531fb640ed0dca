using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using RhinoPersonObject.SampleCsRectangleGrips;
using Xunit;
using static RhinoPersonObject.Tests.TestHost;

namespace RhinoPersonObject.Tests
{
    public class FigureTests
    {
        [Fact]
        public void IdleWithAnActiveLicenceRowHooksTheHandlersAndAnOpenedDocumentHooksThemAgainOnce()
        {
            RhinoDoc doc = FreshStart();
            // A new GUID makes the licence text unique to this run; the same text goes into the
            // active row and into the plug-in's static licText.
            string licence = "licence-" + Guid.NewGuid();
            Sql("INSERT INTO \"License\" (\"UID\", \"DurationInDays\", \"GenerateDate\", \"LicBase64\", \"isActive\") VALUES (@uid, 30, @date, @licence, true)",
                ("uid", "test"), ("date", DateTime.Now), ("licence", licence));
            RhinoPersonObjectPlugin.licenseType = "PCLicense";
            RhinoPersonObjectPlugin.licText = licence;
            new RhinoPersonObjectPlugin();

            RhinoApp.RaiseIdle();
            bool undoing = false;
            // The flag is read inside the Undo command's work, so the assertion needs it to be set
            // while Undo runs, not afterwards.
            RhinoApp.RunBuiltInCommand(doc, "Undo", () => undoing = csEventHandler.undoOnReplaceFlag);
            Assert.True(undoing);

            FreshStart();
            new RhinoPersonObjectPlugin();
            RhinoDoc.Open();
            RhinoApp.RaiseIdle();
            // With one onRotate subscription removed, the rotation below turns the stored axes
            // only if opening the second document hooked the handler again; the expected (0,1,0)
            // is the x axis (1,0,0) after exactly one quarter turn about Z.
            RhinoDoc.BeforeTransformObjects -= csEventHandler.onRotate;
            doc = RhinoDoc.Open();
            RhinoApp.RaiseIdle();
            Figure.Store();
            int group = Figure.Place(Point3d.Origin);
            RhinoApp.RunBuiltInCommand(doc, "Rotate", () => doc.TransformObjects(doc.Groups.GroupMembers(group).Select(o => o.Id),
                Transform.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin)));
            Assert.All(doc.Groups.GroupMembers(group), m => AssertNear(new Point3d(0, 1, 0), Axis(m, "xAxis")));
        }

        [Fact]
        public void NDudeCreatePlacesTheStoredFigureOnTheTypedPoint()
        {
            RhinoDoc doc = StartBehindGate();
            // A list of strings is not a stored figure, so NDudeCreate must fail to deserialize it
            // and throw; the real figure is stored again afterwards.
            Figure.Store(new List<string> { "not a figure" });
            Assert.Throws<SerializationException>(() => Run("NDudeCreate", "0,0,0"));
            Figure.Store();

            int group = Figure.Place(new Point3d(5, 5, 0));

            var members = doc.Groups.GroupMembers(group);
            // The group has one document object per figure part, and there is nothing else in the
            // document, so placing adds no stray objects.
            Assert.Equal(Figure.Parts.Length, members.Length);
            Assert.Equal(members.Length, doc.Objects.Count());
            // The two floor parts lie one unit either side of the placed point along y: (5,5,0)
            // gives (5,6,0) and (5,4,0).
            AssertNear(new Point3d(5, 6, 0), Center(Part(group, "leftFloor")));
            AssertNear(new Point3d(5, 4, 0), Center(Part(group, "rightFloor")));
            int layer = doc.Layers.FindByFullPath("PersonLayer", true);
            Assert.True(layer >= 0);
            Assert.All(members, m => Assert.Equal(layer, m.Attributes.LayerIndex));
            // The group's cache holds one entry per member.
            Assert.Equal(members.Length, csEventHandler.dictgeom[group].Count);

            // With no input queued, the point prompt reads end of input and cancels, so the
            // command reports failure and adds nothing.
            var cancelled = Run("NDudeCreate");
            Assert.Equal(Result.Failure, cancelled.Result);
            Assert.Contains("No point selected.", cancelled.Output);
            Assert.Equal(members.Length, doc.Objects.Count());
        }

        [Fact]
        public void NDudeSitSitsAFigureAndASecondRunStandsItUp()
        {
            RhinoDoc doc = StartBehindGate();
            Figure.Store();
            int group = Figure.Place(Point3d.Origin);
            Point3d thigh = Center(Part(group, "upperLeftLeg"));
            // Counts the one-degree steps that repeated addition of π/180 takes to reach a right
            // angle, since a floating-point sum may not land exactly on π/2; the expected sit is
            // that many degrees about Y through the left knee.
            int steps = 0;
            for (double angle = 0; angle < Math.PI / 2; angle += Math.PI / 180)
            {
                steps++;
            }

            Assert.Equal(Result.Success, Run("NDudeSit", Part(group, "neck").Id.ToString()).Result);
            var sat = Transform.Rotation(steps * Math.PI / 180, Vector3d.YAxis, Center(Part(group, "leftKnee")));
            AssertNear(sat * thigh, Center(Part(group, "upperLeftLeg")));
            // Every member, not only the moved leg, records the sit state: "1" after sitting, "2"
            // after standing.
            Assert.All(doc.Groups.GroupMembers(group), m => Assert.Equal("1", m.Attributes.GetUserString("sitInfo")));

            Assert.Equal(Result.Success, Run("NDudeSit", Part(group, "neck").Id.ToString()).Result);
            // The second run puts the thigh back at its centre from before sitting.
            AssertNear(thigh, Center(Part(group, "upperLeftLeg")));
            Assert.All(doc.Groups.GroupMembers(group), m => Assert.Equal("2", m.Attributes.GetUserString("sitInfo")));

            Guid loose = doc.Objects.Add(new Sphere(Point3d.Origin, 1).ToBrep());
            // A sphere that belongs to no figure group is refused.
            Assert.Equal(Result.Failure, Run("NDudeSit", loose.ToString()).Result);
        }

        [Fact]
        public void PickingAKneeSwingsThatLegAboutTheHipTowardTheTypedPoint()
        {
            RhinoDoc doc = StartBehindGate();
            Figure.Store();
            int group = Figure.Place(Point3d.Origin);
            OpenMenu();
            // AssertSwing expects exactly the objects with any of these user-string keys set to
            // "true" to turn.
            string[] leftLeg = { "leftQuad", "leftKnee", "leftKaval", "leftLegAnkle", "leftFoot" };

            // The target (0,6,10) lies 5 units along +y from the hip at (0,1,10); the expected
            // swing is a quarter turn about X through the hip.
            AssertSwing(group, "leftKnee", "0,6,10", Transform.Rotation(Math.PI / 2, Vector3d.XAxis, new Point3d(0, 1, 10)), leftLeg);
            // With xFlag set, the right knee is expected to swing about Y instead; the target
            // (5,-1,10) lies 5 units along +x from the right hip at (0,-1,10).
            csEventHandler.xFlag = true;
            AssertSwing(group, "rightKnee", "5,-1,10", Transform.Rotation(-Math.PI / 2, Vector3d.YAxis, new Point3d(0, -1, 10)),
                "rightQuad", "rightKnee", "rightKaval", "rightLegAnkle", "rightFoot");
            var hip = new Point3d(0, 1, 10);
            // The target lies 5 units from the hip, 45 degrees between +x and +y; with the left
            // leg already swung along +y, this is expected to be an eighth of a turn back about Z
            // through the hip.
            AssertSwing(group, "leftKnee", Typed(hip + 5 * new Vector3d(Math.Sqrt(0.5), Math.Sqrt(0.5), 0)), Transform.Rotation(-Math.PI / 4, Vector3d.ZAxis, hip), leftLeg);
            csEventHandler.xFlag = false;
            // Clearing xFlag and typing (0,6,10) again, straight along +y from the hip, is
            // expected to bring the leg back by the same eighth turn about Z.
            AssertSwing(group, "leftKnee", "0,6,10", Transform.Rotation(Math.PI / 4, Vector3d.ZAxis, hip), leftLeg);
            // Reads the private DynamicDraw event field through reflection; after four picks it
            // must hold a single handler, so repeated picks do not pile up draw handlers on the
            // shared GetPoint.
            Assert.Single(((Delegate)typeof(GetPoint).GetField("DynamicDraw", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(csEventHandler.gp)).GetInvocationList());
            // An empty line cancels the point prompt, so nothing moves.
            AssertSwing(group, "leftKnee", "", Transform.Identity);

            // The neck is not a knee: selecting it must leave the queued line unread, so no point
            // prompt is opened for it.
            Console.SetIn(new StringReader("0,6,10"));
            Part(group, "neck").Select(true);
            Assert.Equal("0,6,10", Console.In.ReadLine());
        }

        /// <summary>
        /// Picks one part with a typed target and checks that no object was added or removed, that
        /// each limb part moved by swing applied to its centre from before the pick, and that every
        /// other object stayed put.
        /// </summary>
        private static void AssertSwing(int group, string picked, string typed, Transform swing, params string[] limb)
        {
            var before = Doc.Objects.ToDictionary(o => o.Id, Center);
            // This host raises SelectObjects only when an object was not already selected, so
            // clearing the selection first makes the pick raise it every time.
            Doc.Objects.UnselectAll();
            // The typed line is queued on Console.In for the point prompt that the pick is
            // expected to open.
            Console.SetIn(new StringReader(typed));
            Part(group, picked).Select(true);
            Assert.Equal(before.Count, Doc.Objects.Count());
            foreach (RhinoObject obj in Doc.Objects)
            {
                bool turned = limb.Any(marker => obj.Attributes.GetUserString(marker) == "true");
                AssertNear(turned ? swing * before[obj.Id] : before[obj.Id], Center(obj));
            }
        }

        [Fact]
        public void RotatingAFigureTurnsItsStoredAxesAndCacheOnce()
        {
            RhinoDoc doc = StartBehindGate();
            // Per the first test, Idle is what hooks the plug-in's handlers, so it is raised
            // before the figure is rotated.
            RhinoApp.RaiseIdle();
            Figure.Store();
            int group = Figure.Place(Point3d.Origin);
            Point3d cachedFloor = Cached(group, "leftFloor");
            var quarterTurn = Transform.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin);

            // Rotate goes through the host's TransformObjects, which raises BeforeTransformObjects
            // once for the whole group before replacing each member.
            RhinoApp.RunBuiltInCommand(doc, "Rotate", () => doc.TransformObjects(doc.Groups.GroupMembers(group).Select(o => o.Id), quarterTurn));

            foreach (RhinoObject member in doc.Groups.GroupMembers(group))
            {
                // The stored axes start as the world axes: a quarter turn about Z sends x to
                // (0,1,0) and y to (-1,0,0), and leaves z at (0,0,1).
                AssertNear(new Point3d(0, 1, 0), Axis(member, "xAxis"));
                AssertNear(new Point3d(-1, 0, 0), Axis(member, "yAxis"));
                AssertNear(new Point3d(0, 0, 1), Axis(member, "zAxis"));
            }
            // The cached floor turns once, by the same quarter turn.
            AssertNear(quarterTurn * cachedFloor, Cached(group, "leftFloor"));
        }

        [Fact]
        public void UndoShiftsTheFigureCacheOnceAndAFixedPartCannotBeMoved()
        {
            RhinoDoc doc = StartBehindGate();
            Figure.Store();
            int group = Figure.Place(Point3d.Origin);
            Point3d cachedNeck = Cached(group, "neck");
            var undoMove = Transform.Translation(3, 0, 0);

            // Each Undo replaces every member with a copy moved 3 along x; the cache must follow
            // once per Undo: +3 after the first, +6 after the second.
            for (int undo = 1; undo <= 2; undo++)
            {
                RhinoApp.RunBuiltInCommand(doc, "Undo", () =>
                {
                    foreach (RhinoObject member in doc.Groups.GroupMembers(group))
                    {
                        doc.Objects.Transform(member.Id, undoMove, true);
                    }
                });
                AssertNear(cachedNeck + undo * new Vector3d(3, 0, 0), Cached(group, "neck"));
            }

            RhinoObject neck = Part(group, "neck");
            // Marks the neck as fixed and writes the attributes back to the document's object.
            neck.Attributes.SetUserString("interaction", "false");
            neck.CommitChanges();
            Point3d at = Center(neck);
            OpenMenu();
            neck.Select(true);
            // The Move is expected to print a refusal and to leave the neck at its centre.
            string output = Capture(() => RhinoApp.RunBuiltInCommand(doc, "Move",
                () => doc.TransformObjects(new[] { neck.Id }, Transform.Translation(0, 0, 5))));
            Assert.Contains("This object cannot be moved", output);
            AssertNear(at, Center(Part(group, "neck")));
        }

        [Fact]
        public void PasteAndAltDragGiveTheNewFigureACopyOfTheSourceCache()
        {
            RhinoDoc doc = StartBehindGate();
            Figure.Store();
            int dragged = Figure.Place(new Point3d(-20, 0, 0));
            int copied = Figure.Place(Point3d.Origin);
            OpenMenu();

            // A part of the copied figure is selected before CopyToClipboard and Paste; the Paste
            // work makes the new figure, whose cache must be a copy of the source's.
            Part(copied, "centerBody").Select(true);
            RhinoApp.RunBuiltInCommand(doc, "CopyToClipboard", () => { });
            int pasted = 0;
            RhinoApp.RunBuiltInCommand(doc, "Paste", () => pasted = CopyFigure(copied));
            AssertCacheCopied(copied, pasted);

            doc.Objects.UnselectAll();
            Part(dragged, "centerBody").Select(true);
            // Key 18 is Alt, so the following Drag is an Alt-drag copy; the plug-in is expected to
            // warn and still give the dropped figure a copy of the source cache.
            RhinoApp.RaiseKeyboardEvent(18);
            int dropped = 0;
            string output = Capture(() => RhinoApp.RunBuiltInCommand(doc, "Drag", () => dropped = CopyFigure(dragged)));
            Assert.Contains("Can not copy Use NDudeCreateMethod", output);
            AssertCacheCopied(dragged, dropped);
        }

        [Fact]
        public void RectanglePickFilterAcceptsOnlyRectangles()
        {
            var filter = new SampleCsGetRectangleCurve();
            bool Accepts(params double[] xy) => filter.CustomGeometryFilter(null,
                new PolylineCurve(Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], 0))), new ComponentIndex());

            // A closed four-corner rectangle passes; a parallelogram with the same number of
            // corners fails, and so does the rectangle left open without its closing point.
            Assert.True(Accepts(0, 0, 4, 0, 4, 2, 0, 2, 0, 0));
            Assert.False(Accepts(0, 0, 4, 0, 5, 2, 1, 2, 0, 0));
            Assert.False(Accepts(0, 0, 4, 0, 4, 2, 0, 2));
            // The grip's plural description differs from the stub base class, which gives "grips".
            Assert.Equal("rectangle points", new SampleCsRectangleGrip().ShortDescription(true));
        }

        private static Point3d Axis(RhinoObject member, string key)
        {
            // Axes are stored as "x;y;z" text and parsed with the invariant culture, so a culture
            // that writes decimals with a comma cannot break the parse.
            double[] values = member.Attributes.GetUserString(key).Split(';').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(values[0], values[1], values[2]);
        }

        private static void AssertCacheCopied(int source, int copy)
        {
            var original = csEventHandler.dictgeom[source];
            var copied = csEventHandler.dictgeom[copy];
            Assert.Equal(original.Count, copied.Count);
            for (int i = 0; i < original.Count; i++)
            {
                // Entries are compared by position: each copied geometry must be a separate
                // instance with the same bounding-box centre as its source.
                Assert.NotSame(original[i].Item1, copied[i].Item1);
                AssertNear(original[i].Item1.GetBoundingBox(true).Center, copied[i].Item1.GetBoundingBox(true).Center);
            }
        }
    }
}
