namespace OPI
{
    /// <summary>
    /// Named only as a log source (EmailNotificationManager.init); no member is used.
    /// </summary>
    public class ProxyManager
    {
    }
}
