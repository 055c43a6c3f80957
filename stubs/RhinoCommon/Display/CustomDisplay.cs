// Stand-in for the host (Rhino): a display conduit keeps what is added to it until Clear; it draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public partial class CustomDisplay : IDisposable
    {
        /// <summary>What is shown, in the order it was added: geometry, points, lines, arcs, texts and vectors.</summary>
        public readonly List<object> Items = new List<object>();

        public CustomDisplay(bool notSelectedGet) { Enabled = true; }

        public bool Enabled { get; set; }
        public bool IsDisposed { get; private set; }

        public void AddCurve(Curve curve, Color color) => Items.Add(curve.Duplicate());
        public void AddCurve(Curve curve, Color color, int thickness) => AddCurve(curve, color);
        public void AddLine(Line line, Color color) => Items.Add(line);
        public void AddArc(Arc arc, Color color) => Items.Add(arc);
        public void AddPoint(Point3d point, Color color) => Items.Add(point);
        public void AddText(Text3d text, Color color) => Items.Add(text);
        public void AddVector(Point3d anchor, Vector3d span, Color color) => Items.Add(new Line(anchor, span));
        public void Clear() => Items.Clear();
        public void Dispose() { Items.Clear(); Enabled = false; IsDisposed = true; }
    }

    public partial class Text3d
    {
        public Text3d(string text, Plane plane, double height) { Text = text; TextPlane = plane; Height = height; }
        public string Text { get; set; }
        public Plane TextPlane { get; set; }
        public double Height { get; set; }
    }
}
