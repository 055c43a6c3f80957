// Stand-in for the host (Rhino): the document's layer and object tables, which keep what is added (bake).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public partial class Layer
    {
        public string Name { get; set; }
        public System.Drawing.Color Color { get; set; }
        public Guid ParentLayerId { get; set; }
        public Guid Id { get; internal set; }
        public int Index { get; internal set; } = -1;
        public string FullPath { get; internal set; }

        /// <summary>Back to a new layer's settings.</summary>
        public void Default()
        {
            Name = null;
            Color = System.Drawing.Color.Black;
            ParentLayerId = Guid.Empty;
        }
    }

    public partial class ObjectAttributes
    {
        public int LayerIndex { get; set; }
    }

    public class RhinoObject
    {
        public GeometryBase Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; internal set; }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class LayerTable : List<Layer>
    {
        public int CurrentLayerIndex { get; private set; }

        public new int Add(Layer layer)
        {
            var parent = this.FirstOrDefault(l => l.Id == layer.ParentLayerId && layer.ParentLayerId != Guid.Empty);
            var path = parent == null ? layer.Name : parent.FullPath + "::" + layer.Name;
            if (string.IsNullOrEmpty(layer.Name) || this.Any(l => l.FullPath == path)) return -1;
            var copy = new Layer { Name = layer.Name, Color = layer.Color, ParentLayerId = layer.ParentLayerId, Id = Guid.NewGuid(), Index = Count, FullPath = path };
            base.Add(copy);
            return copy.Index;
        }

        public int FindByFullPath(string layerPath, int notFoundReturnValue) => this.FirstOrDefault(l => l.FullPath == layerPath)?.Index ?? notFoundReturnValue;

        public bool SetCurrentLayerIndex(int layerIndex, bool quiet)
        {
            if (layerIndex < 0 || layerIndex >= Count) return false;
            CurrentLayerIndex = layerIndex;
            return true;
        }
    }

    public class ObjectTable : List<RhinoObject>
    {
        /// <summary>Adds a copy of the geometry on the current layer.</summary>
        public Guid Add(GeometryBase geometry)
        {
            if (geometry == null) return Guid.Empty;
            base.Add(new RhinoObject { Geometry = geometry.Duplicate(), Attributes = new ObjectAttributes { LayerIndex = RhinoDoc.ActiveDoc.Layers.CurrentLayerIndex } });
            // The id returned here is made fresh and is not stored on the RhinoObject, so nothing
            // in this table can be found by it. Rhino's ObjectTable gives the added object that
            // id, so it can be looked up with it afterwards.
            return Guid.NewGuid();
        }
    }
}
