using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ElleLix.Historian.InTouchTagImport
{
    /// <summary>
    /// Locates the operator-display application folder and checks that its tag file is present,
    /// readable, not locked for editing and of a supported format version.
    /// </summary>
    public static class InTouchHelper
    {
        /// <summary>
        /// Gets or sets the name of the Tag Count File. Will not be updated as it is imported from intouch 9.5 at tag import from winplatform 
        /// </summary>
        /// <value>
        /// The name of the tags file.
        /// </value>
        internal static string TagsFileName
        {
            get
            {
                return "tagname.x";
            }
        }

        internal static string TagExtFileName
        {
            get
            {
                return  "tag_ext.x";
            }
        }

        internal static string AppLockEditFileName
        {
            get
            {
                return "appedit.lok";
            }
        }

        /// <summary>
        /// Determines whether ‘tagname.x’ file can be accessed.
        /// </summary>
        /// <param name="checkAppLock">if set to <c>true</c> [check application lock].</param>
        /// <returns>True if ‘tagname.x’ file can be accessed and false if the file is locked.</returns>
        internal static bool CanAccessTagNameFile(bool checkAppLock = true)
        {
            return CanAccessTagNameFile(GetIntouchApplicationPath(), checkAppLock);
        }

        internal static bool CanAccessTagNameFile(string path, bool checkAppLock = true)
        {
            // An empty path falls back to the configured application folder. If that is also
            // empty, the file names below resolve against the current directory.
            if (string.IsNullOrEmpty(path)) {
                path = GetIntouchApplicationPath();
            }

            var result = false;
            try {
                // InTouch appedit.lok check
                var appLockFile = Path.Combine(path, AppLockEditFileName);
                // While the edit lock file exists, the tag file is reported as unavailable without
                // being opened. Pass checkAppLock as false to skip this test.
                if (checkAppLock && !string.IsNullOrWhiteSpace(appLockFile) && File.Exists(appLockFile)) {
                    // appedit.lok file exists, InTouch is using this
                    result = false;
                }
                else {
                    var filePath = Path.Combine(path, TagsFileName);
                    if (!string.IsNullOrWhiteSpace(filePath)) {
                        // FileShare.ReadWrite lets the open succeed while another process has the
                        // file open for writing. A missing file or a sharing conflict raises
                        // IOException, which leaves the result false.
                        using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                            result = fileStream.CanRead;
                        }
                    }
                }
            }
            
            catch (IOException) {
            }

            return result;
        }

        /// <summary>
        /// Determines whether the Tag count (tagname.x) file exists at InTouch application location.
        /// </summary>
        /// <returns>True if the Tag file exists, false otherwise.</returns>
        internal static bool IsInTouchInstalled()
        {
            return File.Exists(Path.Combine(GetIntouchApplicationPath(), TagsFileName));
        }

        /// <summary>
        /// Determines whether is valid InTouch version is installed.
        /// </summary>
        /// <returns>
        /// True if the valid InTouch version is installed.
        /// </returns>
        internal static bool IsValidInTouchVersionInstalled()
        {
            // This overload discards the version that was read.
            int version = -1;
            return IsValidInTouchVersionInstalled(GetIntouchApplicationPath(), ref version);
        }

        /// <summary>
        /// Determines whether is valid InTouch version is installed.
        /// Opens tagname.x file at the applicationPath and reads file version header ( 4 byte ).
        /// Min supported version is 5. (InTouch >= 9.5).
        /// </summary>
        /// <param name="applicationPath">Intouch application path.</param>
        /// <param name="version">The Version of InTouch installed in the TOC</param>
        /// <returns>
        /// True if the valid InTouch version is installed.
        /// </returns>
        internal static bool IsValidInTouchVersionInstalled(string applicationPath, ref int version)
        {
            try {
                using (var fileStream = new FileStream(Path.Combine(applicationPath, TagsFileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    // Header  First 4 bytes denote @ Marker/Version Number
                    // First 3 bytes are fixed. last one is the File version ” or 0x05 (InTouch 10.0), and 0x04 (InTouch 9.5)
                    // 57 6f 6e 00 05 ...
                    // Galleto, Version 5= That is InTouch 10.0
                    // 4 --> That is InTouch 9.5
                    fileStream.Position = 4;
                    // Reads the fifth byte, at offset 4. ReadByte returns -1 at end of file, so a
                    // file shorter than five bytes yields -1 and is rejected.
                    version = fileStream.ReadByte();
                }

                // Version 5 and above is accepted; 4 and below is rejected.
                return version >= 5;
            }
            catch (IOException) {
                // A missing or unreadable file reports version -1.
                version = -1;
                return false;
            }
        }

        /// <summary>
        /// Determines whether can get InTouch application path.
        /// </summary>
        /// <returns>True if the InTouch application path is found.</returns>
        internal static bool CanGetInTouchApplicationPath()
        {
            var result = false;
            // Reads the ini file on every call. An empty or missing ApplicationDirectory value
            // counts as not found.
            if (!string.IsNullOrEmpty(GetIntouchApplicationPath()))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Opens the Galleto.win file and reads the key "ApplicationDirectory" of section "InTouch".
        /// The ApplicationDirectory value is  InTouch Application folder.
        /// </summary>
        /// <returns>The InTouch application path.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Don't want any error types to flow back to the user.")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ElleLix.Historian.InTouchTagImport.InTouchHelper.GetPrivateProfileString(System.String,System.String,System.String,System.Text.StringBuilder,System.Int32,System.String)", Justification = "Don't need the return value, only require to get value from output parameter.")]
        internal static string GetIntouchApplicationPath()
        {
            var applicationPath = string.Empty;

            var filepath = string.Empty;
            // OS major version 5 or lower reads win.ini in the Windows folder; later systems read
            // win.ini from a folder under the user's local application data.
            if (Environment.OSVersion.Version.Major <= 5)
            {
                var windowsFolder = Environment.GetEnvironmentVariable("windir");
                if (!string.IsNullOrWhiteSpace(windowsFolder))
                {
                    filepath = Path.Combine(windowsFolder, "win.ini");
                }
            }
            else
            {
                filepath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    @"Galleto\win.ini");
            }

            if (!string.IsNullOrEmpty(filepath) && File.Exists(filepath))
            {
                // GetPrivateProfileString truncates a longer value to fit this 255-character
                // buffer, keeping at most 254 characters plus the terminator, so a long path comes
                // back cut short.
                StringBuilder data = new StringBuilder(255);
                try
                {
                    // A missing section or key yields the empty default, so callers see the same
                    // result as for a missing file.
                    GetPrivateProfileString("InTouch", "ApplicationDirectory", string.Empty, data, 255, filepath);
                    applicationPath = data.ToString();
                }
                catch
                {
                    // Any failure is reported as an empty path rather than passed on as an error.
                    applicationPath = string.Empty;
                }
            }

            return applicationPath;
        }

        /// <summary>
        /// Retrieves a string associated with a key in the specified section of an initialization file.
        /// </summary>
        /// <param name="section">The name of the section in the initialization file.</param>
        /// <param name="key">The name of the key whose value is to be retrieved.</param>
        /// <param name="def">The default value to be returned in the event that the specified key cannot be found in the initialization file.</param>
        /// <param name="retVal">Return buffer that contains the key value associated with the key name.</param>
        /// <param name="size">Size, in characters, of the buffer pointed to by the retVal parameter.</param>
        /// <param name="filePath">Fully qualified path to the .ini file.</param>
        /// <returns>The return value is the number of characters copied to the buffer, 0 indicates failure</returns>
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "Since there's only one method we didn't create a NativeMethods class.")]
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
    }
}
