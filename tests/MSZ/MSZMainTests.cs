using System.IO;
using System.Linq;
using Sony.MemoryCardManagementUtility;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.MSZ.Main;
using Sony.MemoryCardManagementUtility.MSZ.MSZAccess;
using Xunit;

// The MSZ media main's jobs on a simulated card (the MSZAccess stand-in).
[Collection("Registry")]
public class MSZMainTests
{
    private const long GiB = 1L << 30;

    /// <summary>A card inserted at drive and found by the drive check.</summary>
    private static DriveListItem insertAndCheck(string drive, MSZCard card)
    {
        // A new list drops any drives an earlier test left behind, so the Single and Empty checks
        // below see only this test's cards.
        DriveChecker.Drives = new DriveList();
        MSZCard.Insert(drive, card);
        DriveChecker.Instance.Check(drive, new DriveCheckArgs(true));
        return DriveChecker.Drives.GetDriveListItem(drive);
    }

    [Fact]
    public void SettingsGiveTheRegisteredFunctionsAndKeepTheMediaVisibility()
    {
        ApplicationDataPath.SetDebugMode(true);
        Sony.MemoryCardManagementUtility.Tests.Main.InstallerSettingsTests.ImportRegFile();
        // A random file name gives each run an empty settings file, which is why the visibility
        // read further down starts as null.
        Assert.True(SettingManager.Initialize(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml")));

        string[] tabs = MSSettingManager.GetMediaTabList();
        Assert.Equal(tabs.Length, MSSettingManager.GetTabHeaderArray().Length);
        // Each function's information is a comma-separated record, and its third field (index 2)
        // is the class name checked below.
        string[] classes = MSSettingManager.GetFuctionTitleArray(tabs[0])
            .Select(function => MSSettingManager.GetFunctionInformation(tabs[0], function).Split(',')[2]).ToArray();
        Assert.Contains("Sony.MemoryCardManagementUtility.MSZ.AccessLock.AccessLock", classes);
        Assert.Contains("Sony.MemoryCardManagementUtility.MSZ.Backup.Backup", classes);
        Assert.Contains("Sony.MemoryCardManagementUtility.MSZ.Format.Format", classes);
        Assert.Contains("Sony.MemoryCardManagementUtility.MSZ.ReliabilityMode.ReliabilityMode", classes);

        // Nothing stored yet reads as null, which the media main shows as visible.
        Assert.Null(MSSettingManager.GetMediaVisibleState());
        MSSettingManager.SetMediaVisibleState(false);
        Assert.False(MSSettingManager.GetMediaVisibleState());
    }

    [Fact]
    public void DriveCheckAddsAnInsertedCardAndRemovesItWhenTakenOut()
    {
        MSZCard card = new MSZCard("MSZ-64", 64 * GiB);
        DriveListItem item = insertAndCheck(@"\\.\M:", card);
        Assert.NotNull(item);
        Assert.Equal(64 * GiB, item.Capacity);
        Assert.Null(DriveChecker.Drives.GetDriveListItem(@"\\.\N:"));

        // A drive without an MSZ card is left to the other checks.
        DriveCheckArgs other = new DriveCheckArgs(true);
        DriveChecker.Instance.Check(@"\\.\N:", other);
        Assert.False(other.IsHandled);
        Assert.Single(DriveChecker.Drives);

        MSZCard.Eject(@"\\.\M:");
        // After the eject the check runs with false rather than the true used for an insertion,
        // and the item is dropped.
        DriveChecker.Instance.Check(@"\\.\M:", new DriveCheckArgs(false));
        Assert.Empty(DriveChecker.Drives);

        // A recheck drops a card that went away without a notice.
        insertAndCheck(@"\\.\M:", card);
        MSZCard.Eject(@"\\.\M:");
        DriveChecker.Instance.ReCheck();
        Assert.Empty(DriveChecker.Drives);
    }

    [Fact]
    public void ReliabilityModeChangeReachesTheCard()
    {
        DriveListItem item = insertAndCheck(@"\\.\I:", new MSZCard("MSZ-64", 64 * GiB));
        Assert.Equal(ReliabilityMode.STANDARD, item.ReliabilityMode);

        MediaInformation info = new MediaInformation();
        Assert.True(item.ChangeReliabilityMode(ReliabilityMode.MIRROR, p => true, info));
        // The item reads its mode through its media information, so the filled info is attached
        // before the mode is checked.
        item.MediaInformationInstance = info;
        Assert.Equal(ReliabilityMode.MIRROR, item.ReliabilityMode);

        // The recheck after the change reads the card's own mode.
        item.MediaInformationInstance = new MediaInformation();
        DriveChecker.Instance.ReCheck();
        Assert.Equal(ReliabilityMode.MIRROR, DriveChecker.Drives.GetDriveListItem(@"\\.\I:").ReliabilityMode);
    }
}
