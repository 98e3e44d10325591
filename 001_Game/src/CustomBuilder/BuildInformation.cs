using System;

namespace CustomBuilder
{
    /// <summary>
    /// What the build recorded about itself: the version of the client.
    /// </summary>
    public class BuildInformation
    {
        /// <summary>
        /// The information of the running build.
        /// </summary>
        public static BuildInformation Instance
        {
            get { throw new NotImplementedException(); }
        }

        public string Version { get; set; }
    }
}
