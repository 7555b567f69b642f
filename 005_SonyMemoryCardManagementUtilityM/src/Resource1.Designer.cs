namespace Sony.MemoryCardManagementUtility.MSZ.SatelliteResource
{
    /// <summary>
    ///   Provides access to strongly typed localized strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resource1
    {
        /// <summary>
        ///   Gets the mSSatelliteResource resource manager.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Sony.MemoryCardManagementUtility.MSZ.SatelliteResource.Resource1", typeof(Resource1).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resource1()
        {
        }

        /// <summary>
        ///   Gets or sets the current thread's current UI culture for resource lookups
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string ErrorMsg_02_0000_0000
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0000_0000", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0000_0001
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0000_0001", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0000_0002
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0000_0002", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0000_0003
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0000_0003", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0000_0004
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0000_0004", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0000_0005
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0000_0005", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0000_0006
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0000_0006", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0000_0007
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0000_0007", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0000_0008
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0000_0008", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0000_0009
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0000_0009", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0001_0000
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0001_0000", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0001_0001
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0001_0001", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0001_0002
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0001_0002", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0001_0003
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0001_0003", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0001_0004
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0001_0004", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0001_0005
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0001_0005", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0001_0006
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0001_0006", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0001_0007
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0001_0007", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0002_0000
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0002_0000", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0003_0000
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0003_0000", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0003_0001
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0003_0001", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0003_0002
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0003_0002", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0003_0003
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0003_0003", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0003_0004
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0003_0004", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0004_0001
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0004_0001", resourceCulture);
            }
        }

        public static string ErrorMsg_02_0004_0002
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_0004_0002", resourceCulture);
            }
        }

        public static string ErrorMsg_02_FFFF_0000
        {
            get
            {
                return ResourceManager.GetString("ErrorMsg_02_FFFF_0000", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_0000
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_0000", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_0001
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_0001", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_0002
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_0002", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_0003
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_0003", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_0004
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_0004", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_0005
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_0005", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_0006
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_0006", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_0007
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_0007", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_0008
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_0008", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_0009
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_0009", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_000A
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_000A", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_000B
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_000B", resourceCulture);
            }
        }

        public static string NormalMsg_00_0000_000C
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_00_0000_000C", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0001
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0001", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0002
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0002", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0003
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0003", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0004
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0004", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0005
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0005", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0008
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0008", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_000B
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_000B", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_000C
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_000C", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0011
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0011", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0012
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0012", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0014
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0014", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0015
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0015", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0016
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0016", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0018
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0018", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_0019
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_0019", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_001A
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_001A", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_001B
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_001B", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_001C
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_001C", resourceCulture);
            }
        }

        public static string NormalMsg_02_0000_001D
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0000_001D", resourceCulture);
            }
        }

        public static string NormalMsg_02_0001_0000
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0001_0000", resourceCulture);
            }
        }

        public static string NormalMsg_02_0001_0001
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0001_0001", resourceCulture);
            }
        }

        public static string NormalMsg_02_0001_0005
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0001_0005", resourceCulture);
            }
        }

        public static string NormalMsg_02_0001_0006
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0001_0006", resourceCulture);
            }
        }

        public static string NormalMsg_02_0001_0007
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0001_0007", resourceCulture);
            }
        }

        public static string NormalMsg_02_0001_0008
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0001_0008", resourceCulture);
            }
        }

        public static string NormalMsg_02_0001_0009
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0001_0009", resourceCulture);
            }
        }

        public static string NormalMsg_02_0001_000A
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0001_000A", resourceCulture);
            }
        }

        public static string NormalMsg_02_0001_000B
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0001_000B", resourceCulture);
            }
        }

        public static string NormalMsg_02_0001_000C
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0001_000C", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0000
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0000", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0001
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0001", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0006
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0006", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0007
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0007", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0008
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0008", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_000A
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_000A", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_000E
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_000E", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_000F
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_000F", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0010
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0010", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0011
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0011", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0012
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0012", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0013
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0013", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0014
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0014", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0015
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0015", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0016
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0016", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0017
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0017", resourceCulture);
            }
        }

        public static string NormalMsg_02_0002_0018
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0002_0018", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0000
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0000", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0001
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0001", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0002
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0002", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0003
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0003", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0004
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0004", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0005
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0005", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0007
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0007", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0008
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0008", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0009
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0009", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_000C
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_000C", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_000E
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_000E", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0011
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0011", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0012
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0012", resourceCulture);
            }
        }

        public static string NormalMsg_02_0003_0013
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0003_0013", resourceCulture);
            }
        }

        public static string NormalMsg_02_0004_0000
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0004_0000", resourceCulture);
            }
        }

        public static string NormalMsg_02_0004_0001
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0004_0001", resourceCulture);
            }
        }

        public static string NormalMsg_02_0004_0003
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0004_0003", resourceCulture);
            }
        }

        public static string NormalMsg_02_0004_0004
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0004_0004", resourceCulture);
            }
        }

        public static string NormalMsg_02_0004_0005
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0004_0005", resourceCulture);
            }
        }

        public static string NormalMsg_02_0004_0006
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0004_0006", resourceCulture);
            }
        }

        public static string NormalMsg_02_0004_0008
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0004_0008", resourceCulture);
            }
        }

        public static string NormalMsg_02_0004_0009
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0004_0009", resourceCulture);
            }
        }

        public static string NormalMsg_02_0004_000A
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0004_000A", resourceCulture);
            }
        }

        public static string NormalMsg_02_0004_000C
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_0004_000C", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0000
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0000", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0001
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0001", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0002
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0002", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0003
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0003", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0004
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0004", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0005
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0005", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0006
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0006", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0007
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0007", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0008
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0008", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0009
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0009", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_000A
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_000A", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_000B
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_000B", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_000C
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_000C", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_000D
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_000D", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_000E
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_000E", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_000F
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_000F", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0010
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0010", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0011
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0011", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0012
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0012", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0013
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0013", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0014
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0014", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0015
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0015", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0016
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0016", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0017
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0017", resourceCulture);
            }
        }

        public static string NormalMsg_02_FFFF_0018
        {
            get
            {
                return ResourceManager.GetString("NormalMsg_02_FFFF_0018", resourceCulture);
            }
        }
    }
}
