/*
 * Registers the plugin's name, description and author with Grasshopper. The Id is the assembly's
 * identity there, so changing it makes the build a different plugin.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace Grandstand
{
    public class GrandstandInfo : GH_AssemblyInfo
    {
        public override string Name => "Grandstand C-Value Suite";
        
        public override Bitmap Icon => null;
        
        public override string Description => 
            "Professional grandstand profile generator based on C-Value sightline standards. " +
            "Supports Variable C (optimal sightlines) and Fixed C (equal risers) modes. " +
            "Features: multi-tier configuration, walkways, 3D sweep, capacity calculation. " +
            "Components: Stage Setup → Profile (Variable/Fixed C) → 3D Build → Capacity.";
        
        public override Guid Id => new Guid("B5D68B3C-1F0A-4E38-9571-0F2C2A1E8D9B");
        
        public override string AuthorName => "Grandstand Plugin";
        
        public override string AuthorContact => "";
    }
}
