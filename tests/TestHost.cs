using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Npgsql;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using RhinoPersonObject;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RhinoPersonObject.Tests
{
    /// <summary>
    /// What the host does around the plug-in in a test: a new document, the plug-in's static state
    /// as at a fresh start, and, behind the licence gate, the commands and handlers as after a
    /// successful load.
    /// </summary>
    internal static class TestHost
    {
        internal static RhinoDoc Doc => RhinoDoc.ActiveDoc;

        internal static RhinoDoc FreshStart()
        {
            foreach (Type type in new[] { typeof(RhinoApp), typeof(RhinoDoc), typeof(Command) })
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    field.SetValue(null, null);
                }
            }
            foreach (Type type in new[] { typeof(csEventHandler), typeof(CreatePersonCommand), typeof(PersonSitCommand), typeof(keyboardHook), typeof(RhinoPersonObjectPlugin) })
            {
                type.TypeInitializer?.Invoke(null, null);
            }
            typeof(CreatePersonCommand).GetField("cachedDict", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            RhinoPersonObjectPlugin.licenseType = null;
            return RhinoDoc.New();
        }

        /// <summary>Commands created and Idle raised as after a load that passed the gate.</summary>
        internal static RhinoDoc StartBehindGate()
        {
            RhinoDoc doc = FreshStart();
            var plugIn = new RhinoPersonObjectPlugin();
            plugIn.CreateCommands();
            RhinoApp.RaiseIdle();
            return doc;
        }

        internal static void Sql(string sql, params (string Name, object Value)[] parameters)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=general;Username=postgres"))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                foreach (var parameter in parameters)
                {
                    command.Parameters.AddWithValue(parameter.Name, parameter.Value);
                }
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>Runs a command by name with the given typed lines; gives its result and what it wrote.</summary>
        internal static (Result Result, string Output) Run(string commandName, params string[] typedLines)
        {
            Result result = Result.Nothing;
            EventHandler<CommandEventArgs> ended = (s, e) => result = e.CommandResult;
            Command.EndCommand += ended;
            Console.SetIn(new StringReader(string.Join("\n", typedLines)));
            string output = Capture(() => Assert.True(RhinoApp.ExecuteCommand(Doc, commandName)));
            Command.EndCommand -= ended;
            return (result, output);
        }

        /// <summary>What the action writes to Rhino's command line.</summary>
        internal static string Capture(Action action)
        {
            TextWriter output = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(output);
            }
            return written.ToString();
        }

        /// <summary>The radial menu already open, as on a second pick (no Eto platform here to open it).</summary>
        internal static void OpenMenu()
        {
            csEventHandler.popup = (PopupMenu)FormatterServices.GetUninitializedObject(typeof(PopupMenu));
            GC.SuppressFinalize(csEventHandler.popup);
        }

        /// <summary>What Rhino's Paste or Alt+Drag adds: copies of the figure's parts in a new group.</summary>
        internal static int CopyFigure(int group)
        {
            int copy = Doc.Groups.Add();
            foreach (RhinoObject member in Doc.Groups.GroupMembers(group))
            {
                ObjectAttributes attributes = member.Attributes.Duplicate();
                attributes.RemoveFromAllGroups();
                attributes.AddToGroup(copy);
                Doc.Objects.Add(member.Geometry, attributes);
            }
            return copy;
        }

        internal static Point3d Cached(int group, string marker) =>
            csEventHandler.dictgeom[group].Single(t => t.Item2.GetUserString(marker) == "true").Item1.GetBoundingBox(true).Center;

        internal static string Typed(Point3d point) => FormattableString.Invariant($"{point.X},{point.Y},{point.Z}");

        internal static Point3d Center(RhinoObject obj) => obj.Geometry.GetBoundingBox(true).Center;

        internal static RhinoObject Part(int group, string marker) =>
            Doc.Groups.GroupMembers(group).Single(o => o.Attributes.GetUserString(marker) == "true");

        internal static void AssertNear(Point3d expected, Point3d actual)
        {
            Assert.True(expected.DistanceTo(actual) < 1e-6, $"expected {expected}, got {actual}");
        }
    }

    /// <summary>
    /// A small standing figure, stored as the NDudeCreate command reads it: a BinaryFormatter
    /// Dictionary of part geometry and attributes, each part a box whose user strings name it.
    /// Feet on z = 0 around the floor midpoint (0, 0, 0), each carrying its floor marker; the left
    /// leg at y = 1, the right at y = -1.
    /// </summary>
    internal static class Figure
    {
        internal static readonly (string Marker, double X, double Y, double Z)[] Parts =
        {
            ("leftFoot leftFloor", 0, 1, 0), ("rightFoot rightFloor", 0, -1, 0),
            ("leftLegAnkle", 0, 1, 1), ("rightLegAnkle", 0, -1, 1),
            ("leftKaval", 0, 1, 3), ("rightKaval", 0, -1, 3),
            ("leftKnee", 0, 1, 5), ("rightKnee", 0, -1, 5),
            ("leftQuad", 0, 1, 7.5), ("rightQuad", 0, -1, 7.5),
            ("upperLeftLeg", 0, 1, 8), ("upperRightLeg", 0, -1, 8),
            ("leftLegJoint", 0, 1, 10), ("rightLegJoint", 0, -1, 10),
            ("centerBody", 0, 0, 13), ("sitUpperBody", 0, 0, 14), ("neck", 0, 0, 16)
        };

        internal static void Store()
        {
            var figure = new Dictionary<GeometryBase, ObjectAttributes>();
            foreach (var part in Parts)
            {
                var center = new Point3d(part.X, part.Y, part.Z);
                var attributes = new ObjectAttributes();
                foreach (var (key, value) in part.Marker.Split(' ').Select(marker => (marker, "true")).Concat(new[] { ("allBody", "true"), ("sitInfo", "0"), ("xAxis", "1;0;0"), ("yAxis", "0;1;0"), ("zAxis", "0;0;1") }))
                {
                    attributes.SetUserString(key, value);
                }
                figure.Add(new BoundingBox(center - new Vector3d(0.2, 0.2, 0.2), center + new Vector3d(0.2, 0.2, 0.2)).ToBrep(), attributes);
            }
            Store(figure);
        }

        /// <summary>Stores the data as the figure's Serialized row.</summary>
        internal static void Store(object data)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, data);
                TestHost.Sql("DELETE FROM \"Serialized\" WHERE \"Plugin\" = @plugin", ("plugin", "RhinoPersonObject"));
                TestHost.Sql("INSERT INTO \"Serialized\" (\"Plugin\", \"Name\", \"Data\") VALUES (@plugin, @name, @data)",
                    ("plugin", "RhinoPersonObject"), ("name", "Dude"), ("data", stream.ToArray()));
            }
        }

        /// <summary>NDudeCreate at the point; gives the new figure's group.</summary>
        internal static int Place(Point3d at)
        {
            Assert.Equal(Result.Success, TestHost.Run("NDudeCreate", TestHost.Typed(at)).Result);
            return TestHost.Doc.Objects.Last().GetGroupList()[0];
        }
    }
}
