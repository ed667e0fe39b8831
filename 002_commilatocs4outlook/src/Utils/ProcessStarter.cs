/*
 * Passes a file name to Process.Start behind the IProcessStarter interface and returns whatever it
 * returns.
 */
using System.Diagnostics;

namespace com.milato.cs4outlook.Utils
{
    class ProcessStarter : IProcessStarter
    {
        public Process Start( string fileName )
        {
            return Process.Start( fileName );
        }
    }
}
