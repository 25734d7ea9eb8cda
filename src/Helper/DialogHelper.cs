using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Windows;
using ElleLix.Historian.CloudConfigurator.Properties;
using Microsoft.Win32;

namespace ElleLix.Historian.CloudConfigurator.Helper
{
    /// <summary>
    /// Provides helper for dialog control.
    /// </summary>
    internal static class DialogHelper
    {
        /// <summary>
        /// Method to invoke open file dialog.
        /// </summary>
        /// <param name="error">Stores error message.</param>
        /// <returns>True if successfully selected.</returns>
        internal static bool OpenFileDialog(out Models.PublisherError error)
        {
            // The error stays null when the dialog is cancelled, so callers can tell a cancel from
            // a failed check by testing it.
            error = null;

            // Removes existing file path
            Application.Current.Properties.Remove("ImportFilePath");

            var ofd = new OpenFileDialog
            {
                Multiselect = false,
                Filter = "Excel files (*.xls*)|*.xls*|All files (*.*)|*.*",
                Title = "MELNOVO Insight Publisher: Select configuration to publish",
                InitialDirectory = Application.Current.Properties.Contains("ImportDirPath")
                            ? Application.Current.Properties["ImportDirPath"].ToString()
                            : Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            };

            if (ofd.ShowDialog() != true)
            {
                return false;
            }

            // The folder is remembered before validation, so the next dialog reopens there even
            // when this file is rejected.
            Application.Current.Properties["ImportDirPath"] = Path.GetDirectoryName(ofd.FileName);

            // Use the appropriate validator based on the file type
            var fileExtension = Path.GetExtension(ofd.FileName);

            var errorMessage = string.Empty;
            if (fileExtension.StartsWith(".xls", StringComparison.OrdinalIgnoreCase))
            {
                // The importer assembly path comes from the PublisherProcess app setting and is
                // loaded by reflection to run its own spreadsheet check.
                if (!ValidationViaReflection.ValidateExcelSpreadsheet(
                    ConfigurationManager.AppSettings["PublisherProcess"], ofd.FileName, out errorMessage))
                {
                    error = new Models.PublisherError
                    {
                        ErrorTitle = Resources.InvalidExcelFileTitle,
                        ErrorMessage = string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.InvalidExcelFile,
                            ofd.FileName,
                            errorMessage).Replace("\\n", Environment.NewLine)
                    };

                    return false;
                }
            }
            else
            {
                // Every extension other than the dialog's Excel ones (.xls*), including anything
                // picked under "All files", goes to the XML validator.
                var validator = new XMLValidator(ofd.FileName, (string)Application.Current.Properties["XmlImportXsdPath"]);
                if (!validator.ValidateXmlImport())
                {
                    error = new Models.PublisherError
                    {
                        ErrorTitle = Resources.InvalidXmlFileTitle,
                        ErrorMessage = validator.ErrorMessage
                    };

                    return false;
                }
            }

            // Store the set values in properties that can be retrieved easily
            Application.Current.Properties["ImportFilePath"] = ofd.FileName;

            // ImportFilePath is set only after the file passes, so a rejected or cancelled pick
            // leaves it absent.
            return true;
        }

        /// <summary>
        /// Method to open explorer at the selected file location.
        /// </summary>
        internal static void OpenExplorerToLocation()
        {
            // open explorer at the location where the registration file exists.
            // Since /select switch is not used here, it opens the folder as it is and not select the selected file.
            var folderPath = (string)Application.Current.Properties["RegistrationFile"];
            // With no RegistrationFile property set, Explorer opens the user's Documents folder
            // instead.
            System.Diagnostics.Process.Start(string.IsNullOrEmpty(folderPath)
                ? Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                : Path.GetDirectoryName(folderPath));
        }
    }
}
