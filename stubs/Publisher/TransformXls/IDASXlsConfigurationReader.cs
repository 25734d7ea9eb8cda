// Stand-in for the publisher's Excel reader: it checks only that the file is a workbook.
using System;
using System.IO;
using System.Linq;

namespace ElleLix.Historian.InTouchTagImport.TransformXls
{
    /// <summary>
    /// Checks an Excel file before it is imported.
    /// </summary>
    public static class IDASXlsConfigurationReader
    {
        private static readonly byte[] ZipHeader = { 0x50, 0x4B, 0x03, 0x04 };

        private static readonly byte[] CompoundFileHeader = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        /// <summary>
        /// Validates that the file exists, is not empty and starts with a workbook's signature: the
        /// compound-file header for .xls, the zip header for .xlsx and .xlsm.
        /// </summary>
        /// <param name="path">The Excel file.</param>
        /// <param name="errorMessage">Why the file is not a workbook.</param>
        /// <returns>True if the file is a workbook.</returns>
        public static bool Validate(string path, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (!File.Exists(path))
            {
                errorMessage = "The file does not exist.";
                return false;
            }

            var isXls = ".xls".Equals(Path.GetExtension(path), StringComparison.OrdinalIgnoreCase);
            var header = isXls ? CompoundFileHeader : ZipHeader;
            var start = new byte[header.Length];
            int read;
            using (var stream = File.OpenRead(path))
            {
                read = stream.Read(start, 0, start.Length);
            }

            if (read == 0)
            {
                errorMessage = "The file is empty.";
                return false;
            }

            if (read < header.Length || !start.SequenceEqual(header))
            {
                errorMessage = isXls
                    ? "The file does not start with the compound-file header of an .xls workbook."
                    : "The file does not start with the zip header of an .xlsx or .xlsm workbook.";
                return false;
            }

            return true;
        }
    }
}
