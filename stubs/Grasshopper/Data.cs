// Stand-in for the host (Grasshopper): data trees, branches of values kept by path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel.Data
{
    public class GH_Path : IEquatable<GH_Path>, IComparable<GH_Path>
    {
        public int[] Indices { get; }

        public GH_Path() : this(0) { }
        public GH_Path(params int[] indices) { Indices = indices.ToArray(); }

        public int Length => Indices.Length;
        public bool Equals(GH_Path other) => other != null && Indices.SequenceEqual(other.Indices);
        public override bool Equals(object obj) => Equals(obj as GH_Path);
        public override int GetHashCode() => Indices.Aggregate(17, (h, i) => h * 31 + i);
        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Length, other.Length); i++)
                if (Indices[i] != other.Indices[i]) return Indices[i].CompareTo(other.Indices[i]);
            return Length.CompareTo(other.Length);
        }
        public override string ToString() => "{" + string.Join(";", Indices) + "}";
    }

    public interface IGH_DataTree
    {
        IList<GH_Path> Paths { get; }
        IEnumerable<object> AllObjects();
        IList BranchObjects(GH_Path path);
    }
}

namespace Grasshopper
{
    public class DataTree<T> : IGH_DataTree
    {
        readonly List<GH_Path> paths = new List<GH_Path>();
        readonly List<List<T>> branches = new List<List<T>>();

        public IList<GH_Path> Paths => paths;
        public List<List<T>> Branches => branches;
        public int BranchCount => branches.Count;

        /// <summary>
        /// In this stub, paths stay in the order they were first added, and each lookup is a linear
        /// search. Grasshopper's DataTree keeps its paths sorted, so Paths and AllData can come out
        /// in a different order here.
        /// </summary>
        public List<T> EnsurePath(GH_Path path)
        {
            int i = paths.IndexOf(path);
            if (i >= 0) return branches[i];
            paths.Add(path);
            branches.Add(new List<T>());
            return branches[branches.Count - 1];
        }

        public List<T> EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));
        public void Add(T data) => Add(data, new GH_Path(0));
        public void Add(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AddRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public List<T> Branch(GH_Path path) { int i = paths.IndexOf(path); return i < 0 ? null : branches[i]; }
        public List<T> Branch(params int[] path) => Branch(new GH_Path(path));
        public GH_Path Path(int index) => paths[index];
        public List<T> AllData() => branches.SelectMany(b => b).ToList();

        public void Flatten(GH_Path path)
        {
            var all = AllData();
            paths.Clear();
            branches.Clear();
            AddRange(all, path ?? new GH_Path(0));
        }

        public IEnumerable<object> AllObjects() => AllData().Cast<object>();
        public IList BranchObjects(GH_Path path) => Branch(path);
    }
}
