/*
 * Declares one method that returns a list of SourceCreator objects for implementers able to offer
 * new sources.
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
        public interface ICreatableSources
        {
          List<SourceCreator> GetCreatableSourcesSnapshot();
        }
      }
    }
  }
}
