/*
 * Tests PrerequisiteService and ValidationViaReflection against the publisher assembly, which is
 * loaded before each test the way the configurator loads it. The tests cover tag-file version and
 * lock outcomes with their error titles, the messages for publisher exit codes, and the Excel
 * check, which hands back either the reader's message or the text of a load failure. Each test
 * writes its files into a temporary folder that Dispose deletes.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using ElleLix.Historian.CloudConfigurator.Helper;
using ElleLix.Historian.CloudConfigurator.Services;
using Xunit;

namespace ElleLix.Historian.CloudConfigurator.Tests
{
    /// <summary>
    /// The publisher's checker and Excel reader, loaded as the configurator loads them.
    /// </summary>
    public sealed class PublisherStandInTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Publisher" + Guid.NewGuid().ToString("N"));

        public PublisherStandInTests()
        {
            Directory.CreateDirectory(this.folder);
            // This runs for every test instance, so any test stops early if the assembly fails to
            // load.
            Assert.True(PrerequisiteService.LoadPrerequisitesAssembly(out var loadError));
            Assert.Null(loadError);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void PrerequisitesNeedAnUnlockedTagFileOfVersionFive()
        {
            this.WriteFile("tagname.x", 0x57, 0x6f, 0x6e, 0x00, 0x05);
            Assert.True(PrerequisiteService.ArePrerequisitesMeet(this.folder, out var error));
            Assert.Null(error);

            // WriteAllBytes replaces the earlier tag file, so one folder serves every step.
            this.WriteFile("tagname.x", 0x57, 0x6f, 0x6e, 0x00, 0x04);
            Assert.False(PrerequisiteService.ArePrerequisitesMeet(this.folder, out error));
            Assert.Equal("InTouch version not supported", error.ErrorTitle);
            Assert.Contains("has tag file version 4", error.ErrorMessage);

            this.WriteFile("tagname.x", 0x57, 0x6f, 0x6e, 0x00, 0x05);
            // The lock file is empty, so its presence alone is what makes the application
            // inaccessible.
            this.WriteFile("appedit.lok");
            Assert.False(PrerequisiteService.ArePrerequisitesMeet(this.folder, out error));
            Assert.Equal("InTouch application not accessible", error.ErrorTitle);
        }

        [Fact]
        public void PublisherErrorExplainsTheExitCode()
        {
            // Exit code 2 has its own message, while other codes such as 7 fall back to a message
            // that names the number.
            Assert.Equal("The publisher was given no registration details.", PrerequisiteService.GetPublisherEror(2).ErrorMessage);
            Assert.Equal("The publisher ended with exit code 7.", PrerequisiteService.GetPublisherEror(7).ErrorMessage);
        }

        [Fact]
        public void ExcelCheckHandsBackTheReadersAnswer()
        {
            // The assembly path comes from the PublisherProcess app setting; the Excel check loads
            // the reader from it.
            var importer = ConfigurationManager.AppSettings["PublisherProcess"];
            // Only the first four bytes are compared with the zip header, so the extra byte has no
            // effect.
            var workbook = this.WriteFile("tags.xlsx", 0x50, 0x4B, 0x03, 0x04, 0x14);
            Assert.True(ValidationViaReflection.ValidateExcelSpreadsheet(importer, workbook, out var message));
            Assert.Equal(string.Empty, message);

            // These eight bytes match the length of the compound-file header but not its content,
            // so the read is complete and the comparison fails.
            var text = this.WriteFile("tags.xls", (byte)'t', (byte)'a', (byte)'g', (byte)'s', 0, 0, 0, 0);
            Assert.False(ValidationViaReflection.ValidateExcelSpreadsheet(importer, text, out message));
            Assert.Equal("The file does not start with the compound-file header of an .xls workbook.", message);

            var missing = Path.Combine(this.folder, "NoPublisher.exe");
            Assert.False(ValidationViaReflection.ValidateExcelSpreadsheet(missing, workbook, out message));
            // A path that cannot be loaded gives back exactly the message that Assembly.LoadFrom
            // throws for it, not an exception.
            Assert.Equal(Assert.ThrowsAny<Exception>(() => Assembly.LoadFrom(missing)).Message, message);
        }

        /// <summary>
        /// With no bytes given, the file is created empty.
        /// </summary>
        private string WriteFile(string name, params byte[] content)
        {
            var path = Path.Combine(this.folder, name);
            File.WriteAllBytes(path, content);
            return path;
        }
    }
}
