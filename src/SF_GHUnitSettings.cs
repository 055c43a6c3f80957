/*
 * Holds default unit label strings, one public field per quantity kind, which callers may
 * overwrite.
 */
using Grasshopper.Kernel;

namespace Swordfish
{
    internal class SF_GHUnitSettings
    {
        public string length = "m";
        public string area = "m2";
        public string volume = "m3";
        public string angle = "deg";
        public string momentum = "kg*m";
        public string weight = "t";
    }
}
