namespace ActivationAPI
{
    /// <summary>
    /// Licence gate of the programs: true only once ActivationManager found a full or trial licence.
    /// </summary>
    public static class Security
    {
        public static bool IsProductActivated()
        {
            return ActivationManager.isProductActif || ActivationManager.isProductDemo;
        }
    }
}
