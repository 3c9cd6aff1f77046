/*
 * Tests that open the built FenroRen.dll with the metadata reader and pull named manifest
 * resources out as raw bytes. ReadManifestResource finds a resource by name and returns its
 * payload, or null when no name matches. One test lists the compiled WPF resource bundle and
 * checks that a string dictionary and a flag image exist for both "tr" and "en". It then loads
 * each language's source XAML to confirm every key in Keys is defined and that two format
 * templates accept their arguments. The other test checks that the embedded driver zip holds an
 * .inf file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace FenroRen.Tests
{
    /// <summary>
    /// WPF cannot load on Linux, so the built FenroRen.dll is read as data: its manifest resources
    /// are what the wizard loads at run time by pack URI and by GetManifestResourceStream.
    /// </summary>
    public class AssemblyResourcesTests
    {
        /// <summary>
        /// Every key here must appear in both strings.tr.xaml and strings.en.xaml, so a new string
        /// key belongs in this list.
        /// </summary>
        private static readonly string[] Keys =
        {
            "Step1Title", "Help", "TechnicalSupportMessage", "Driver.Label", "Driver.Name",
            "Driver.Version", "Version.Label", "DriverInstallException", "Step.Install",
            "Step.License", "Step.Summary", "Step.Installing", "Step.Complete", "DriverNotFound",
            "InstallingDriver", "DriverInstallError", "InstallationFailed", "SupportRedirectError",
            "ContactUs", "InstallationSuccess"
        };

        private static byte[] ReadManifestResource(string name)
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "FenroRen.dll");
            using (var pe = new PEReader(File.OpenRead(dll)))
            {
                MetadataReader metadata = pe.GetMetadataReader();
                foreach (ManifestResourceHandle handle in metadata.ManifestResources)
                {
                    ManifestResource resource = metadata.GetManifestResource(handle);
                    if (metadata.GetString(resource.Name) != name)
                        continue;
                    // resource.Offset counts from the start of the CLI resources directory, so
                    // adding that directory's RVA gives where this resource's entry begins.
                    PEMemoryBlock block = pe.GetSectionData(pe.PEHeaders.CorHeader.ResourcesDirectory.RelativeVirtualAddress + (int)resource.Offset);
                    BlobReader reader = block.GetReader();
                    // Each entry starts with a 4-byte length followed by that many payload bytes.
                    return reader.ReadBytes(reader.ReadInt32());
                }
            }
            // Returning null lets the callers' Assert.NotNull report a missing resource.
            return null;
        }

        [Fact]
        public void DictionariesAndFlagsAreBuiltInAndHoldEveryKey()
        {
            byte[] g = ReadManifestResource("FenroRen.g.resources");
            Assert.NotNull(g);
            var names = new HashSet<string>();
            using (var reader = new ResourceReader(new MemoryStream(g)))
            {
                foreach (DictionaryEntry entry in reader)
                    names.Add((string)entry.Key);
            }
            foreach (string lang in new[] { "tr", "en" })
            {
                Assert.Contains($"resources/strings.{lang}.baml", names);
                Assert.Contains($"resources/{lang}_flag.png", names);

                XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
                // ToDictionary throws on a duplicate x:Key, so a key defined twice also fails this
                // test.
                var strings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "resources", $"strings.{lang}.xaml"))
                    .Root.Elements().ToDictionary(e => (string)e.Attribute(x + "Key"), e => e.Value);
                foreach (string key in Keys)
                    Assert.True(strings.ContainsKey(key), $"strings.{lang}.xaml: {key}");

                // The template must take at most two arguments, {0} and {1}; a reference to {2}
                // would throw FormatException.
                string installing = string.Format(strings["InstallingDriver"], "driver.inf", 50);
                Assert.Contains("driver.inf", installing);
                Assert.Contains("50", installing);
                Assert.Contains("boom", string.Format(strings["DriverInstallError"], "boom"));
            }
        }

        [Fact]
        public void DriverPackageIsEmbeddedWithAnInf()
        {
            byte[] zip = ReadManifestResource("FenroRen.drivers.zip");
            Assert.NotNull(zip);
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                // The comparison ignores case, so an entry named "DRIVER.INF" also passes.
                Assert.Contains(archive.Entries, e => e.FullName.EndsWith(".inf", StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
