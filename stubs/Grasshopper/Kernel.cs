// Stand-in for the host (Grasshopper): the kernel types that the plugin calls, with the host's part
// kept small: put values on an input, solve once, read an output's values and the runtime messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

    [Flags]
    public enum GH_Exposure { hidden = 0, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32, senary = 64, septenary = 128, obscure = 65536 }

    public enum GH_LoadingInstruction { Proceed, Abort }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
        public virtual string Version => GetType().Assembly.GetName().Version.ToString();
    }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public class GH_Document { }

    /// <summary>One input or output of a component: its registration and the values it holds.</summary>
    public class GH_Param
    {
        public string Name, NickName, Description;
        public GH_ParamAccess Access;
        public bool Optional;
        public object Default;
        public readonly List<object> Values = new List<object>();
        /// <summary>What SetDataTree put on an output, as branches by path.</summary>
        public IGH_DataTree Tree;

        public void SetValues(params object[] values)
        {
            Values.Clear();
            Tree = null;
            Values.AddRange(values);
        }
    }

    public class GH_ParamManager
    {
        internal readonly List<GH_Param> Params = new List<GH_Param>();

        public GH_Param this[int index] => Params[index];
        public int ParamCount => Params.Count;

        int Add(string name, string nickname, string description, GH_ParamAccess access, object def)
        {
            Params.Add(new GH_Param { Name = name, NickName = nickname, Description = description, Access = access, Default = def });
            return Params.Count - 1;
        }

        public int AddNumberParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddNumberParameter(string n, string nn, string d, GH_ParamAccess a, double def) => Add(n, nn, d, a, def);
        public int AddIntegerParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddIntegerParameter(string n, string nn, string d, GH_ParamAccess a, int def) => Add(n, nn, d, a, def);
        public int AddTextParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddTextParameter(string n, string nn, string d, GH_ParamAccess a, string def) => Add(n, nn, d, a, def);
        public int AddBooleanParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddBooleanParameter(string n, string nn, string d, GH_ParamAccess a, bool def) => Add(n, nn, d, a, def);
        public int AddPointParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddPointParameter(string n, string nn, string d, GH_ParamAccess a, Rhino.Geometry.Point3d def) => Add(n, nn, d, a, def);
        public int AddPlaneParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddPlaneParameter(string n, string nn, string d, GH_ParamAccess a, Rhino.Geometry.Plane def) => Add(n, nn, d, a, def);
        public int AddColourParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddColourParameter(string n, string nn, string d, GH_ParamAccess a, Color def) => Add(n, nn, d, a, def);
        public int AddCurveParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddSurfaceParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddBrepParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddMeshParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddGeometryParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
        public int AddGenericParameter(string n, string nn, string d, GH_ParamAccess a) => Add(n, nn, d, a, null);
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataTree(int index, IGH_DataTree tree);
    }

    public abstract class GH_Component
    {
        public class GH_InputParamManager : GH_ParamManager { }
        public class GH_OutputParamManager : GH_ParamManager { }

        public readonly GH_InputParamManager Inputs = new GH_InputParamManager();
        public readonly GH_OutputParamManager Outputs = new GH_OutputParamManager();
        readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string Message { get; set; }
        public bool Hidden { get; set; }

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
            RegisterInputParams(Inputs);
            RegisterOutputParams(Outputs);
        }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => messages.Where(m => m.Key == level).Select(m => m.Value).ToList();

        /// <summary>
        /// ExpirePreview does nothing in this stub, while Grasshopper marks the component's preview
        /// as expired and, when redraw is true, redraws the viewports.
        /// </summary>
        public virtual void ExpirePreview(bool redraw) { }
        public virtual void RemovedFromDocument(GH_Document document) { }

        /// <summary>The host's solve: collects the inputs, runs SolveInstance once, keeps the outputs.</summary>
        public void Solve()
        {
            messages.Clear();
            Message = null;
            foreach (var p in Outputs.Params) p.SetValues();
            foreach (var p in Inputs.Params)
            {
                if (p.Values.Count == 0 && p.Default == null && !p.Optional)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
                    return;
                }
            }
            // SolveInstance runs only once here. An item-access input reads only its first value
            // and the other values are ignored. Grasshopper instead calls SolveInstance once for
            // each matched item or branch of its inputs, so a list given to an item input yields
            // one output per value there but only one here.
            try { SolveInstance(new GH_DataAccess(this)); }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + e.Message);
            }
        }

        class GH_DataAccess : IGH_DataAccess
        {
            readonly GH_Component owner;
            public GH_DataAccess(GH_Component owner) { this.owner = owner; }

            List<object> Collect(GH_Param p) => p.Values.Count > 0 ? p.Values : p.Default != null ? new List<object> { p.Default } : p.Values;

            public bool GetData<T>(int index, ref T destination)
            {
                var values = Collect(owner.Inputs[index]);
                if (values.Count == 0 || !GH_Convert.ToType(values[0], out T value)) return false;
                destination = value;
                return true;
            }

            public bool GetData<T>(string name, ref T destination)
            {
                int index = owner.Inputs.Params.FindIndex(p => p.Name == name);
                return index >= 0 && GetData(index, ref destination);
            }

            public bool GetDataList<T>(int index, List<T> list)
            {
                bool any = false;
                foreach (var v in Collect(owner.Inputs[index]))
                    if (GH_Convert.ToType(v, out T value)) { list.Add(value); any = true; }
                return any;
            }

            public bool SetData(int index, object data) { owner.Outputs[index].SetValues(data); return true; }

            public bool SetDataList(int index, IEnumerable data)
            {
                owner.Outputs[index].SetValues(data == null ? new object[0] : data.Cast<object>().ToArray());
                return true;
            }

            public bool SetDataTree(int index, IGH_DataTree tree)
            {
                var p = owner.Outputs[index];
                p.SetValues(tree.AllObjects().ToArray());
                p.Tree = tree;
                return true;
            }
        }
    }

    /// <summary>The conversions Grasshopper makes between what an input holds and what is asked of it.</summary>
    public static class GH_Convert
    {
        public static bool ToType<T>(object value, out T result)
        {
            result = default(T);
            if (value == null) return false;
            if (value is T t) { result = t; return true; }
            var target = typeof(T);
            // A surface where a Brep is asked, and a Brep meshed where a mesh is asked.
            if (target == typeof(Rhino.Geometry.Brep) && value is Rhino.Geometry.Surface srf) value = srf.ToBrep();
            if (target == typeof(Rhino.Geometry.Mesh) && value is Rhino.Geometry.Brep brep)
            {
                var mesh = new Rhino.Geometry.Mesh();
                foreach (var face in Rhino.Geometry.Mesh.CreateFromBrep(brep, Rhino.Geometry.MeshingParameters.QualityRenderMesh)) mesh.Append(face);
                value = mesh;
            }
            if (value is T converted) { result = converted; return true; }
            try
            {
                if (target == typeof(double) || target == typeof(int) || target == typeof(bool) || target == typeof(string))
                {
                    object v = value;
                    if (target == typeof(int) && value is double d) v = (int)Math.Round(d);
                    result = (T)Convert.ChangeType(v, target, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (FormatException) { return false; }
            catch (InvalidCastException) { return false; }
            return false;
        }
    }

    public class GH_ComponentServer
    {
        public readonly Dictionary<string, Bitmap> CategoryIcons = new Dictionary<string, Bitmap>();
        public readonly Dictionary<string, char> CategorySymbolNames = new Dictionary<string, char>();

        public void AddCategoryIcon(string category, Bitmap icon) => CategoryIcons[category] = icon;
        public void AddCategorySymbolName(string category, char symbol) => CategorySymbolNames[category] = symbol;

        /// <summary>The host's loading: runs the assembly's priorities and returns its info and components.</summary>
        public GH_AssemblyInfo LoadAssembly(System.Reflection.Assembly assembly, List<GH_Component> components)
        {
            var types = assembly.GetTypes().Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            foreach (var t in types.Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t)))
                if (((GH_AssemblyPriority)Activator.CreateInstance(t)).PriorityLoad() == GH_LoadingInstruction.Abort) return null;
            components.AddRange(types.Where(t => typeof(GH_Component).IsAssignableFrom(t)).Select(t => (GH_Component)Activator.CreateInstance(t)));
            return types.Where(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)).Select(t => (GH_AssemblyInfo)Activator.CreateInstance(t)).FirstOrDefault();
        }
    }
}

namespace Grasshopper
{
    public static class Instances
    {
        public static readonly Kernel.GH_ComponentServer ComponentServer = new Kernel.GH_ComponentServer();
    }
}
