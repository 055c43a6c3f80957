// Stand-in for the host (Rhino): Rhino supplies Eto's platform; this small platform gives every Eto
// widget a handler that keeps its property values, and runs the actions given to Invoke and AsyncInvoke.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Rhino.UI
{
    public static class RhinoEtoApp
    {
        static Eto.Forms.Window mainWindow;
        /// <summary>The host's main window, made once the platform has started.</summary>
        public static Eto.Forms.Window MainWindow => mainWindow ?? (mainWindow = new Eto.Forms.Form { Title = "Rhino" });
        public static Eto.Forms.Window MainWindowForDocument(RhinoDoc doc) => MainWindow;
    }

    public class StandInPlatform : Eto.Platform
    {
        public override string ID => "StandIn";

        /// <summary>Starts the platform and the Eto application, as Rhino does before any component runs.</summary>
        public static void Start()
        {
            lock (typeof(StandInPlatform))
            {
                if (Eto.Forms.Application.Instance != null) return;
                var platform = new StandInPlatform();
                var create = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create));
                foreach (var handler in typeof(Eto.Forms.Application).Assembly.GetTypes().Where(t => t.IsInterface && t.IsNestedPublic && t.Name == "IHandler" && !t.ContainsGenericParameters))
                {
                    var make = create.MakeGenericMethod(handler, typeof(HandlerProxy));
                    platform.Add(handler, () => make.Invoke(null, null));
                }
                Eto.Platform.Initialize(platform);
                new Eto.Forms.Application(platform);
            }
        }
    }

    /// <summary>A handler that keeps the values set on it and runs the actions it is given.</summary>
    public class HandlerProxy : DispatchProxy
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            string name = method.Name;
            if (name.StartsWith("set_") && args.Length == 1) { values[name.Substring(4)] = args[0]; return null; }
            if (name.StartsWith("get_") && args.Length == 0 && values.TryGetValue(name.Substring(4), out var v)) return v;
            if ((name == "Invoke" || name == "AsyncInvoke") && args.Length == 1 && args[0] is Action action) { action(); return null; }
            var type = method.ReturnType;
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}

namespace Rhino.UI
{
    public static class EtoExtensions
    {
        public static Eto.Drawing.Color ToEto(this System.Drawing.Color color) => Eto.Drawing.Color.FromArgb(color.R, color.G, color.B, color.A);
    }
}
