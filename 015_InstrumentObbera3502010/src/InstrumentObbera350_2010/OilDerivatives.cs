/// <summary>Oil derivative found in the smoke test (byte in the instrument's smoke/oil record).</summary>
public enum OilDerivatives : byte
{
    No = 0,
    Yes = 1,
    /// <summary>
    /// A separate value, so an untested sample is not recorded as No.
    /// </summary>
    NotTested = 2,
}
