/*
 * Contract with a single Show method that takes nothing and returns nothing.
 */
using ZENVAREL.SerialEngine.UI.Editors;

namespace ZENVAREL
{
  namespace SerialEngine
  {
    namespace UI
    {
      public interface ISerialSourceEditor
      {
        void Show();
      }
    }
  }
}
