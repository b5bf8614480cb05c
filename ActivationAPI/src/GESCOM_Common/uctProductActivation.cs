namespace GESCOM_Common
{
    /// <summary>
    /// Product activation page of the host UI (not in this repository); uctActivateLicence only
    /// declares a field of this type.
    /// </summary>
    public class uctProductActivation
    {
    }
}
