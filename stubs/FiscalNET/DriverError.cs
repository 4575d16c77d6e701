// Stand-in for FiscalNET.DriverError (the driver's error codes, not served by any registry).
namespace FiscalNET
{
    public enum DriverError
    {
        Ninguno = 0
    }
}
