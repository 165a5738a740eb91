namespace RalreNor
{
    /// <summary>
    /// Model codes that devices report; the dialog shows a name without its "_DEVICE_TYPE_" prefix.
    /// </summary>
    public enum MELDAREL_Device_Types : int
    {
        _DEVICE_TYPE_DX100 = 1,
        _DEVICE_TYPE_DX200 = 2,
    }
}
