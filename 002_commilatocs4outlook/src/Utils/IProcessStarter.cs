using System.Diagnostics;

namespace com.milato.cs4outlook.Utils
{
    /// <summary>
    /// Interface to allow using Process.Start() in a unit-testable way.
    /// </summary>
    public interface IProcessStarter
    {
        /// <summary>
        /// Starts a process with the specified file name.
        /// </summary>
        /// <param name="fileName">The name of the application file to execute,
        /// or the name of a document with a known file name extension.</param>
        /// <returns>A System.Diagnostics.Process component that is associated with
        /// the process resource, or null if no process resource is started.</returns>
        /// <exception cref="System.ComponentModel.Win32Exception">An error occurred when opening the associated file.</exception>
        /// <exception cref="System.ObjectDisposedException">The process object has already been disposed.</exception>
        /// <exception cref="System.IO.FileNotFoundException">The file specified in the fileName field was not found.</exception>
        Process Start(string fileName);
    }
}
