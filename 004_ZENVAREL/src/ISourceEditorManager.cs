/*
 * Contract that lists providers of creatable sources and builds an editor for a given
 * SerialSource.
 */
using System.Collections.Generic;
using ZENVAREL.SerialEngine;

namespace ZENVAREL
{
  namespace SerialEngine
  {
    namespace UI
    {
      namespace Editors
      {
        public interface ISourceEditorManager
        {
          IEnumerable<ICreatableSources> GetCreatableSources();

          /// <summary>
          /// The returned editor's UI property holds the control to show.
          /// </summary>
          ISourceEditor CreateAdvancedPanelFor(SerialSource Source);
        }
      }
    }
  }
}
