// The start: does Grasshopper's part and no more. It starts the Eto platform stand-in, loads the
// built plugin, runs its priority load, lists its components, and solves one short definition.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Rhino.Geometry;

static class Program
{
    static Dictionary<string, GH_Component> byNick;

    static int Main()
    {
        Rhino.UI.StandInPlatform.Start();
        var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Swordfish.dll"));
        var components = new List<GH_Component>();
        var info = Grasshopper.Instances.ComponentServer.LoadAssembly(plugin, components);
        Console.WriteLine($"{info.Name} {info.Version}: {info.Description}");
        foreach (var c in components.OrderBy(c => c.SubCategory).ThenBy(c => c.Name))
            Console.WriteLine($"  {c.Name} ({c.NickName}) in {c.Category} > {c.SubCategory}");
        byNick = components.ToDictionary(c => c.NickName);

        Console.WriteLine();
        Show(Run("SF_UnitsSettings", "mm", null, null, "rad"));
        Show(Run("SF_SetLoad", new Point3d(-5000, 0, 200), 9000.0));
        // A NACA 0010 profile from the library, then dimensioned to a 1000 mm chord with a 3 mm trailing gap.
        var naca = Run("SF_NacaLib", 0);
        Show(naca);
        Show(Run("SF_NACADim", naca.Outputs[0].Values.FirstOrDefault(), 1000.0, 3.0));

        // A sailing yacht's half hull designed by the plugin (12 m long, 4 m beam, 1.5 m draft, 1.2 m
        // freeboard, bow raked 15 degrees), closed on its mirror into a hull; then its hydro sections every
        // 250 mm and its hydrostatics.
        var half = Run("SF_SailingHull", 12000.0, 4000.0, 0.6, 1500.0, 0.8, -200.0, 300.0, 0.3, 1200.0, 15.0);
        Show(half);
        Console.WriteLine($"  its box: {((Surface)half.Outputs[0].Values[0]).GetBoundingBox(true)}");
        var hull = Run("SF_CloseHull", half.Outputs[0].Values.FirstOrDefault(), "Yacht");
        var sections = Run("SF_AddHydroSecs", hull.Outputs[1].Values.FirstOrDefault(), 250.0);
        var hydro = Run("SF_Hydrostatic", sections.Outputs[0].Values.FirstOrDefault(), 1025.0, null, 2);
        foreach (var c in new[] { hull, sections, hydro })
            foreach (var m in c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Concat(c.RuntimeMessages(GH_RuntimeMessageLevel.Error)))
                Console.WriteLine($"{c.NickName}: {m}");
        Console.WriteLine($"{hull.NickName} -> {sections.NickName} ({sections.Outputs[1].Values.Count} sections) -> {hydro.NickName}, mode 2:");
        foreach (var line in hydro.Outputs[2].Values.Cast<string>().Where(l => new[] { "Vol ", "Displacement ", "LCB ", "WPA ", "T " }.Any(l.StartsWith)))
            Console.WriteLine("  " + line);

        // A load case of 20 t with a low CG over the LCB floats the hull: balance, stability from 0 to 10
        // degrees within 30 iterations, and its report in the units set.
        object units = byNick["SF_UnitsSettings"].Outputs[0].Values.FirstOrDefault();
        var load = Run("SF_SetLoad", new Point3d(-6278, 0, -700), 20000.0).Outputs[0].Values.FirstOrDefault();
        var balance = Run("SF_Balance", sections.Outputs[0].Values.FirstOrDefault(), load, 1025.0, null, null, null, 2, true);
        var balanced = balance.Outputs[1].Values.FirstOrDefault();
        double Field(string name) => (double)balanced.GetType().GetField(name).GetValue(balanced);
        Console.WriteLine($"SF_Balance: {balance.Outputs[0].Values.Cast<string>().FirstOrDefault(l => l.StartsWith("Result"))}, displacement = {Field("Displ"):0.#} kg, trim = {Field("Trim"):0.###} deg");
        var stability = Run("SF_Stability", sections.Outputs[0].Values.FirstOrDefault(), load, 1025.0, null, null, 0, 10, "30", 2, true);
        Console.WriteLine($"SF_Stability: GZ = {string.Join("; ", stability.Outputs[5].Values.Take(11).Select(v => $"{v:0.#}"))} mm");
        var print = Run("SF_StabResult", stability.Outputs[1].Values.FirstOrDefault(), new object[] { "GZ", "Heel", "RM" }, 1025.0, units, 3, false);
        foreach (string line in print.Outputs[2].Values.Skip(1))
            Console.WriteLine("  " + line.TrimEnd(';'));

        // The design grid: the yacht's sections every 2000 mm from the bow, its design waterline, laid out in the linesplan's sheets.
        var grid = Run("SF_Sections", half.Outputs[0].Values.FirstOrDefault(), 1, null, 2000.0);
        var dwl = Run("SF_DWL", hull.Outputs[1].Values.FirstOrDefault(), 1);
        var plan = Run("SF_Linesplan", hull.Outputs[1].Values.FirstOrDefault(), grid.Outputs[0].Values.ToArray(), null, null, dwl.Outputs[0].Values.ToArray(), 0, false);
        Console.WriteLine($"{grid.NickName}: sections at x = {string.Join(", ", grid.Outputs[0].Values.Cast<Curve>().Select(c => $"{c.PointAtStart.X:0}"))}");
        Console.WriteLine($"{dwl.NickName}: {string.Join(", ", dwl.Outputs[0].Values.Cast<Curve>().Select(c => $"{c.GetLength():0} mm long"))}");
        Console.WriteLine($"{plan.NickName}: sheets {string.Join(", ", plan.Outputs[0].Values.Cast<Curve>().Select(c => c.GetBoundingBox(true)).Select(b => $"{b.Diagonal.X:0} x {b.Diagonal.Y:0} at {b.Min.X:0},{b.Min.Y:0}"))}");
        return 0;
    }

    /// <summary>Puts the values on the component's inputs (null leaves one empty) and solves it.</summary>
    static GH_Component Run(string nickName, params object[] inputs)
    {
        var c = byNick[nickName];
        for (int i = 0; i < inputs.Length; i++)
            c.Inputs[i].SetValues(inputs[i] == null ? new object[0] : inputs[i] is object[] list ? list : new[] { inputs[i] });
        c.Solve();
        return c;
    }

    static void Show(GH_Component c)
    {
        Console.WriteLine($"{c.NickName}: {c.Message?.Replace("\n", " ")}");
        for (int i = 0; i < c.Outputs.ParamCount; i++)
            Console.WriteLine($"  {c.Outputs[i].NickName} = {string.Join("; ", c.Outputs[i].Values.Select(Describe))}");
        foreach (GH_RuntimeMessageLevel level in Enum.GetValues(typeof(GH_RuntimeMessageLevel)))
            foreach (var m in c.RuntimeMessages(level)) Console.WriteLine($"  {level}: {m}");
    }

    /// <summary>A plugin object is shown by its fields, as a panel would list them; a curve by its length and box.</summary>
    static string Describe(object v) => v is Curve crv ? $"{(crv.IsClosed ? "closed" : "open")} curve {crv.GetLength():0.###} long in {crv.GetBoundingBox(true)}"
        : v == null || v.GetType().Namespace != "Swordfish" ? $"{v}"
        : v.GetType().Name + " { " + string.Join(", ", v.GetType().GetFields().Select(f => $"{f.Name} = {Describe(f.GetValue(v))}")) + " }";
}
