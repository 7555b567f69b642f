using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace PortableStorageFormatter.SatelliteResource;

public static class PSFSatelliteResource
{
    /// <summary>Gets the ResourceManager instance used by this class.</summary>
    /// <returns>The ResourceManager instance used by this class.</returns>
    public static ResourceManager ResourceManager => Resources.ResourceManager;
}

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
public class Resources
{
    private static ResourceManager resourceMan;

    private static CultureInfo resourceCulture;

    internal Resources() {
    }

    public static string btn_execFormat => ResourceManager.GetString("btn_execFormat", resourceCulture);

    public static string cmb_FAT32 => ResourceManager.GetString("cmb_FAT32", resourceCulture);

    public static string cmb_NTFS => ResourceManager.GetString("cmb_NTFS", resourceCulture);

    public static string lbl_Disk_Drive => ResourceManager.GetString("lbl_Disk_Drive", resourceCulture);

    public static string lbl_FileSystem => ResourceManager.GetString("lbl_FileSystem", resourceCulture);

    public static string lbl_FullFormatDescribe => ResourceManager.GetString("lbl_FullFormatDescribe", resourceCulture);

    public static string lbl_QuickFormatDescribe => ResourceManager.GetString("lbl_QuickFormatDescribe", resourceCulture);

    public static string lbl_VolumeLabel => ResourceManager.GetString("lbl_VolumeLabel", resourceCulture);

    public static string mnu_Exit => ResourceManager.GetString("mnu_Exit", resourceCulture);

    public static string mnu_file => ResourceManager.GetString("mnu_file", resourceCulture);

    public static string mnu_Help => ResourceManager.GetString("mnu_Help", resourceCulture);

    public static string mnu_ShowHelp => ResourceManager.GetString("mnu_ShowHelp", resourceCulture);

    public static string mnu_ShowVersionInfo => ResourceManager.GetString("mnu_ShowVersionInfo", resourceCulture);

    public static string rdo_FullFormat => ResourceManager.GetString("rdo_FullFormat", resourceCulture);

    public static string rdo_QuickFormat => ResourceManager.GetString("rdo_QuickFormat", resourceCulture);

    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static ResourceManager ResourceManager {
        get {
            if (ReferenceEquals(resourceMan, null)) {
                var temp = new ResourceManager("PortableStorageFormatter.SatelliteResource.Resources",
                    typeof(Resources).Assembly);
                resourceMan = temp;
            }

            return resourceMan;
        }
    }

    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static CultureInfo Culture {
        get => resourceCulture;
        set => resourceCulture = value;
    }
}
