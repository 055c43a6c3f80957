/*
 * Cuts a half-hull Brep into waterline curves as a Grasshopper component. SolveInstance checks the
 * licence and stops with an error if it fails, then reads the Brep and the type, count, spacing
 * and display inputs. It maps the display integer to a side name and rejects a non-positive count
 * or spacing. The work is then passed to SFHull.GetSBW with the "W" tag, using the count for type
 * 0 and the spacing for type 1; any other type ends with an error and no output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Geometry;

namespace Swordfish.DesignGrid
{
  public class Ghc_Waterlines : GH_Component
  {
    public Ghc_Waterlines()
      : base("SF_Waterlines", "SF_Waterlines",
             "Get the waterlines of the hull.",
             "Swordfish", "Design Grid")
    {

    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary; }
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {

      pManager.AddBrepParameter("Half Hull", "HH", "Half hull to section as a Brep", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Type", "T", "Choose how to split the hull (by number = 0, by distance = 1)", GH_ParamAccess.item, 0);
      pManager.AddIntegerParameter("Number", "N", "Set the number of equally spaced waterlines. This input works only with \"Type\" =0", GH_ParamAccess.item, 5);
      pManager.AddNumberParameter("Distance", "D", "Set the distance between waterlines starting from the waterplane. This input works only with \"Type\" = 1", GH_ParamAccess.item, 600);
      // Only 0, 1 and 2 have their own side names; values 3 and 4, which the section component
      // accepts, fall back to starboard here.
      pManager.AddIntegerParameter("Display", "D", "Show how to display waterlines (Full = 0, Right = 1, Left = 2)", GH_ParamAccess.item, 1);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Waterlines", "W", "Waterlines", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Check licence
      SFLicence SFLicenceObj = new SFLicence();
      SFLicenceObj.GetExpDate();
      var Message = SFLicenceObj.GetErrorMessage();
      if (!SFLicenceObj.CheckLicence())
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Message);
        return;
      }
      else
      {
        this.Message = SFLicenceObj.GetVersion().ToString();
      }

      // Variables placeholder
      Brep HalfBrep = new Brep();
      // The return value is ignored, so a missing input leaves HalfBrep as the empty Brep created
      // above.
      DA.GetData(0, ref HalfBrep);

      SFHull Hull = new SFHull(null, HalfBrep);
      Hull.Source = 0;

      int Type = 0;
      int num = 0;
      double dist = 0.0;
      int disp = 1;

      DA.GetData(1, ref Type);
      DA.GetData(2, ref num);
      DA.GetData(3, ref dist);
      DA.GetData(4, ref disp);

      // Validate input
      string display = "Right";
      // Any value other than 0 or 2 gives the starboard side, so a display of 7 behaves like the
      // default of 1.
      switch (disp)
      {
        case 0: display = "Full"; break;
        case 1: display = "Starboard"; break;
        case 2: display = "Port"; break;
        default: display = "Starboard"; break;
      }

      // Both checks run whatever Type is, so the input that Type does not use must still be
      // positive; the defaults of 5 and 600 pass.
      if (num <= 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, " The \"Number\" parameter must be greater than zero."); return; }
      if (dist <= 0.0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, " The \"Distance\" parameter must be greater than zero."); return; }

      // Execute
      List<Curve> Waterlines = new List<Curve>();

      if (Type == 0)
      {
        Waterlines = Hull.GetSBW("W", 0, num, display);
      }
      else if (Type == 1)
      {
        // Type 1 passes the spacing as a double in place of the integer count, with the same "W"
        // tag and display name.
        Waterlines = Hull.GetSBW("W", 1, dist, display);
      }
      else
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The \"Type\" input must be equal to 0 or 1");
        return;
      }

      // Output
      DA.SetDataList(0, Waterlines);
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.Waterlines2;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("E1FFA626-A6A2-43F0-8E5C-B932E13B2911"); }
    }

  }

}
