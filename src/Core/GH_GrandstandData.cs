/*
 * Lets profile results travel between Grasshopper components as one typed value, and counts as
 * valid only while it holds data.
 */
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grandstand.Core;

namespace Grandstand.Core
{
    /// <summary>
    /// Grasshopper data type wrapper for GrandstandProfileData
    /// </summary>
    public class GH_GrandstandData : GH_Goo<GrandstandProfileData>
    {
        public GH_GrandstandData()
        {
        }

        public GH_GrandstandData(GrandstandProfileData data)
            : base(data)
        {
        }

        public GH_GrandstandData(GH_GrandstandData other)
            : base(other.Value)
        {
        }

        public override bool IsValid => Value != null;

        public override string TypeName => "GrandstandData";

        public override string TypeDescription => "Grandstand profile calculation results including geometry and metrics";

        /// <summary>
        /// Builds a new wrapper through the copy constructor, which takes this wrapper's Value.
        /// </summary>
        public override IGH_Goo Duplicate()
        {
            return new GH_GrandstandData(this);
        }

        public override string ToString()
        {
            return Value?.ToString() ?? "Null Grandstand Data";
        }

        /// <summary>
        /// Accepts a bare profile or another wrapper, taking its Value. Every other source,
        /// including null, is refused.
        /// </summary>
        public override bool CastFrom(object source)
        {
            if (source == null) return false;

            if (source is GrandstandProfileData value)
            {
                Value = value;
                return true;
            }

            if (source is GH_GrandstandData goo)
            {
                Value = goo.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unwraps only to GrandstandProfileData, and reports success even when Value is null,
        /// handing back a null target.
        /// </summary>
        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q) == typeof(GrandstandProfileData))
            {
                target = (Q)(object)Value;
                return true;
            }

            return false;
        }
    }
}
