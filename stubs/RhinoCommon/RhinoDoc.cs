// Stand-in for the host (Rhino): one document in millimetres, and the application's console.
using System;

namespace Rhino
{
    public partial class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();

        public double ModelAbsoluteTolerance => 0.01;
        public double ModelAngleToleranceRadians => RhinoMath.ToRadians(ModelAngleToleranceDegrees);
        public double ModelAngleToleranceDegrees => 1.0;
        public Display.ViewTable Views { get; } = new Display.ViewTable();
        public DocObjects.Tables.LayerTable Layers { get; } = new DocObjects.Tables.LayerTable();
        public DocObjects.Tables.ObjectTable Objects { get; } = new DocObjects.Tables.ObjectTable();
    }

    public static class RhinoApp
    {
        public static void WriteLine(string message) => Console.WriteLine(message);
        public static void WriteLine(string format, params object[] args) => Console.WriteLine(format, args);
        public static void Write(string message) => Console.Write(message);
        /// <summary>Raised by the host when the user presses Esc; nobody presses it here.</summary>
        public static event EventHandler EscapeKeyPressed;
        /// <summary>Lets the host handle its pending events: nothing waits here.</summary>
        public static void Wait() { }
    }
}

namespace Rhino.Display
{
    public class ViewTable
    {
        /// <summary>No viewport draws here.</summary>
        public void Redraw() { }
    }
}
