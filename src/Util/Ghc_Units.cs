/*
 * Builds an SF_GHUnitSettings object from six unit strings, which ParseNumber in the stability
 * result component uses to scale values before printing. Each input falls back to its registered
 * default when left unconnected, and the strings are copied over without any checking.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using Swordfish.Properties;

namespace Swordfish.Util
{
    public class Ghc_Units : GH_Component
    {
        public Ghc_Units()
          : base("SF Units Settings", "SF_UnitsSettings",
              "Set the units for a Stability Report",
              "Swordfish", "Util")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The strings must match the literals that ParseNumber compares against exactly, case
            // included. Any other text leaves that quantity unscaled, and the value is only
            // rounded.
            pManager.AddTextParameter("Length", "L", "Length units. Set 'm', 'cm' or 'mm'.", GH_ParamAccess.item, "m");
            pManager.AddTextParameter("Area", "A", "Area units. Set 'm2', 'cm2' or 'mm2'.", GH_ParamAccess.item, "m2");
            pManager.AddTextParameter("Volume", "V", "Volume units. Set 'm3', 'cm3' or 'mm3'.", GH_ParamAccess.item, "m3");
            pManager.AddTextParameter("Angle", "a", "Angle units. Set 'deg' or 'rad'.", GH_ParamAccess.item, "deg");
            pManager.AddTextParameter("Momentum", "M", "Momentum units. Set 'kg*m' or 'ton*m'.", GH_ParamAccess.item, "kg*m");
            // Weights are stored in kg: the default "t" divides them by 1000 in ParseNumber, "kg"
            // leaves them.
            pManager.AddTextParameter("Weight", "W", "Weight units. Set 'kg' or 't'.", GH_ParamAccess.item, "t");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Units", "U", "SF System Units object", GH_ParamAccess.item);
        }

        /// <summary>
        /// The licence check must pass before any output is set. On failure the Units output stays
        /// empty.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SFLicence licence = new SFLicence();
            licence.GetExpDate();
            string errMessage = licence.GetErrorMessage();
            if (!licence.CheckLicence())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, errMessage);
                return;
            }
            Message = licence.GetVersion();

            // Each local only matters if GetData fails. The usual fallback is the default
            // registered for that input.
            string length = "m";
            DA.GetData(0, ref length);
            string area = "m2";
            DA.GetData(1, ref area);
            string volume = "m3";
            DA.GetData(2, ref volume);
            string angle = "deg";
            DA.GetData(3, ref angle);
            string momentum = "kg*m";
            DA.GetData(4, ref momentum);
            string weight = "t";
            DA.GetData(5, ref weight);

            // A new settings object is built on every solve and passed on as a generic output.
            SF_GHUnitSettings us = new SF_GHUnitSettings();
            us.length = length;
            us.area = area;
            us.volume = volume;
            us.angle = angle;
            us.momentum = momentum;
            us.weight = weight;

            DA.SetData(0, us);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Swordfish.Properties.Resources.units_24; }
        }
        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this fixed GUID.
            get { return new Guid("02D61B99-2767-4DA3-B4C8-B5A03602C0D8"); }
        }
    }
}
