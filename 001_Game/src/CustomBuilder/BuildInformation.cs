using System.Reflection;

namespace CustomBuilder
{
    /// <summary>
    /// What the build recorded about itself: the version of the client.
    /// </summary>
    public class BuildInformation
    {
        static BuildInformation _instance;

        /// <summary>
        /// The information of the running build: the version the build gave the game's assembly,
        /// as "major.minor.patch".
        /// </summary>
        public static BuildInformation Instance
        {
            get
            {
                if (_instance == null)
                {
                    var version = typeof(BuildInformation).Assembly.GetName().Version;
                    _instance = new BuildInformation { Version = $"{version.Major}.{version.Minor}.{version.Build}" };
                }
                return _instance;
            }
        }

        public string Version { get; set; }
    }
}
