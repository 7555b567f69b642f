namespace Sony.MemoryCardManagementUtility.SatelliteResource
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource1
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource1()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(
                        "Sony.MemoryCardManagementUtility.SatelliteResource.Resource1",
                        typeof(Resource1).Assembly
                        );
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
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

        internal static string ErrorMsg_00_0000_0002
        {
            get
            {
                return ResourceManager.GetString(
                    "ErrorMsg_00_0000_0002", resourceCulture);
            }
        }

        internal static string ErrorMsg_00_0000_0003
        {
            get
            {
                return ResourceManager.GetString(
                    "ErrorMsg_00_0000_0003", resourceCulture);
            }
        }

        internal static string ErrorMsg_00_0000_0004
        {
            get
            {
                return ResourceManager.GetString(
                    "ErrorMsg_00_0000_0004", resourceCulture);
            }
        }

        internal static string ErrorMsg_00_0001_0000
        {
            get
            {
                return ResourceManager.GetString(
                    "ErrorMsg_00_0001_0000", resourceCulture);
            }
        }

        internal static string ErrorMsg_00_0001_0001
        {
            get
            {
                return ResourceManager.GetString(
                    "ErrorMsg_00_0001_0001", resourceCulture);
            }
        }

        internal static string ErrorMsg_00_0002_0000
        {
            get
            {
                return ResourceManager.GetString(
                    "ErrorMsg_00_0002_0000", resourceCulture);
            }
        }

        internal static string ErrorMsg_00_0002_0001
        {
            get
            {
                return ResourceManager.GetString(
                    "ErrorMsg_00_0002_0001", resourceCulture);
            }
        }

        internal static string ErrorMsg_00_0002_0002
        {
            get
            {
                return ResourceManager.GetString(
                    "ErrorMsg_00_0002_0002", resourceCulture);
            }
        }

        internal static string ErrorMsg_01_0000_0009
        {
            get
            {
                return ResourceManager.GetString(
                    "ErrorMsg_01_0000_0009", resourceCulture);
            }
        }

        internal static string ErrorMsg_01_FFFF_0000
        {
            get
            {
                return ResourceManager.GetString(
                    "ErrorMsg_01_FFFF_0000", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0000
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0000", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0001
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0001", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0002
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0002", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0003
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0003", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0004
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0004", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0005
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0005", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0006
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0006", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0007
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0007", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0008
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0008", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0009
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0009", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_000A
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_000A", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_000B
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_000B", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_000C
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_000C", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_000D
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_000D", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_000E
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_000E", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_000F
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_000F", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0010
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0010", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0011
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0011", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0000_0012
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0000_0012", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0001_0000
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0001_0000", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0001_0001
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0001_0001", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0001_0002
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0001_0002", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0002_0000
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0002_0000", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0002_0001
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0002_0001", resourceCulture);
            }
        }

        internal static string NormalMsg_00_0002_0002
        {
            get
            {
                return ResourceManager.GetString(
                    "NormalMsg_00_0002_0002", resourceCulture);
            }
        }
    }
}
