/*
 * Loads a publisher-specific prerequisites plug-in named by the PublisherPrerequisite app setting.
 * It then asks that plug-in whether prerequisites are met or what a registration error code means,
 * and turns its answers into PublisherError models. The plug-in instance lives in the static
 * PublisherPrerequisites property and is shared by all three methods. Until that property is set,
 * ArePrerequisitesMeet reports success and GetPublisherEror returns null.
 */
namespace ElleLix.Historian.CloudConfigurator.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using ElleLix.Diagnostics;
    using ElleLix.Historian.CloudConfigurator.Models;

    /// <summary>
    /// PrerequisiteService
    /// </summary>
    internal static class PrerequisiteService
    {
        /// <summary>
        /// Gets or sets Publisher Prerequisites property.
        /// </summary>
        [Import(typeof(IPublisherContract))]
        public static IPublisherContract PublisherPrerequisites { get; set; }

        /// <summary>
        /// Loads Publisher Prerequisites Assembly
        /// </summary>
        /// <param name="pubError"> PublisherError Model</param>
        /// <returns>true if successful, otherwise false.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom", Justification = "Reviewed by JaneD")]
        internal static bool LoadPrerequisitesAssembly(out PublisherError pubError)
        {
            pubError = null;
            try
            {
                // Once an instance is present, the assembly is not loaded again and the existing
                // instance is reused.
                if (PublisherPrerequisites != null)
                {
                    return true;
                }

                string preRequisiteAssembly = ConfigurationManager.AppSettings["PublisherPrerequisite"];
                // With no plug-in configured, this returns false and leaves pubError null. A load
                // failure returns false with pubError set, so callers can tell the two cases
                // apart.
                if (string.IsNullOrWhiteSpace(preRequisiteAssembly))
                {
                    return false;
                }

                // The setting is used as a file path. LoadFrom or GetTypes throws when the file or
                // any of its types can't be loaded, and control then goes to the catch.
                var assemblyTypes = Assembly.LoadFrom(preRequisiteAssembly).GetTypes();

                // Creates the instance of class if it implements the interface IPublisherContract
                var validclass = assemblyTypes.Where(type => type.IsClass && type.GetInterface(nameof(IPublisherContract)) != null);
                // Takes the first class that implements an interface named IPublisherContract; the
                // match is by name. With no such class, First throws. CreateInstance needs a
                // public parameterless constructor.
                PublisherPrerequisites = (IPublisherContract)Activator.CreateInstance(validclass.First());
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.Message);
                if (ex.InnerException != null)
                {
                    Logger.LogError(ex.InnerException.Message);
                }

                // Every load failure gives the same resource-based error with no actions. The
                // exception text goes only to the log.
                pubError = new PublisherError
                {
                    ErrorTitle = Resource.ErrorWhenLoadingPreReqAssemblyTitle,
                    ErrorMessage = Resource.ErrorWhenLoadingPreReqAssembly,
                    ErrorActions = null
                };

                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks whether Prerequisites are meet
        /// </summary>
        /// <param name="publisherData"> The publisher Data </param>
        /// <param name="pubError"> PublisherError Model</param>
        /// <returns>true if Prerequisites are meet, otherwise false.</returns>
        internal static bool ArePrerequisitesMeet(object publisherData, out PublisherError pubError)
        {
            pubError = null;
            // With no plug-in loaded there is nothing to check, so prerequisites count as met.
            if (PublisherPrerequisites == null)
            {
                return true;
            }

            // The data is stored on the shared instance before the check, because
            // ArePrerequisitesMeet takes no arguments. The data stays on the instance after this
            // call.
            PublisherPrerequisites.PublisherData = publisherData;

            if (!PublisherPrerequisites.ArePrerequisitesMeet())
            {
                // The title and message are read from the plug-in after its check, so they
                // describe this failure.
                pubError = new PublisherError
                {
                    ErrorTitle = PublisherPrerequisites.ErrorMessageTitle,
                    ErrorMessage = PublisherPrerequisites.ErrorMessage,
                    ErrorActions = null
                };

                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the publisher eror.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <returns>The Publishr error</returns>
        internal static PublisherError GetPublisherEror(int errorCode)
        {
            if (PublisherPrerequisites == null)
            {
                return null;
            }

            // The plug-in sets its ErrorMessageTitle and ErrorMessage from the code, and they are
            // read right after. This call must therefore come before the reads below.
            PublisherPrerequisites.SetErrorMessageBasedOnCode(errorCode);

            return new PublisherError
            {
                ErrorTitle = PublisherPrerequisites.ErrorMessageTitle,
                ErrorMessage = PublisherPrerequisites.ErrorMessage,
                ErrorActions = null
            };
        }
    }
}
