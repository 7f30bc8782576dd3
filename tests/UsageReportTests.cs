/*
 * Runs the usage report program end to end. Each test writes a signed statistics file into its own
 * temporary folder, calls Program.Main with the path, then inspects the file and the event log
 * entries. The constructor points MONO_EVENTLOG_TYPE at a local folder so that logged entries
 * become files that ReportEntries reads back, and Dispose clears the variable and deletes the
 * folder.
 */
namespace Security.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using IXVEVO.ProtectTools.DeviceAccessManager;
    using IXVEVO.SecureProducts.Common;
    using Xunit;

    /// <summary>
    /// Runs the usage report program on files it makes, with Mono's event log kept in a folder of its own.
    /// </summary>
    public class UsageReportTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name gives each test its own folder, since xUnit builds a new instance of
        /// the class for every test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Security.Tests." + Guid.NewGuid().ToString("N"));

        private readonly string statisticsFile;

        public UsageReportTests()
        {
            Directory.CreateDirectory(this.folder);
            this.statisticsFile = Path.Combine(this.folder, "usage.xml");
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(this.folder, "eventlog"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            Directory.Delete(this.folder, true);
        }

        private string[] ReportEntries()
        {
            string log = Path.Combine(this.folder, "eventlog");
            // Every .log file under the folder is read and only texts mentioning usage statistics
            // count; a missing folder means nothing was logged.
            return Directory.Exists(log)
                ? Directory.GetFiles(log, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText).Where(e => e.Contains("Usage statistics")).ToArray()
                : new string[0];
        }

        private void WriteSigned(UsageStatistics statistics)
        {
            // The file holds exactly the text returned by SerializeAndSign.
            File.WriteAllText(this.statisticsFile, new XmlSigner().SerializeAndSign(statistics));
        }

        [Fact]
        public void SignedFileWithFlagsIsReportedAndDeleted()
        {
            this.WriteSigned(new UsageStatistics { SettingsPageShown = true, UserPageAdvancedViewShown = true });

            Program.Main(new[] { this.statisticsFile });

            string entry = Assert.Single(this.ReportEntries());
            Assert.Contains("Source: Device Access Manager", entry);
            Assert.Contains("UserPageSimpleViewShown=False, UserPageAdvancedViewShown=True", entry);
            Assert.Contains("SettingsPageShown=True, DeviceAccessManagerEnabled=False", entry);
            Assert.False(File.Exists(this.statisticsFile));
        }

        [Fact]
        public void FileChangedAfterSigningIsNotReportedAndStays()
        {
            this.WriteSigned(new UsageStatistics { SettingsPageShown = true });
            // Changing one element after signing must fail the signature check.
            File.WriteAllText(this.statisticsFile, File.ReadAllText(this.statisticsFile).Replace("<HelpFileViewed>false<", "<HelpFileViewed>true<"));

            Program.Main(new[] { this.statisticsFile });

            Assert.Empty(this.ReportEntries());
            // A tampered file is neither reported nor deleted. A valid file with no flag set, in
            // the next test, is deleted without being reported.
            Assert.True(File.Exists(this.statisticsFile));
        }

        [Fact]
        public void FileWithNoFlagSetIsNotReportedButDeleted()
        {
            this.WriteSigned(new UsageStatistics());

            Program.Main(new[] { this.statisticsFile });

            Assert.Empty(this.ReportEntries());
            Assert.False(File.Exists(this.statisticsFile));
        }

        [Fact]
        public void WrongArgumentCountDeletesNothing()
        {
            this.WriteSigned(new UsageStatistics { HelpFileViewed = true });

            // Neither zero arguments nor two arguments lead to a report or a deletion.
            Program.Main(new string[0]);
            Program.Main(new[] { this.statisticsFile, this.statisticsFile });

            Assert.Empty(this.ReportEntries());
            Assert.True(File.Exists(this.statisticsFile));
        }
    }
}
