/*
 * Contract with one parameterless method to start editing sources; it returns nothing.
 */
using System.Windows.Forms;

namespace ZENVAREL
{
  namespace SerialEngine
  {
    namespace UI
    {
      namespace Editors
      {
        public interface IVirtualStreamManagerEditor
        {
          void EditSources();
        }
      }
    }
  }
}
