namespace ElleLix.Historian.CloudConfigurator.Services
{
    using System;
    using System.Configuration;
    using System.Net;
    using ElleLix.Diagnostics;

    /// <summary>
    /// Encapsulates behavior for simple diagnostics.
    /// </summary>
    public static class DiagnosticsService
    {

        /// <summary>
        /// Can access MELNOVO Insight.
        /// </summary>
        /// <returns>true if MELNOVO Insight can be accessed, otherwise false.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2234:PassSystemUriObjectsInsteadOfStrings", Justification = "This is temporary, should remove this method in next checkin ")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This is temporary, should remove this method in next checkin ")]
        public static bool CanAccessGalletoOnline()
        {

            try
            {
                Logger.LogTrace("Checking if MELNOVO Insight can be accessed.");
                // Only a 200 response counts; non-success statuses throw inside GetResponse and
                // return false. The response is disposed, so its connection goes back to the pool.
                using HttpWebResponse resp = (HttpWebResponse)WebRequest.Create(ConfigurationManager.AppSettings["DataSourceRegistrationUrl"]).GetResponse();
                Logger.LogTrace("Finished checking if MELNOVO Insight can be accessed. Status Code: " + resp.StatusCode);
                return resp.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                Logger.LogError("Error while checking if MELNOVO Insight can be accessed: " + e);
                return false;
            }
        }
    }
}
