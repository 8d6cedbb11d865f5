/*
 * Contract with a single read-write flag telling a panel whether to show a separator.
 */
using System.Windows.Forms;
using ZENVAREL.SerialEngine.UI.Editors;

namespace ZENVAREL
{
  namespace SerialEngine
  {
    namespace UI
    {
      namespace Editors
      {
        public interface ISourcePanel
        {
          bool ShowSeparator { get; set; }
        }
      }
    }
  }
}
