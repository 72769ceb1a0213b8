using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Runs the fingerprint against firmware files of its own through the WMI stand-in
    /// (WMI_STUB_ROOT) and the Active Directory stand-in (ACTIVE_DIRECTORY_DOMAIN).
    /// </summary>
    public class FingerprintTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own firmware tree.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "wmi-" + Guid.NewGuid().ToString("N"));

        public FingerprintTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "sys/class/dmi/id"));
            Directory.CreateDirectory(Path.Combine(root, "proc/sys/kernel"));
            Dmi("bios_vendor", "Acme BIOS");
            Dmi("bios_version", "1.0.7");
            Dmi("product_serial", "SN-1");
            Dmi("product_uuid", "0000-1111");
            Dmi("board_vendor", "Acme Boards");
            Dmi("board_name", "B-100");
            Dmi("board_serial", "BS-9");
            // This setting is process-wide. Dispose clears it, together with
            // ACTIVE_DIRECTORY_DOMAIN, so no later test inherits this root.
            Environment.SetEnvironmentVariable("WMI_STUB_ROOT", root);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WMI_STUB_ROOT", null);
            Environment.SetEnvironmentVariable("ACTIVE_DIRECTORY_DOMAIN", null);
            Directory.Delete(root, true);
        }

        private void Dmi(string name, string value)
        {
            // The trailing newline matches how sysfs files end. The expected values have none, so
            // the reader must trim it.
            File.WriteAllText(Path.Combine(root, "sys/class/dmi/id", name), value + "\n");
        }

        [Fact]
        public async System.Threading.Tasks.Task Composite_hash_has_three_parts_and_only_the_bios_part_follows_the_bios()
        {
            var hash = Fingerprint.ComputeCompositeHash();
            // The hash has three ';'-separated parts, each 128 uppercase hex digits (64 bytes).
            Assert.Matches(new Regex("^[0-9A-F]{128};[0-9A-F]{128};[0-9A-F]{128}$"), hash);
            // Repeated calls and the async form must agree, so nothing time- or call-dependent may
            // enter the hash.
            Assert.Equal(hash, Fingerprint.ComputeCompositeHash());
            Assert.Equal(hash, await Fingerprint.ComputeCompositeHashAsync());

            // A new BIOS vendor changes only the first part. The UUID change below then moves the
            // second.
            Dmi("bios_vendor", "Other BIOS");
            var parts = hash.Split(';');
            var changed = (await Fingerprint.ComputeCompositeHashAsync()).Split(';');
            Assert.NotEqual(parts[0], changed[0]);
            Assert.Equal(parts.Skip(1), changed.Skip(1));

            Dmi("product_uuid", "2222-3333");
            Assert.NotEqual(changed[1], Fingerprint.ComputeCompositeHash().Split(';')[1]);
        }

        [Fact]
        public void Domain_name_comes_from_the_domain_then_wmi_then_workgroup()
        {
            // With no domain file and no directory domain the answer is WORKGROUP. A file reading
            // "(none)" counts as no domain.
            Assert.Equal("WORKGROUP", Fingerprint.GetDomainName());

            File.WriteAllText(Path.Combine(root, "proc/sys/kernel/domainname"), "(none)\n");
            Assert.Equal("WORKGROUP", Fingerprint.GetDomainName());

            File.WriteAllText(Path.Combine(root, "proc/sys/kernel/domainname"), "lab.example\n");
            Assert.Equal("lab.example", Fingerprint.GetDomainName());

            // The directory domain outranks the name read through WMI.
            Environment.SetEnvironmentVariable("ACTIVE_DIRECTORY_DOMAIN", "corp.example");
            Assert.Equal("corp.example", Fingerprint.GetDomainName());
        }

        private sealed class Unmapped : WmiObjectBase
        {
            public string Manufacturer { get; set; } = "unchanged";
        }

        [Fact]
        public void Populate_copies_values_to_properties_of_exactly_their_name()
        {
            var board = new BaseboardInfo();
            board.PopulateFromWmi();
            Assert.Equal("Acme Boards", board.Manufacturer);
            Assert.Equal("BS-9", board.SerialNumber);
            // WMI's Product and Version have no property of their name.
            Assert.Null(board.Model);
            Assert.Null(board.Name);

            // A Manufacturer property alone is not enough: this type is left unchanged.
            var unmapped = new Unmapped();
            unmapped.PopulateFromWmi();
            Assert.Equal("unchanged", unmapped.Manufacturer);
        }

        [Fact]
        public async System.Threading.Tasks.Task ToJson_writes_or_leaves_out_unfilled_values()
        {
            var bios = new BiosInfo();
            await bios.PopulateFromWmiAsync();
            Assert.Equal("1.0.7", bios.SMBIOSBIOSVersion);

            var all = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(bios.ToJson(false, false));
            // Unfilled properties are still written, as null: six keys, ReleaseDate among them.
            // The first flag drops them; the second adds line breaks.
            Assert.Equal(6, all.Count);
            Assert.Null(all["ReleaseDate"]);
            // Version and SMBIOSBIOSVersion both come from bios_version.
            Assert.Equal("{\"Manufacturer\":\"Acme BIOS\",\"SerialNumber\":\"SN-1\",\"SMBIOSBIOSVersion\":\"1.0.7\",\"Version\":\"1.0.7\"}", bios.ToJson(true, false));
            Assert.Contains(Environment.NewLine, bios.ToJson(true, true));
        }
    }
}
