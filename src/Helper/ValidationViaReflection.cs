using System;
using System.IO;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace ElleLix.Historian.CloudConfigurator.Helper
{
    /// <summary>
    /// Provides helper for Validation of the input file.
    /// </summary>
    internal static class ValidationViaReflection
    {
        /// <summary>
        /// Validates excel spreadsheet.
        /// </summary>
        /// <param name="importerPath">Path of the importer.</param>
        /// <param name="excelPath">Path of the excel spreadsheet.</param>
        /// <param name="validationErrorMessage">Error message after validation.</param>
        /// <returns>Boolean value indicating success of the operation.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static bool ValidateExcelSpreadsheet(
            string importerPath, string excelPath, out string validationErrorMessage)
        {
            try
            {
                // Set first so the out parameter has a value even when an exception is thrown.
                validationErrorMessage = string.Empty;

                //// Load the DLL                
                var ass = Assembly.LoadFrom(importerPath);

                //// Get the type 
                var type = ass.GetType("ElleLix.Historian.InTouchTagImport.TransformXls.IDASXlsConfigurationReader");
                if (type == null)
                {
                    validationErrorMessage = "Unable to access class ElleLix.Historian.InTouchTagImport.TransformXls.IDASXlsConfigurationReader";
                    return false;
                }

                //// Fetch Validate method
                var method = type.GetMethod("Validate");
                if (method == null)
                {
                    validationErrorMessage = "Unable to access method Validate in class ElleLix.Historian.InTouchTagImport.TransformXls.IDASXlsConfigurationReader";
                    return false;
                }

                // Validate is called through reflection with an out string; the invoke writes that
                // out value back into this array slot, which is why it is read from parameters[1]
                // afterwards.
                var parameters = new object[] { excelPath, string.Empty };

                //// Invoke Validate method
                var success = method.Invoke(null, parameters);

                validationErrorMessage = (string)parameters[1];

                // The cast assumes Validate returns bool; any other return type throws and ends in
                // the catch.
                return (bool)success;
            }
            catch (Exception ex)
            {
                // Load, lookup and invoke failures all come back as a false result with the
                // exception text as the message.
                validationErrorMessage = ex.Message;
            }

            return false;
        }
    }
}
