/*
 * Holds one compartment's section curves, its solid geometry and a damaged flag, with no logic of
 * its own.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using Rhino.Geometry;

namespace Swordfish
{
    public class Compartment
    {
        public List<Curve> Sections { get; set; } = new List<Curve> { };
        public Brep BrepGeo { get; set; }

        public bool isDamaged { get; set; }

        public Compartment() { }
    }
}
