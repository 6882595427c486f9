// The example: does Grasshopper's part for the Grandstand plug-in with the stand-ins in stubs/.
// It loads the plug-in, wires Stage Setup, Tier Config, a profile, Grandstand 3D and Grandstand
// Capacity into one definition, sets inputs from arguments NICK.INPUT=value, solves and prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace GrandstandExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Loads the plug-in assembly by its simple name, so Grandstand must be where the
            // runtime probes for assemblies; a missing one throws and ends the program.
            var plugin = Assembly.Load("Grandstand");
            // Takes the first exported concrete GH_AssemblyInfo subclass; First throws when there
            // is none, and the type needs a public parameterless constructor.
            var info = (GH_AssemblyInfo)Activator.CreateInstance(
                plugin.GetExportedTypes().First(t => !t.IsAbstract && typeof(GH_AssemblyInfo).IsAssignableFrom(t)));
            Console.WriteLine($"Plug-in: {info.Name} {info.Id}");
            Console.WriteLine($"  {info.Description}");

            // Keyed by nickname, so of two components sharing a nickname only the later one is
            // kept; argument parsing and wiring both look components up here.
            var components = new Dictionary<string, GH_Component>();
            foreach (var type in plugin.GetExportedTypes().Where(t => !t.IsAbstract && typeof(GH_Component).IsAssignableFrom(t)))
            {
                var component = (GH_Component)Activator.CreateInstance(type);
                components[component.NickName] = component;
                var icon = component.Icon_24x24;
                Console.WriteLine($"  {component.Category}/{component.SubCategory}: {component.Name} ({component.NickName}) " +
                    $"{component.ComponentGuid} icon {(icon == null ? "none" : $"{icon.Width}x{icon.Height}")}");
            }

            bool useFixed = false, tiersGiven = false;
            foreach (var arg in args)
            {
                if (arg == "--fixed")
                {
                    useFixed = true;
                    continue;
                }
                // The argument is split at its first '.' and first '='. For GS_Stage.FP=0,0,0, dot
                // is 8 and equals is 11, giving component GS_Stage, input FP and value 0,0,0. With
                // no '=' at all, equals is -1, below dot, so the argument is reported as an
                // unknown component even when the nickname exists.
                int dot = arg.IndexOf('.'), equals = arg.IndexOf('=');
                string nick = dot < 0 ? arg : arg.Substring(0, dot);
                if (dot < 0 || equals < dot || !components.TryGetValue(nick, out var target))
                {
                    Console.WriteLine($"Unknown component: {nick}");
                    return 2;
                }
                string inputNick = arg.Substring(dot + 1, equals - dot - 1);
                var input = target.Params.Input.FirstOrDefault(p => p.NickName == inputNick);
                if (input == null)
                {
                    Console.WriteLine($"Unknown input: {nick}.{inputNick}");
                    return 2;
                }
                string value = arg.Substring(equals + 1);
                // List inputs take one item per comma and item inputs the whole text, so a single
                // point x,y,z stays whole. The values replace the input's registered default, and
                // a number, integer or boolean that does not parse throws.
                var items = input.Access == GH_ParamAccess.list ? value.Split(',') : new[] { value };
                input.SetPersistentData(items.Select(item => Parse(input.TypeName, item)).ToArray());
                // Tier Config is wired into the profile only when one of its inputs was given;
                // otherwise the profile's TC input falls back to its own persistent data, if any.
                tiersGiven |= target.NickName == "GS_Tier";
            }

            // Each of these nicknames must exist in the plug-in or the lookup throws
            // KeyNotFoundException; --fixed picks GS_FixC as the profile, otherwise GS_VarC.
            var stage = components["GS_Stage"];
            var tiers = components["GS_Tier"];
            var profile = components[useFixed ? "GS_FixC" : "GS_VarC"];
            var build = components["GS_3D"];
            var capacity = components["GS_Cap"];
            Wire(stage, "FP", profile, "FP");
            Wire(stage, "SC", build, "SC");
            Wire(stage, "SC", capacity, "SC");
            Wire(profile, "D", build, "D");
            Wire(profile, "D", capacity, "D");
            if (tiersGiven) Wire(tiers, "TC", profile, "TC");

            // The order matters because ComputeData copies each wired input from its source's
            // output as it stands. Stage and tiers therefore solve before the profile, and the
            // profile before 3D and capacity; tiers still solve and print when unwired.
            foreach (var component in new[] { stage, tiers, profile, build, capacity })
            {
                component.ComputeData();
                Console.WriteLine($"== {component.Name}");
                foreach (GH_RuntimeMessageLevel level in Enum.GetValues(typeof(GH_RuntimeMessageLevel)))
                {
                    foreach (var message in component.RuntimeMessages(level)) Console.WriteLine($"  {level}: {message}");
                }
                foreach (var output in component.Params.Output)
                {
                    var data = output.VolatileData;
                    // Item outputs print their first value, or (none) when the solve was skipped
                    // or set nothing; list outputs print their count and at most ten items.
                    if (output.Access == GH_ParamAccess.item)
                    {
                        Console.WriteLine($"  {output.NickName}: {(data.Count > 0 ? data[0] : "(none)")}");
                        continue;
                    }
                    Console.WriteLine($"  {output.NickName}: {data.Count} items");
                    foreach (var item in data.Take(10)) Console.WriteLine($"    {item}");
                }
            }
            return 0;
        }

        /// <summary>
        /// Finds both params by nickname and appends the output as a source of the input; a missing
        /// nickname makes First throw.
        /// </summary>
        private static void Wire(GH_Component from, string output, GH_Component to, string input) =>
            to.Params.Input.First(p => p.NickName == input).AddSource(from.Params.Output.First(p => p.NickName == output));

        /// <summary>Numbers, integers, booleans and text as written; a point as x,y,z; a curve as points separated by ';'.</summary>
        private static object Parse(string typeName, string text)
        {
            // Chosen by the param's TypeName; any other type, such as Text, Line, Brep or Generic,
            // passes on the raw string.
            switch (typeName)
            {
                case "Number": return double.Parse(text, CultureInfo.InvariantCulture);
                case "Integer": return int.Parse(text, CultureInfo.InvariantCulture);
                case "Boolean": return bool.Parse(text);
                case "Point": return ParsePoint(text);
                case "Curve": return new PolylineCurve(text.Split(';').Select(ParsePoint));
                default: return text;
            }
        }

        private static Point3d ParsePoint(string text)
        {
            // Needs at least three numbers; extra ones are ignored and fewer throw
            // IndexOutOfRangeException.
            var xyz = text.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(xyz[0], xyz[1], xyz[2]);
        }
    }
}
