using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Interface for command objects.
    /// </summary>
    public interface IGenericCommand
    {
        /// <summary>
        /// Indicate if the given command handler supports a context.
        /// </summary>
        /// <param name="strContext">context to test.</param>
        /// <returns>True if command supports the source, False otherwise.</returns>
        Boolean SupportsContext(String strContext);

        /// <summary>
        /// Execute the command object for the given source and operation.
        /// </summary>
        /// <param name="DataContext">Source of operation.</param>
        /// <param name="strCommand">Command to execute.</param>
        /// <param name="strData">[Optional] context specific data</param>
        void Process(IDataContext DataContext, String strCommand, String strData);
    }
}
