/*
 * Tests InTouchHelper's checks on an application folder: the tag file tagname.x must exist, and a
 * file named appedit.lok blocks access unless the lock check is turned off. The version tests
 * expect the fifth byte of the tag file to be read as the version, with five or more passing, and
 * -1 reported when the file is missing or too short. Each test gets its own temporary folder,
 * created in the constructor and deleted with its contents in Dispose.
 */
using System;
using System.IO;
using ElleLix.Historian.InTouchTagImport;
using Xunit;

namespace ElleLix.Historian.CloudConfigurator.Tests
{
    public sealed class InTouchHelperTests : IDisposable
    {
        /// <summary>
        /// The Guid suffix gives each test instance a folder of its own.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "InTouchApp" + Guid.NewGuid().ToString("N"));

        public InTouchHelperTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void TagFileIsAccessibleOnlyWhenPresentAndNotLocked()
        {
            Assert.False(InTouchHelper.CanAccessTagNameFile(this.folder));

            File.WriteAllBytes(Path.Combine(this.folder, "tagname.x"), new byte[] { 0x57, 0x6f, 0x6e, 0x00, 0x05 });
            Assert.True(InTouchHelper.CanAccessTagNameFile(this.folder));

            File.WriteAllText(Path.Combine(this.folder, "appedit.lok"), string.Empty);
            Assert.False(InTouchHelper.CanAccessTagNameFile(this.folder));
            // With false as the second argument, the lock file no longer counts against access.
            Assert.True(InTouchHelper.CanAccessTagNameFile(this.folder, false));
        }

        [Theory]
        [InlineData(new byte[] { 0x57, 0x6f, 0x6e, 0x00, 0x05, 0x01 }, true, 5)]
        [InlineData(new byte[] { 0x57, 0x6f, 0x6e, 0x00, 0x04, 0x01 }, false, 4)]
        [InlineData(new byte[] { 0x57, 0x6f, 0x6e, 0x00 }, false, -1)]
        public void TagFileVersionMustBeFiveOrAbove(byte[] header, bool valid, int expectedVersion)
        {
            File.WriteAllBytes(Path.Combine(this.folder, "tagname.x"), header);
            // The version goes in by ref, so starting from 0 shows that the method overwrites it,
            // with -1 included.
            var version = 0;

            Assert.Equal(valid, InTouchHelper.IsValidInTouchVersionInstalled(this.folder, ref version));
            Assert.Equal(expectedVersion, version);
        }

        [Fact]
        public void MissingTagFileHasNoVersion()
        {
            var version = 0;

            Assert.False(InTouchHelper.IsValidInTouchVersionInstalled(this.folder, ref version));
            Assert.Equal(-1, version);
        }
    }
}
