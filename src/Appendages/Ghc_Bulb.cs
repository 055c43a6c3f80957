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

namespace Swordfish.Appendages
{
  /// <summary>
  /// Grasshopper component that builds a closed keel bulb from one to three profile curves plus
  /// optional half sections, and reports its lead weight.
  /// </summary>
  public class Ghc_Bulb : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public Ghc_Bulb()
      : base("SF_Bulb", "SF_Bulb",
          "Create a bulb from profile curves and sections",
          "Swordfish", "Appendages")
    {
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary; }
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("P1", "Profile 1", "Upper bulb profile defined on the xz plane. Start and end points must be on the same axis.", GH_ParamAccess.item);
      pManager.AddCurveParameter("P2", "Profile 2", "Lateral bulb profile // to the xy plane. Start and end points must be on the same axis.", GH_ParamAccess.item);
      pManager.AddCurveParameter("P3", "Profile 3", "Lower bulb profile defined on the xz plane. Start and end points must be on the same axis", GH_ParamAccess.item);
      pManager.AddCurveParameter("S", "Sections", "Bulb half section profiles. The component need at least two section curves", GH_ParamAccess.list);
      pManager.AddNumberParameter("D", "Density", "Lead density in kg/dm3", GH_ParamAccess.item, 11.34);

      // Only P1 is required. The inputs present decide which construction branch runs below.
      pManager[1].Optional = true;
      pManager[2].Optional = true;
      pManager[3].Optional = true;
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("E", "Edges", "Lateral profile edges", GH_ParamAccess.list);
      pManager.AddBrepParameter("B", "Bulb", "Bulb as a Brep", GH_ParamAccess.item);
      pManager.AddNumberParameter("W", "Weight", "Final weight in kg", GH_ParamAccess.item);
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
      Curve c1 = null;
      // A missing P1 is only a warning. Later, no branch matches, so the "Case not found" error
      // and the open-Brep error follow.
      var B1 = DA.GetData(0, ref c1);
      if (B1 == false)
      {
        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "P1 curve is missing. Connect at least c1, then in progress the other profile curves if needed");
      }
      else
      {
        // The profiles are turned so that each one runs from larger X to smaller X. This gives the
        // loft and the network surface a consistent direction across curves.
        if (c1.PointAtStart.X < c1.PointAtEnd.X)
        {
          c1.Reverse();
        }
      }

      Curve c2 = null;
      var B2 = DA.GetData(1, ref c2);
      if (B2 == true)
        if (c2.PointAtStart.X < c2.PointAtEnd.X)
        {
          c2.Reverse();
        }

      Curve c3 = null;
      var B3 = DA.GetData(2, ref c3);
      if (B3 == true)
        if (c3.PointAtStart.X < c3.PointAtEnd.X)
        {
          c3.Reverse();
        }

      List <Curve> c4 = new List<Curve>();
      DA.GetDataList(3, c4);

      // Trasform sections to respect mirrored profiles.
      var c4M = new List<Curve>();

      if (c4.Count > 0)
      {
        // Each half section is joined with its mirror across the world ZX plane. This only closes
        // when both ends lie on that plane.
        foreach (Curve c in c4)
        {
          Curve DupCrv = c.DuplicateCurve();
          DupCrv.Transform(Transform.Mirror(Plane.WorldZX));
          Curve[] cjArr = Curve.JoinCurves(new List<Curve> { c, DupCrv });

          // A single closed curve is required. One failing section stops the whole solve with no
          // outputs set.
          if (cjArr.Length == 1 && cjArr[0].IsClosed)
          {
            c4M.Add(cjArr[0]);
          }
          else
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One of the sections cannot be closed. Be sure to make them start and end on the ZX plane");
            return;
          }
        }
      }

      double Dens = Double.NaN;
      DA.GetData(4, ref Dens);

      List<Curve> Edges = new List<Curve>();
      Brep BulbBrep = new Brep();

      // Here the logic to understand what we have as input
      if (c1 != null && c2 == null && c3 == null && c4M.Count == 0)
      {
        /**
         * Revolution of curve 1 around the axis through its end points
         */
        Line RevAxis = new Line(c1.PointAtStart, c1.PointAtEnd);
        // Revolving P1 about the chord between its ends gives a body of revolution, so the curve
        // must not cross that chord.
        BulbBrep = Brep.CreateFromRevSurface(RevSurface.Create(c1, RevAxis), true, true);
        Curve DupCrv = c1.DuplicateCurve();
        // The mirror plane passes through P1's start with a Z normal. The copy is therefore P1
        // reflected top to bottom and is used only as a display edge.
        Plane MirrPlane = new Plane(c1.PointAtStart, Vector3d.ZAxis);
        DupCrv.Transform(Transform.Mirror(MirrPlane));

        Edges.Add(c1);
        Edges.Add(DupCrv);
      }
      else if (c1 != null && c2 != null && c3 == null && c4M.Count == 0)
      {
        /**
         * Loft from 2 curves in 3D
         */
        List<Curve> TBulb = new List<Curve> { c1, c2 };
        Curve c1r = c1.DuplicateCurve();
        Plane MirrPlane = new Plane(c1.PointAtStart, Vector3d.ZAxis);
        c1r.Transform(Transform.Mirror(MirrPlane));
        TBulb.Add(c1r);

        Curve c2m = c2.DuplicateCurve();
        c2m.Transform(Transform.Mirror(Plane.WorldZX));
        TBulb.Add(c2m);

        Edges.Add(c1);
        Edges.Add(c1r);

        Brep[] BulbLoft = Brep.CreateFromLoft(TBulb, Point3d.Unset, Point3d.Unset, LoftType.Normal, true);

        // More than one loft piece is reported as an error, and BulbBrep stays an empty Brep.
        if (BulbLoft.Length == 1)
        {
          if (BulbLoft[0].IsSolid)
          {
            BulbBrep = BulbLoft[0];
          }
          else
          {
            // A non-solid loft has its planar openings capped using the active document's
            // tolerance; when none can be capped the open loft is kept and reported below.
            BulbBrep = BulbLoft[0].CapPlanarHoles(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) ?? BulbLoft[0];
          }
        }
        else
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Problem creating bulb with 2 profile curves");
        }
      }
      else if (c1 != null && c2 != null && c3 != null && c4M.Count == 0)
      {
        /**
         * Loft from 3 curves in 3D
         */

        List<Curve> TBulb = new List<Curve> { c1, c2, c3 };
        Edges.Add(c1);
        Edges.Add(c3);

        Curve c2m = c2.DuplicateCurve();
        c2m.Transform(Transform.Mirror(Plane.WorldZX));
        TBulb.Add(c2m);

        Brep[] BulbLoft = Brep.CreateFromLoft(TBulb, Point3d.Unset, Point3d.Unset, LoftType.Normal, true);

        if (BulbLoft.Length == 1)
        {
          if (BulbLoft[0].IsSolid)
          {
            BulbBrep = BulbLoft[0];
          }
          else
          {
            BulbBrep = BulbLoft[0].CapPlanarHoles(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) ?? BulbLoft[0];
          }
        }
        else
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Problem creating bulb with 3 profile curves");
        }
      }
      else if (c1 != null && c2 != null && c3 != null && c4M.Count != 0 ||
               c1 != null && c2 != null && c3 == null && c4M.Count != 0
           )
      {
        /**
         * NurbSurface from 3 profile curves (one lateral) and Sections
         */

        List<Curve> TBulb = new List<Curve>();
        TBulb.Add(c1);
        Edges.Add(c1);
        TBulb.Add(c2);

        if (c3 != null)
        {
          TBulb.Add(c3);
          Edges.Add(c3);
        }

        Curve c2m = c2.DuplicateCurve();
        c2m.Transform(Transform.Mirror(Plane.WorldZX));
        TBulb.Add(c2m);

        // This check runs only in this branch. Sections given with fewer profiles are rejected
        // earlier by the branch selection.
        if (c4M.Count < 2)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sections number must be 2 or greater");
          return;
        }

        List<double> DistAx = new List<double>();
        foreach (Curve c in c4M)
        {
          DistAx.Add(c.PointAtStart.X);
        }

        // Section start X values must be strictly monotonic, either rising or falling. The first
        // pair sets the direction; equal first X values fail the rising check.
        if (DistAx[0] > DistAx[1])
        {
          for (int i = 0; i < (DistAx.Count - 1); i++)
          {
            if (!(DistAx[i] > DistAx[i + 1]))
            {
              AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sections must be ordered in the correct sequence");
              return;
            }
          }
        }

        else
        {
          for (int i = 0; i < (DistAx.Count - 1); i++)
          {
            if (!(DistAx[i] < DistAx[i + 1]))
            {
              AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sections must be ordered in the correct sequence");
              return;
            }
          }
        }


        double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

        double angleTol = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
        int ErrorCode;

        // The zero arguments are the continuity settings for the curve ends. A nonzero ErrorCode
        // reports that the surface failed.
        var BulbNurb = NurbsSurface.CreateNetworkSurface(TBulb, 0, 0, c4M, 0, 0, tol, tol, angleTol, out ErrorCode);

        if (ErrorCode == 0)
        {
          BulbBrep = BulbNurb.ToBrep().CapPlanarHoles(tol) ?? BulbNurb.ToBrep();
        }
        else
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ErrorCode.ToString() + " - Error creating NurbsSurface");
          // On error, any partial surface is still output so it can be inspected.
          BulbBrep = BulbNurb != null ? BulbNurb.ToBrep() : new Brep();
        }
      }
      else
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Case not found. You can build bulbs using P1, P1+P2, P1+P2+P3, P1+P2+sections or P1+P2+P3+sections");
      }

      // Calculate weight
      double? bulbWeight = Double.NaN;
      if (BulbBrep.IsSolid)
      {
        // The volume is treated as mm³. Dividing by 1,000,000 gives dm³, which matches the kg/dm³
        // density. For example, 2,000,000 mm³ × 11.34 gives 22.68 kg. Abs covers a negative volume
        // from inward-facing normals.
        bulbWeight = Math.Abs(BulbBrep.GetVolume() / 1000000 * Dens);
      }
      else
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep result is open.");
      }

      // Output
      DA.SetDataList(0, Edges);
      DA.SetData(1, BulbBrep);
      DA.SetData(2, (double)bulbWeight);
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.Bulb24;
      }
    }

    /// <summary>
    /// Each component must have a unique Guid to identify it. 
    /// It is vital this Guid doesn't change otherwise old ghx files 
    /// that use the old ID will partially fail during loading.
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions refer to the component by this ID.
      get { return new Guid("745ED4E7-62AC-475F-83CF-4BF2F77452EE"); }
    }
  }
}
