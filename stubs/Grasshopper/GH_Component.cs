// Stand-in for Grasshopper, the plug-in host inside Rhino, which no registry serves and which does
// not run without Rhino. It holds only what the Grandstand plug-in, its example and its tests call:
// components register their params, the host wires them or sets their persistent data, and
// ComputeData collects the inputs, solves once and keeps the outputs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess
    {
        item,
        list
    }

    public enum GH_RuntimeMessageLevel
    {
        Remark,
        Warning,
        Error
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
    }

    public interface IGH_Param
    {
        string Name { get; }
        string NickName { get; }
        string Description { get; }
        /// <summary>Number, Integer, Boolean, Text, Point, Curve, Line, Brep or Generic.</summary>
        string TypeName { get; }
        GH_ParamAccess Access { get; }
        bool Optional { get; set; }
        /// <summary>The registered default, or what the host set in its place.</summary>
        List<object> PersistentData { get; }
        List<IGH_Param> Sources { get; }
        /// <summary>The data the param holds after a solve.</summary>
        List<object> VolatileData { get; }
        void SetPersistentData(params object[] values);
        void AddSource(IGH_Param source);
    }

    internal class GH_Param : IGH_Param
    {
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string TypeName { get; set; }
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public List<object> PersistentData { get; } = new List<object>();
        public List<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public List<object> VolatileData { get; } = new List<object>();

        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            PersistentData.AddRange(values);
        }

        public void AddSource(IGH_Param source) => Sources.Add(source);
    }

    public abstract class GH_ParamManager
    {
        private readonly List<IGH_Param> parameters;

        internal GH_ParamManager(List<IGH_Param> parameters) { this.parameters = parameters; }

        public IGH_Param this[int index] => parameters[index];

        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int? defaultValue = null) =>
            Add("Integer", name, nickname, description, access, defaultValue);

        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double? defaultValue = null) =>
            Add("Number", name, nickname, description, access, defaultValue);

        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool? defaultValue = null) =>
            Add("Boolean", name, nickname, description, access, defaultValue);

        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string defaultValue = null) =>
            Add("Text", name, nickname, description, access, defaultValue);

        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access, Rhino.Geometry.Point3d? defaultValue = null) =>
            Add("Point", name, nickname, description, access, defaultValue);

        public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add("Curve", name, nickname, description, access, null);

        public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add("Line", name, nickname, description, access, null);

        public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add("Brep", name, nickname, description, access, null);

        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
            Add("Generic", name, nickname, description, access, null);

        private int Add(string typeName, string name, string nickname, string description, GH_ParamAccess access, object defaultValue)
        {
            var param = new GH_Param { TypeName = typeName, Name = name, NickName = nickname, Description = description, Access = access };
            if (defaultValue != null) param.PersistentData.Add(defaultValue);
            parameters.Add(param);
            return parameters.Count - 1;
        }
    }

    public class GH_InputParamManager : GH_ParamManager
    {
        internal GH_InputParamManager(List<IGH_Param> parameters) : base(parameters) { }
    }

    public class GH_OutputParamManager : GH_ParamManager
    {
        internal GH_OutputParamManager(List<IGH_Param> parameters) : base(parameters) { }
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    public abstract class GH_Component
    {
        private readonly List<(GH_RuntimeMessageLevel Level, string Text)> messages = new List<(GH_RuntimeMessageLevel, string)>();

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager(Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(Params.Output));
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public string Category { get; }
        public string SubCategory { get; }
        public abstract Guid ComponentGuid { get; }
        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();

        protected virtual Bitmap Icon => null;

        public Bitmap Icon_24x24 => Icon;

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);

        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

        protected abstract void SolveInstance(IGH_DataAccess DA);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => messages.Add((level, text));

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            messages.Where(m => m.Level == level).Select(m => m.Text).ToList();

        /// <summary>
        /// Collects each input from its sources, or else from its persistent data, and solves once
        /// unless a required input has nothing.
        /// </summary>
        public void ComputeData()
        {
            messages.Clear();
            foreach (var output in Params.Output) output.VolatileData.Clear();
            bool collected = true;
            foreach (var input in Params.Input)
            {
                input.VolatileData.Clear();
                // Grasshopper keeps volatile data as goo in a data tree; this stub keeps a flat
                // list of raw values, with the data of several sources concatenated in wiring
                // order.
                input.VolatileData.AddRange(input.Sources.Count > 0 ? input.Sources.SelectMany(s => s.VolatileData) : input.PersistentData);
                if (!input.Optional && input.VolatileData.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {input.NickName} failed to collect data");
                    collected = false;
                }
            }
            // This stub runs SolveInstance once per ComputeData, and GetData reads only the first
            // item; Grasshopper instead runs SolveInstance once per iteration over the item
            // inputs' data.
            if (collected) SolveInstance(new DataAccess(Params));
        }

        private class DataAccess : IGH_DataAccess
        {
            private readonly GH_ComponentParamServer server;

            public DataAccess(GH_ComponentParamServer server) { this.server = server; }

            public bool GetData<T>(int index, ref T destination)
            {
                var items = server.Input[index].VolatileData;
                if (items.Count == 0 || !TryCast(items[0], out T value)) return false;
                destination = value;
                return true;
            }

            public bool GetDataList<T>(int index, List<T> list)
            {
                var items = server.Input[index].VolatileData;
                foreach (var item in items)
                {
                    if (TryCast(item, out T value)) list.Add(value);
                }
                return items.Count > 0;
            }

            public bool SetData(int index, object data)
            {
                server.Output[index].VolatileData.Add(data);
                return true;
            }

            public bool SetDataList(int index, IEnumerable data)
            {
                server.Output[index].VolatileData.AddRange(data.Cast<object>());
                return true;
            }

            private static bool TryCast<T>(object item, out T value)
            {
                value = default;
                if (item is T same)
                {
                    value = same;
                    return true;
                }
                if (typeof(IGH_Goo).IsAssignableFrom(typeof(T)))
                {
                    var goo = (IGH_Goo)Activator.CreateInstance(typeof(T));
                    if (!goo.CastFrom(item)) return false;
                    value = (T)goo;
                    return true;
                }
                if (item is IGH_Goo source) return source.CastTo(ref value);
                if (!(item is IConvertible) || !typeof(IConvertible).IsAssignableFrom(typeof(T))) return false;
                try
                {
                    value = (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    return false;
                }
            }
        }
    }
}
