/*
 * Contract for installing a source editor into a SourceEditorManager, with an IServiceProvider
 * passed for other services.
 */
using System;
using ZENVAREL.SerialEngine.UI.Editors;

namespace ZENVAREL
{
  namespace Install
  {
    public interface ISourceEditorInstaller
    {
      void InstallSourceEditor(SourceEditorManager EditorManager, IServiceProvider OtherServices);

    }
  }
}
