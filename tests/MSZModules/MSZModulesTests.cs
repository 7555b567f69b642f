/*
 * Drives three MSZ function modules without their windows: the access lock's state mapping, the
 * reliability mode's confirm text, and the backup's destination checks, numbering and copy.
 * Internal types are loaded by assembly name and reached through the type, call and get helpers.
 * Each card is handed to MSZCard for a drive path, and its media information is read back into a
 * DriveListItem, the form the screens receive it in. xUnit builds a new instance per test, so each
 * test gets its own temporary folder, deleted with its contents in Dispose. The Registry
 * collection keeps these tests from running alongside the installer settings tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Sony.MemoryCardManagementUtility.Common;
using Sony.MemoryCardManagementUtility.Lib.Backup;
using Sony.MemoryCardManagementUtility.MSZ.Main;
using Sony.MemoryCardManagementUtility.MSZ.MSZAccess;
using Xunit;

// The MSZ function modules' own non-WPF code (007, 008, 011) on the stand-in card. Their helper
// classes are internal and their forms are WPF, so the helpers are reached by reflection.
[Collection("Registry")]
public class MSZModulesTests : IDisposable
{
    /// <summary>
    /// NonPublic and Static are included so that private members and static factories of the
    /// internal types are found.
    /// </summary>
    private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    private const long GiB = 1L << 30;
    /// <summary>
    /// The backup tests put the card, the destinations and the settings file under this folder.
    /// </summary>
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public MSZModulesTests()
    {
        ApplicationDataPath.SetDebugMode(true);
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    private static Type type(string assembly, string name)
    {
        // throwOnError is true, so a misspelt name throws here instead of returning null and
        // failing later.
        return Assembly.Load(assembly).GetType("Sony.MemoryCardManagementUtility.MSZ." + name, true);
    }

    private static object call(object target, string name, params object[] args)
    {
        // A Type target means a static call, invoked with no instance; any other object is
        // searched on its runtime type. The method is looked up by name alone.
        Type t = target as Type ?? target.GetType();
        return t.GetMethod(name, All).Invoke(target is Type ? null : target, args);
    }

    private static object get(object target, string name)
    {
        return target.GetType().GetProperty(name, All).GetValue(target);
    }

    private static DriveListItem insert(string drive, MSZCard card)
    {
        // The card has to be in place before GetMediaInformation can read it; the returned item
        // carries that snapshot, and the lock state is read from it.
        MSZCard.Insert(drive, card);
        MediaInformation info = new MediaInformation();
        Assert.True(MSZAccessLib.GetMediaInformation(drive, info));
        return new DriveListItem(drive) { MediaInformationInstance = info };
    }

    // 007: the lock state shown for the card, and the library mode that a lock or unlock writes.
    private static readonly Type wrapper = type("MSZAccessLock", "AccessLock.AccessLockModeWrapper");

    private static string lockState(DriveListItem item)
    {
        // FromAccessLib turns the library's mode and status pair into the wrapper, whose Mode is
        // returned as its enum name.
        return get(call(wrapper, "FromAccessLib", item.AccessLockMode, item.AccessLockStatus), "Mode").ToString();
    }

    private static AccessLockMode libMode(string lockState)
    {
        // The reverse path: the state name is parsed into the nested LockMode enum, and
        // FromLockMode gives the library mode that a lock change writes.
        object mode = Enum.Parse(wrapper.GetNestedType("LockMode", All), lockState);
        return (AccessLockMode)get(call(wrapper, "FromLockMode", mode), "AccessLibMode");
    }

    [Fact]
    public void AccessLockLocksWithAPasswordAndUnlocks()
    {
        DriveListItem item = insert(@"\\.\R:", new MSZCard("MSZ-32", 32 * GiB));
        Assert.Equal("Unlocked", lockState(item));

        // Lock: the card keeps working until it is taken out, and the screen offers the unlock.
        MediaInformation info = new MediaInformation();
        Assert.True(item.ChangeAccessLockMode(libMode("Locked"), info, "abc123"));
        // Each change fills a fresh MediaInformation, which has to be put on the item, or
        // lockState would still read the earlier state.
        item.MediaInformationInstance = info;
        Assert.Equal("TemporaryUnlocked", lockState(item));

        // Put in again it is locked, a state the screen does not act on, until the password is given.
        MSZCard card = MSZCard.Find(@"\\.\R:");
        MSZCard.Eject(@"\\.\R:");
        item = insert(@"\\.\R:", card);
        Assert.Equal("Locked", lockState(item));
        info = new MediaInformation();
        Assert.True(item.PassWordUnlock("abc123", info));
        item.MediaInformationInstance = info;
        Assert.Equal("TemporaryUnlocked", lockState(item));

        // Unlock takes the lock off for good.
        info = new MediaInformation();
        // Unlocking here takes an empty password.
        Assert.True(item.ChangeAccessLockMode(libMode("Unlocked"), info, ""));
        item.MediaInformationInstance = info;
        Assert.Equal("Unlocked", lockState(item));
    }

    // 011
    [Fact]
    public void ReliabilityModeAsksAgainOnlyForALargeCardSwitchedToStandard()
    {
        Type messages = type("MSZReliabilityMode", "ReliabilityMode.MessageTable");
        string xchg = (string)messages.GetField("ConfirmMessageSubXCHG").GetValue(null);
        string plain = (string)messages.GetField("ConfirmMessageSub").GetValue(null);

        DriveListItem large = insert(@"\\.\S:", new MSZCard("MSZ-64", 64 * GiB));
        DriveListItem small = insert(@"\\.\T:", new MSZCard("MSZ-32", 32 * GiB));
        // Each tuple is the drive item, the chosen mode, and whether the helper should ask again;
        // only the 64 GiB card going to STANDARD does.
        foreach (var c in new[] { Tuple.Create(large, ReliabilityMode.STANDARD, true), Tuple.Create(large, ReliabilityMode.MIRROR, false), Tuple.Create(small, ReliabilityMode.STANDARD, false) })
        {
            // The helper's constructor is not public, so Activator gets the binding flags, with a
            // null binder and culture.
            object helper = Activator.CreateInstance(type("MSZReliabilityMode", "ReliabilityMode.ReliabilityModeControlHelper"), All, null, new object[] { c.Item1, c.Item2 }, null);
            Assert.Equal(c.Item3, call(helper, "isMediaTypeChange"));
            // The sub-message follows the same flag: the XCHG text when asking again, the plain
            // text otherwise.
            Assert.Equal(c.Item3 ? xchg : plain, call(helper, "getConfirmMessageSub"));
        }
    }

    // 008
    private object backupHelper(string source, params string[] paths)
    {
        Type pathType = type("MSZBackup", "Backup.BackupPath");
        Array rows = Array.CreateInstance(pathType, paths.Length);
        for (int i = 0; i < paths.Length; i++)
        {
            // The rows are made without running BackupPath's constructor, so only Path and
            // IsChecked are set, and a null entry becomes an unchecked row with an empty path.
            object row = FormatterServices.GetUninitializedObject(pathType);
            pathType.GetProperty("Path").SetValue(row, paths[i] ?? "");
            pathType.GetProperty("IsChecked").SetValue(row, paths[i] != null);
            rows.SetValue(row, i);
        }
        // BackupHelper is built from the source folder, true, and the rows in slot order.
        return Activator.CreateInstance(type("MSZBackup", "Backup.BackupHelper"), All, null, new object[] { source, true, rows }, null);
    }

    /// <summary>The checks and the copy of BackupHelper.Run, less its message boxes and window; null or the error code.</summary>
    private string backup(object helper, ParallelTreeCopy copy, DateTime now)
    {
        // The number is taken for the given time before any check. SetDestinations returns the
        // number to go on with, and that number replaces it.
        int number = (int)call(helper, "getNextBackupNumber", now);
        // CatchKnownExceptions runs the destination setup and PreCopyCheck, then returns an error
        // object carrying a Code, or null when both pass.
        object error = call(helper.GetType(), "CatchKnownExceptions", new Action(delegate
        {
            number = Utility.SetDestinations(copy, (List<BackupDestination>)call(helper, "getValidPaths"), now, number);
            copy.PreCopyCheck();
        }));
        // On an error nothing is saved or copied, so a refused backup leaves the destinations
        // empty and the stored number as it was.
        if (error != null)
            return (string)get(error, "Code");
        // The time and number are stored before the copy runs. getNextBackupNumber reads them
        // back, so a later backup on the same day continues from there.
        call(helper, "saveControlStatus", now, number);
        copy.Run();
        return null;
    }

    private string card()
    {
        // Creates card/Clip under the test folder and returns card, the source root that holds
        // Clip and MEDIAPRO.XML.
        string root = Directory.CreateDirectory(Path.Combine(dir, "card", "Clip")).Parent.FullName;
        File.WriteAllText(Path.Combine(root, "Clip", "C0001.MXF"), "clip");
        File.WriteAllText(Path.Combine(root, "MEDIAPRO.XML"), "<media/>");
        return root;
    }

    [Fact]
    public void BackupCopiesTheCardToTheCheckedFoldersUnderTheDaysNumber()
    {
        // Settings go to this test's own file, so no backup number carries over from another test.
        Assert.True(SettingManager.Initialize(Path.Combine(dir, "settings.xml")));
        string source = card();
        string a = Directory.CreateDirectory(Path.Combine(dir, "a")).FullName;
        string c = Directory.CreateDirectory(Path.Combine(dir, "c")).FullName;
        DateTime day = new DateTime(2024, 1, 2, 9, 0, 0);

        // The second row is unchecked; the third keeps its own slot label.
        object helper = backupHelper(source, a, null, c);
        var dests = (List<BackupDestination>)call(helper, "getValidPaths");
        Assert.Equal(new[] { "***dest no.1", "***dest no.3" }, dests.Select(d => d.MessagePath));

        var copy = new ParallelTreeCopy(source) { IsVerifyRequired = true };
        string finished = null;
        copy.OnFinish += message => finished = message;
        // finished is already set when backup returns, which shows that OnFinish was raised during
        // Run.
        Assert.Null(backup(helper, copy, day));
        Assert.NotNull(finished);
        // Each checked folder gets a subfolder named from the date as year, month and day digits,
        // an underscore, and the backup number in three digits (000 for the first of the day),
        // holding the card's tree.
        foreach (string dest in new[] { a, c })
            Assert.Equal("clip", File.ReadAllText(Path.Combine(dest, "20240102_000", "Clip", "C0001.MXF")));

        // The same day goes on from the stored number; the next day starts again at 0.
        Assert.Null(backup(backupHelper(source, a, null, c), new ParallelTreeCopy(source), day.AddHours(1)));
        // The stored 0 makes this backup 001, in c as well as in a.
        Assert.True(File.Exists(Path.Combine(c, "20240102_001", "MEDIAPRO.XML")));
        // getNextBackupNumber alone shows the reset; no copy runs for the new day.
        Assert.Equal(0, call(backupHelper(source, a, null, c), "getNextBackupNumber", day.AddDays(1)));
    }

    [Fact]
    public void BackupRefusesDestinationsThatCannotTakeTheCopy()
    {
        Assert.True(SettingManager.Initialize(Path.Combine(dir, "settings.xml")));
        string source = card();
        string a = Directory.CreateDirectory(Path.Combine(dir, "a")).FullName;
        DateTime day = new DateTime(2024, 1, 2);

        // The same folder checked twice gives 1005.
        Assert.Equal("1005", backup(backupHelper(source, a, a), new ParallelTreeCopy(source), day));
        // A destination inside the source, its Clip folder, gives 1006.
        Assert.Equal("1006", backup(backupHelper(source, Path.Combine(source, "Clip")), new ParallelTreeCopy(source), day));
        // A destination folder that does not exist gives 1007.
        Assert.Equal("1007", backup(backupHelper(source, Path.Combine(dir, "missing")), new ParallelTreeCopy(source), day));
        // A source folder that does not exist gives 1004, even with a valid destination.
        Assert.Equal("1004", backup(backupHelper(Path.Combine(dir, "nocard"), a), new ParallelTreeCopy(Path.Combine(dir, "nocard")), day));
        // No refused attempt wrote into a, although a was a destination in the first and the last
        // of them.
        Assert.Empty(Directory.GetFileSystemEntries(a));
    }
}
