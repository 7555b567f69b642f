/*
 * Checks the shipped registry file and json against what SettingManager reads and what the build
 * produced. ImportRegFile copies the .reg's local machine keys and string values into Mono's
 * file-based registry, after which SettingManager's registry reads return the shipped values. The
 * class names those values give are then looked up in the metadata of the built assemblies. The
 * Registry collection keeps these tests apart from the MSZ module tests, which also run in that
 * collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Sony.MemoryCardManagementUtility.Common;
using Xunit;

namespace Sony.MemoryCardManagementUtility.Tests.Main
{
    [Collection("Registry")]
    public class InstallerSettingsTests
    {
        /// <summary>
        /// Set once, when the class is first used; the exe project's folder holds the .reg and json
        /// files read below.
        /// </summary>
        private static readonly string Root = FindRoot();
        private static readonly string ExeDir = Path.Combine(Root, "028_SonyMemoryCardManagementUtility");

        public InstallerSettingsTests()
        {
            // Before any method touching SettingManager is compiled: its type initializer reads
            // the application data folder, whose ACL setup Mono lacks.
            ApplicationDataPath.SetDebugMode(true);
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one parent at a time from the test binaries' folder. TrimEnd removes a
            // trailing separator, without which GetDirectoryName would return the same folder.
            while (!File.Exists(Path.Combine(dir, "MemoryCardManagementUtility.sln")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }

        /// <summary>
        /// Imports the shipped .reg into Mono's file registry under a temporary folder.
        /// </summary>
        internal static void ImportRegFile()
        {
            string store = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", store);
            RegistryKey key = null;
            foreach (string line in File.ReadAllLines(Path.Combine(ExeDir, "SxSMemoryMediaUtility.reg")))
            {
                // Only local machine section headers and quoted "name"="value" lines match; other
                // lines, such as the file header or non-string values, are skipped.
                Match section = Regex.Match(line, @"^\[HKEY_LOCAL_MACHINE\\(.*)\]$");
                Match value = Regex.Match(line, "^\"(.*)\"=\"(.*)\"$");
                if (section.Success)
                {
                    // The previous key is disposed before the next section opens its own, and the
                    // last key after the loop.
                    key?.Dispose();
                    key = Registry.LocalMachine.CreateSubKey(section.Groups[1].Value);
                }
                else if (value.Success)
                {
                    // Each value is stored as a string under the key of the latest section.
                    key.SetValue(value.Groups[1].Value, value.Groups[2].Value);
                }
            }
            key?.Dispose();
        }

        /// <summary>
        /// A dll that is not built yet is skipped; one that is built must define the class.
        /// </summary>
        private static void AssertClassInDll(string dll, string className)
        {
            string path = Path.Combine(Root, "bin", dll);
            Assert.True(File.Exists(path), path + " is not built");
            // The metadata is read straight from the file, so the class is found without loading
            // the assembly into the test process.
            using (PEReader pe = new PEReader(File.OpenRead(path)))
            {
                MetadataReader md = pe.GetMetadataReader();
                Assert.Contains(className, md.TypeDefinitions.Select(md.GetTypeDefinition)
                    .Select(t => md.GetString(t.Namespace) + "." + md.GetString(t.Name)));
            }
        }

        [Fact]
        public void MediaMainsAndFunctionsAreReadAsTheRegFileSetsThem()
        {
            ImportRegFile();

            string[] media = SettingManager.GetMediaNameArray();
            // The order is checked as well as the names.
            Assert.Equal(new[] { "SxS", "MSZ", "PSZ" }, media);
            AssertClassInDll("SxSMemoryMediaUtility.exe", "Sony.MemoryCardManagementUtility.App");
            foreach (string name in media)
            {
                string[] main = SettingManager.GetMainInfoArray(name);
                // Each media's main info is a dll and a class in it, checked the same way as the
                // application exe.
                Assert.Equal(2, main.Length);
                AssertClassInDll(main[0], main[1]);

                // Tabs and "id,dll,class" functions, read the way the media mains read them.
                SettingPath mediaPath = SettingManager.RegistryLocalMachineRootPath.SubPath(name);
                string[] tabs = SettingManager.GetValue(mediaPath.SubKey<string>("MediaTabList")).Split(',');
                // The tab titles have to pair one to one with the tab list.
                Assert.Equal(tabs.Length, SettingManager.GetValue(mediaPath.SubKey<string>("MediaTabTitleList")).Split(',').Length);
                foreach (string tab in tabs)
                {
                    foreach (string function in SettingManager.GetValue(mediaPath.SubKey<string>(tab, "FuntionList")).Split(','))
                    {
                        string[] info = SettingManager.GetValue(mediaPath.SubKey<string>(tab, function)).Split(',');
                        Assert.Equal(3, info.Length);
                        // Each function entry is an id above 10000, a dll, and a class in that
                        // dll.
                        Assert.True(int.Parse(info[0]) > 10000);
                        AssertClassInDll(info[1], info[2]);
                    }
                }
            }
        }

        [Fact]
        public void InstalledJsonHashMatchesTheShippedJson()
        {
            ImportRegFile();

            // As MainWindow.CompareHash: SHA-256 of the text as ASCII, uppercase hex.
            string content = File.ReadAllText(Path.Combine(ExeDir, "mmu_1.json"));
            byte[] hash = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(content));
            // The registry holds the hash of the shipped json, so a json edited without a matching
            // .reg change fails here.
            Assert.Equal(string.Concat(hash.Select(b => b.ToString("X2"))), SettingManager.GetJsonHashValue());
            // The json holds named entries, Others among them, and each entry is a list of exactly
            // two values.
            var thresholds = JsonSerializer.GetJsonContent(content);
            Assert.True(thresholds.ContainsKey("Others"));
            Assert.All(thresholds.Values, list => Assert.Equal(2, list.Count));
        }
    }
}
