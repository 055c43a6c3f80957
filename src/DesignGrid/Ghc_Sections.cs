/*
 * Cuts a half-hull Brep into section curves as a Grasshopper component. SolveInstance checks the
 * licence and stops with an error if it fails, then reads the Brep and the type, count, spacing
 * and display inputs. It maps the display integer to a side name and rejects a non-positive count
 * or spacing. The work is then passed to SFHull.GetSBW with the "S" tag, using the count for type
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
  public class Ghc_Sections : GH_Component
  {
    /// <summary>
    /// Places the component in the Swordfish tab, Design Grid panel, with the same name and
    /// nickname.
    /// </summary>
    public Ghc_Sections()
      : base("SF_Sections", "SF_Sections",
             "Get the sections of the hull.",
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
      // Type is read as an integer in SolveInstance: 0 uses Number, 1 uses Distance, and any other
      // value stops the solve with an error.
      pManager.AddIntegerParameter("Type", "T", "Choose how to split the hull (by number = 0, by distance = 1)", GH_ParamAccess.item, 0);
      pManager.AddIntegerParameter("Number", "N", "Set the number of equally spaced sections. This input works only with \"Type\" =0", GH_ParamAccess.item, 12);
      pManager.AddNumberParameter("Distance", "D", "Set the distance between sections starting from bow. This input works only with \"Type\" = 1", GH_ParamAccess.item, 2000);
      pManager.AddIntegerParameter("Display", "D", "Show how to display waterlines (Full = 0, Right = 1, Left = 2, Splitted = 3, Splitted inverse = 4)", GH_ParamAccess.item, 1);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Sections", "S", "Sections", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Check licence
      SFLicence SFLicenceObj = new SFLicence();
      // The error message is read before CheckLicence runs, so it holds whatever text the object
      // has after GetExpDate.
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
      DA.GetData(1, ref Type);

      int num = 0;
      DA.GetData(2, ref num);

      var dist = 0.0;
      DA.GetData(3, ref dist);

      int disp = 1;
      DA.GetData(4, ref disp);

      // Validate input
      string display = "Right";
      // Values outside 0 to 4 fall to the default branch, so GetSBW always receives one of five
      // side names, and an unknown value behaves like 1.
      switch (disp)
      {
        case 0: display = "Full"; break;
        case 1: display = "Starboard"; break;
        case 2: display = "Port"; break;
        case 3: display = "Split at Midship"; break;
        case 4: display = "Split Inverse"; break;
        default: display = "Starboard"; break;
      }

      // Both checks run whatever Type is, so the input that Type does not use must still be
      // positive; the defaults of 12 and 2000 pass.
      if (num <= 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, " The \"Number\" parameter must be greater than zero."); return;}
      if (dist <= 0.0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, " The \"Distance\" parameter must be greater than zero."); return; }

      // Execute
      List<Curve> Sections = new List<Curve>();

      if (Type == 0)
      {
        // The "S" tag is the only argument that differs from the waterline component's call, which
        // passes "W"; the second argument repeats Type alongside the count.
        Sections = Hull.GetSBW("S", 0, num, display);
      }
      else if (Type == 1)
      {
        // Type 1 passes the spacing as a double in place of the integer count.
        Sections = Hull.GetSBW("S", 1, dist, display);
      }
      else
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The \"Type\" input must be equal to 0 or 1");
        return;
      }

      // Output
      DA.SetDataList(0, Sections);
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.Sections2;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("ABA2600F-65A8-4E98-9DD3-1753216350C3"); }
    }

  }

}
