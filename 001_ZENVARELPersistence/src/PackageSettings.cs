/*
 * Holds whether a settings ghost is used and the ghost's path.
 */
using System;

namespace ZENVAREL.Persistence
{
    public class PackageSettings
    {
		public Boolean	UseSettingsGhost	{ get; set; }

		public String	GhostPath			{ get; set; }
	}
}
