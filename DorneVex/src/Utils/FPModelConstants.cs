namespace DorneVex.Utils;

public static class FPModelConstants
{
    /// <summary>
    /// The vendors an add-in is built for; the name is kept in <see cref="StaticInit.CurrentVendor"/>.
    /// </summary>
    public enum VendorNames
    {
        ElroRia,
        Fenestra,
        Teldevex,
        GUARDIAN
    }
}
