using System.Linq;
using Grasshopper.Kernel;

namespace Swordfish.Tests
{
    /// <summary>What the host does for a test: starts the Eto platform, fills the inputs, solves.</summary>
    static class HostSteps
    {
        public static T Solve<T>(T component, params object[] inputs) where T : GH_Component
        {
            Rhino.UI.StandInPlatform.Start();
            for (int i = 0; i < inputs.Length; i++)
                component.Inputs[i].SetValues(inputs[i] == null ? new object[0] : inputs[i] is object[] list ? list : new[] { inputs[i] });
            component.Solve();
            return component;
        }

        public static object Out(this GH_Component c, int index) => c.Outputs[index].Values.FirstOrDefault();
    }
}
