/*
 * xUnit tests that run Swordfish Grasshopper components through HostSteps.Solve, passing inputs in
 * order and reading the first output. They check the plugin's category registration, the units
 * settings component, and the load case component with full or partial inputs.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Swordfish.Hydrostatic;
using Swordfish.Util;
using Xunit;

namespace Swordfish.Tests
{
    public class UtilTests
    {
        [Fact]
        public void PriorityLoadGivesTheCategoryIconAndSymbol()
        {
            // The symbol and icon checks read what PriorityLoad registered on the component
            // server, so they must follow this call.
            Assert.Equal(GH_LoadingInstruction.Proceed, new SwordfishCategoryIcon().PriorityLoad());
            Assert.Equal('S', Grasshopper.Instances.ComponentServer.CategorySymbolNames["Swordfish"]);
            Assert.Equal(24, Grasshopper.Instances.ComponentServer.CategoryIcons["Swordfish"].Width);
        }

        [Fact]
        public void UnitsSettingsCarryTheInputsAndTheDefaults()
        {
            // Null stands for an input left out; the expected array shows area and momentum
            // falling back to m2 and kg*m while given units pass through.
            var c = HostSteps.Solve(new Ghc_Units(), "mm", null, "cm3", "rad", null, "kg");
            var us = (SF_GHUnitSettings)c.Out(0);
            Assert.Equal(new[] { "mm", "m2", "cm3", "rad", "kg*m", "kg" }, new[] { us.length, us.area, us.volume, us.angle, us.momentum, us.weight });
            Assert.StartsWith("Exp Date", c.Message);
        }

        [Fact]
        public void SetLoadCarriesWeightAndCG()
        {
            var c = HostSteps.Solve(new Ghc_SetLoadCase(), new Point3d(-4000, 0, 150), 8200.0);
            var load = (SFLoadCase)c.Out(0);
            Assert.Equal(new Point3d(-4000, 0, 150), load.CG);
            Assert.Equal(8200.0, load.Weight);
        }

        [Fact]
        public void SetLoadLeavesTheCGOrTheWeightNotGivenUnset()
        {
            // Balance and stability put what is unset at the CB and at the hull's own displacement.
            var c = HostSteps.Solve(new Ghc_SetLoadCase(), new Point3d(-4000, 0, 150), null);
            var load = (SFLoadCase)c.Out(0);
            Assert.Equal(new Point3d(-4000, 0, 150), load.CG);
            // A missing weight comes out as NaN, not zero.
            Assert.True(double.IsNaN(load.Weight));
            c = HostSteps.Solve(new Ghc_SetLoadCase(), null, 8200.0);
            load = (SFLoadCase)c.Out(0);
            // A missing CG comes out as Point3d.Unset, and leaving either input out raises no
            // warning.
            Assert.Equal(Point3d.Unset, load.CG);
            Assert.Equal(8200.0, load.Weight);
            Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }
    }
}
