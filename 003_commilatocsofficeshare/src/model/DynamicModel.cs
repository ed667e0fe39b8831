using System;


namespace com.milato.csofficeshare.model
{
    /*
     * To communicate between static ControllerSystemIO and not static ControllerUI you need this global model to store data. 
     * 
     */
    class DynamicModel
    {
        /// <summary>
        /// Set once at startup and read when building copy paths; the value ends with a backslash,
        /// so callers append folder names directly.
        /// </summary>
        private static String _tempDirectory;
        public static String TempDirectory
        {
            get { return _tempDirectory; }
            
            internal set { _tempDirectory = value; }
        }

    }
}
