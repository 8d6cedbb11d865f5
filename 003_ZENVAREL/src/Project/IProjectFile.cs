namespace ZENVAREL.Project
{
    /// <summary>
    /// The open project, as a service.
    /// </summary>
    public interface IProjectFile
    {
        /// <summary>
        /// Folder holding the project file.
        /// </summary>
        string ProjectFolder { get; }
    }
}
