// Empty namespaces that OMSLicenseV2.cs imports; it uses no type of either.
// They live here, not in 005, so that 005's own "Logging." still resolves to Alvotor.Logging.
namespace Alvotor.Utilities.Logging { }
namespace Alvotor.Utilities.Windows { }
