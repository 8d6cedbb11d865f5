using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ZENVAREL.Shell
{
    public static class FormExtensions
    {
        /// <summary>
        /// Gives the form the program's icon (the entry executable's); leaves it as is when there is none.
        /// </summary>
        public static void ApplyDefaultIcon(this Form frm)
        {
            Assembly asmEntry = Assembly.GetEntryAssembly();
            if (asmEntry != null && File.Exists(asmEntry.Location))
                frm.Icon = Icon.ExtractAssociatedIcon(asmEntry.Location) ?? frm.Icon;
        }
    }
}
