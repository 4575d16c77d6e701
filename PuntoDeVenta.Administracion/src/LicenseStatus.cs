/// <summary>
/// What LicenseManager.ValidateLicense finds for this installation.
/// </summary>
public enum LicenseStatus
{
    Valid,
    Invalid,
    Pending,
    Blocked,
    Error,
    NotInstalled,
    Demo
}
