// Stand-in for Grasshopper's data types (see GH_Component.cs): a goo wraps a value and casts it
// to and from other types when the host hands data between params.
namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool CastFrom(object source);

        bool CastTo<Q>(ref Q target);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected GH_Goo() { }

        protected GH_Goo(T internal_data) { Value = internal_data; }

        public virtual T Value { get; set; }

        public abstract bool IsValid { get; }

        public abstract string TypeName { get; }

        public abstract string TypeDescription { get; }

        public abstract IGH_Goo Duplicate();

        public abstract override string ToString();

        public virtual bool CastFrom(object source) => false;

        public virtual bool CastTo<Q>(ref Q target) => false;
    }
}
