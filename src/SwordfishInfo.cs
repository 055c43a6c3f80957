/*
 * Registers the plug-in library with Grasshopper by its name, icon, description and identifier. At
 * load time it also sets an icon and a letter for the 'Swordfish' component category.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;

namespace Swordfish
{
    public class SwordfishInfo : GH_AssemblyInfo
    {
        public override string Name => "Swordfish";

        //Return a 24x24 pixel bitmap to represent this GHA library.
        public override Bitmap Icon => Swordfish.Properties.Resources.Swordfish_logo_icona24;



        //Return a short string describing the purpose of this GHA library.
        public override string Description => "Free Grasshopper plugin for naval architecture and marine industry.";

        /// <summary>
        /// The library identifier must stay constant; changing it makes Grasshopper see a different
        /// library.
        /// </summary>
        public override Guid Id => new Guid("2AD7B1C2-BEB7-4B1F-A3F0-B9FA7F6F12F5");

        public override string AuthorName => "Jordan Sample";

        public override string AuthorContact => "contact@plugin-author.example";
    }



    public class SwordfishCategoryIcon : GH_AssemblyPriority
    {
        /// <summary>
        /// The category name must match the category string that components pass, such as
        /// 'Swordfish' in Ghc_GetProperty.
        /// </summary>
        public override GH_LoadingInstruction PriorityLoad()
        {
            Instances.ComponentServer.AddCategoryIcon("Swordfish", Swordfish.Properties.Resources.Swordfish_logo_icona24);
            Instances.ComponentServer.AddCategorySymbolName("Swordfish", 'S');
            return GH_LoadingInstruction.Proceed;
        }
    }
}
