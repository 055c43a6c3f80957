/*
 * Holds default unit label strings in public fields, which callers can overwrite after
 * construction.
 */
using Grasshopper;
using Rhino;

namespace Swordfish
{
    internal class SFUnitSettings
    {
        public string length = "m";
        public string area = "m2";
        public string volume = "m3";
        public string angle = "deg";
        public string momentum = "kg*m";
        public string weight = "t";

        /// <summary>
        /// Internal, so only this assembly can create instances.
        /// </summary>
        internal SFUnitSettings()
        {
        }
    }
}
