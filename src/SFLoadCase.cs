using Rhino.Geometry;

namespace Swordfish
{
    /// <summary>
    /// Weight and CG start as NaN and Point3d.Unset, the marks of a value not set. Callers must set
    /// both before using the case.
    /// </summary>
    public class SFLoadCase
    {
        public string Name = "Load Case example";
        public Point3d CG = Point3d.Unset;
        public double Weight = double.NaN;
        public SFLoadCase()
        {

        }
    }
}
