/*
 * Checks an XML import file against an XSD schema and builds one error message for the user.
 * ValidateXmlImport checks that both files exist, then the extension and the root namespace, and
 * then runs schema validation, which calls XmlImportValidationEventHandler for each warning or
 * error. The handler records failing tags in errorTags together with the line of their first
 * error. The finally block turns a recorded entry into the message. Every failure path ends in
 * PublishErrorMessage, which overwrites ErrorMessage, and success is decided only by whether
 * ErrorMessage is empty afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ElleLix.Diagnostics;
using ElleLix.Historian.CloudConfigurator.Properties;

namespace ElleLix.Historian.CloudConfigurator.Helper
{
    /// <summary>
    /// XML validation helper
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "XML", Justification = "Reviewed")]
    public class XMLValidator
    {
        private string xmlFile;
        private string xsdFile;
        /// <summary>
        /// Maps a tag name or element name to the line number of its first schema error; it is
        /// filled only by the event handler.
        /// </summary>
        private Dictionary<string, int> errorTags = new Dictionary<string, int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="XMLValidator" /> class.
        /// </summary>
        /// <param name="xmlFileName">Name of the XML file.</param>
        /// <param name="xsdFileName">Name of the XSD file.</param>
        public XMLValidator(string xmlFileName, string xsdFileName)
        {
            this.xmlFile = xmlFileName;
            this.xsdFile = xsdFileName;
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Validates the XML import.
        /// </summary>
        /// <returns>True if the validation passes</returns>
        public bool ValidateXmlImport()
        {
            bool success = false;
            Application.Current.Properties.Remove("Error");

            if (!File.Exists(this.xmlFile))
            {
                Logger.LogWarning(string.Format(CultureInfo.CurrentCulture, Resources.InvalidFilePathSpecified, this.xmlFile));
                PublishErrorMessage(1, "XML " + Resources.FileNotAvailable);
                return success;
            }

            if (!File.Exists(this.xsdFile))
            {
                Logger.LogWarning(string.Format(CultureInfo.CurrentCulture, Resources.InvalidFilePathSpecified, this.xsdFile));
                PublishErrorMessage(1, "XSD " + Resources.FileNotAvailable);
                return success;
            }

            // A wrong extension does not stop validation. The message it sets stays unless a later
            // failure replaces it, so an otherwise valid file without the .xml extension still
            // fails.
            if (!Path.GetExtension(this.xmlFile).Equals(".xml", StringComparison.CurrentCultureIgnoreCase))
            {
                PublishErrorMessage(1, Resources.FileNotSupported);
            }

            try
            {
                // Line info is kept so that schema errors carry line numbers for errorTags and
                // PublishErrorMessage.
                var xmlInfo = XDocument.Load(this.xmlFile, LoadOptions.SetLineInfo);
                // The root namespace is compared case-insensitively, and schema validation runs
                // only when it matches.
                if (xmlInfo.Root.Name.NamespaceName.Equals(Resources.XmlNamespace, StringComparison.CurrentCultureIgnoreCase))
                {
                    var schemaSet = new XmlSchemaSet();
                    schemaSet.Add(Resources.XmlNamespace, this.xsdFile);
                    // Because a handler is supplied, validation problems are passed to the handler
                    // instead of being thrown.
                    xmlInfo.Validate(schemaSet, this.XmlImportValidationEventHandler);
                }
                else
                {
                    PublishErrorMessage(1, "Expected Namespace: " + Resources.XmlNamespace);
                }
            }
            catch (XmlException ex)
            {
                Logger.LogWarning(string.Format(CultureInfo.CurrentCulture, Resources.XmlValidationError, this.xmlFile, ex.Message));
                // Malformed XML gives no message text, so PublishErrorMessage quotes the offending
                // line from the file.
                PublishErrorMessage(ex.LineNumber);
            }
            catch (IOException ex)
            {
                Logger.LogWarning(string.Format(CultureInfo.CurrentCulture, Resources.XmlValidationError, this.xmlFile, ex.Message));
                PublishErrorMessage(1, "File can't be accessed.");
            }
            finally
            {
                // Runs even after an exception. Schema errors are reported with the line stored
                // for the first dictionary entry, and the log shows the count and at most five
                // keys.
                if (this.errorTags.Count > 0)
                {
                    Logger.LogWarning(string.Format(CultureInfo.CurrentCulture, "Error occured when validating the xml import in '{0}' Tags:{1}...", this.errorTags.Count, string.Join(",", this.errorTags.Keys.Take(5))));
                    PublishErrorMessage(this.errorTags.First().Value);
                }

                // Any path that set ErrorMessage, including the extension check, makes the result
                // false.
                success = string.IsNullOrEmpty(this.ErrorMessage);
            }

            return success;
        }

        /// <summary>
        /// Applications the validation event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ValidationEventArgs" /> instance containing the event data.</param>
        private void XmlImportValidationEventHandler(object sender, ValidationEventArgs e)
        {
            // Logging the warning message
            if (e.Severity == XmlSeverityType.Warning)
            {
                // Warnings are logged only; they never add to errorTags or affect success.
                Logger.LogWarning(string.Format(CultureInfo.CurrentCulture, "Ignoring warning that occured when validating the xml import '{0}': {1}", this.xmlFile, e.Message));
                return;
            }

            // Collecting error messages
            if (e.Severity == XmlSeverityType.Error)
            {
                var errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.XmlValidationError, this.xmlFile, e.Message);

                XElement xmlNode = null;
                XElement parentNode = null;
                XElement tagNameNode = null;

                if (sender is XObject)
                {
                    // An attribute's error is reported on the element that holds it.
                    xmlNode = sender as XElement ?? ((XObject)sender).Parent;
                    // An element named Tag is itself the tag container; otherwise its parent is
                    // taken as the container.
                    if (xmlNode.Name.LocalName.Equals("Tag", StringComparison.CurrentCultureIgnoreCase))
                    {
                        parentNode = xmlNode;
                    }
                    else
                    {
                        parentNode = xmlNode.Parent;
                    }

                    if (parentNode != null)
                    {
                        tagNameNode = parentNode.Element(XNamespace.Get(Resources.XmlNamespace) + "tagName");

                        if (tagNameNode != null)
                        {
                            string currentTag = string.IsNullOrWhiteSpace(tagNameNode.Value) ? tagNameNode.Name.LocalName : tagNameNode.Value;

                            // Later errors on the same key keep the first line number.
                            if (!this.errorTags.ContainsKey(currentTag))
                            {
                                this.errorTags.Add(currentTag, e.Exception.LineNumber);
                            }

                            errorMessage = errorMessage + "TagName:" + currentTag;
                        }
                        else
                        {
                            // Without a tagName child, the container element's local name becomes
                            // the key.
                            if (!this.errorTags.ContainsKey(parentNode.Name.LocalName))
                            {
                                this.errorTags.Add(parentNode.Name.LocalName, e.Exception.LineNumber);
                            }

                            errorMessage = errorMessage + "XML Node:" + parentNode.Name.LocalName;
                        }
                    }
                    else
                    {
                        if (!this.errorTags.ContainsKey(xmlNode.Name.LocalName))
                        {
                            this.errorTags.Add(xmlNode.Name.LocalName, e.Exception.LineNumber);
                        }

                        errorMessage = errorMessage + "XML Node:" + xmlNode.Name.LocalName;
                    }
                }

                // Errors whose sender is not an XObject are only logged, so they never reach
                // errorTags.
                Logger.LogTrace(errorMessage);
            }
        }

        /// <summary>
        /// Publishes the error message.
        /// </summary>
        /// <param name="lineNumber">The line number.</param>
        /// <param name="error">The error.</param>
        private void PublishErrorMessage(int lineNumber, string error = null)
        {
            // Get the error from the line number only if there was no useful error message already provided.
            if (string.IsNullOrEmpty(error))
            {
                error = File.ReadAllLines(this.xmlFile)[lineNumber > 0 ? (lineNumber - 1) : 0].Trim();
            }

            // Literal \n sequences in the resource text become real newlines, and each call
            // replaces any earlier message.
            this.ErrorMessage = string.Format(CultureInfo.CurrentCulture, Resources.InvalidXmlFile, lineNumber, this.xmlFile, error).Replace("\\n", Environment.NewLine);
        }
    }
}
