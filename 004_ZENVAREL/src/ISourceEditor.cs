/*
 * Contract for an editor that exposes a Windows Forms control and the SerialSource it edits.
 */
using System;
using System.Windows.Forms;

namespace ZENVAREL
{
  namespace SerialEngine
  {
    namespace UI
    {
      namespace Editors
      {
        public interface ISourceEditor
        {
          event EventHandler SourceModified;
          Control UI { get; }
          SerialSource Source { get; }
        }

      }
    }
  }
}
