/*
 * Stands in for the host when tests run components. Each helper looks up an input or output
 * parameter by its nickname, and First throws at once if no parameter matches. Wire adds an output
 * as a source of another component's input. Solve then calls ComputeData strictly in the order
 * given, so callers list upstream components before the ones they feed. Output values are read
 * back from volatile data after solving.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;

namespace Grandstand.Tests
{
    /// <summary>Does the host's part in the tests: sets inputs, wires params, solves and reads outputs.</summary>
    internal static class Definition
    {
        /// <summary>
        /// Sets persistent data and returns the same component, so calls chain, as in new
        /// X().With("W", 9000.0).With("SH", 300.0).
        /// </summary>
        public static T With<T>(this T component, string input, params object[] values) where T : GH_Component
        {
            component.Params.Input.First(p => p.NickName == input).SetPersistentData(values);
            return component;
        }

        public static void Wire(GH_Component from, string output, GH_Component to, string input) =>
            to.Params.Input.First(p => p.NickName == input).AddSource(from.Params.Output.First(p => p.NickName == output));

        public static void Solve(params GH_Component[] components)
        {
            foreach (var component in components) component.ComputeData();
        }

        public static List<T> Out<T>(this GH_Component component, string output) =>
            component.Params.Output.First(p => p.NickName == output).VolatileData.Cast<T>().ToList();

        /// <summary>
        /// Single throws unless the output holds exactly one item.
        /// </summary>
        public static T One<T>(this GH_Component component, string output) => component.Out<T>(output).Single();
    }
}
