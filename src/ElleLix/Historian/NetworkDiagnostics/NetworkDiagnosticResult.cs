namespace ElleLix.Historian.NetworkDiagnostics
{
    /// <summary>
    /// The outcome of one network check.
    /// </summary>
    public class NetworkDiagnosticResult
    {
        public NetworkDiagnosticResult(bool succeeded, string errorMessage)
        {
            this.Succeeded = succeeded;
            this.ErrorMessage = errorMessage;
        }

        public bool Succeeded { get; private set; }

        /// <summary>
        /// Gets what was missing when the check failed; empty when it succeeded.
        /// </summary>
        public string ErrorMessage { get; private set; }
    }
}
