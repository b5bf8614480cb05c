namespace ActivationAPI
{
    // Per-product licence hooks run by ActivationManager.productValid/productDemo/productInvalid.
    // The products ZalriRo, RalroNix, OBSL, OfficeManager, CytenorInot and PRIVELIA are not part of
    // this repository: their hooks have nothing to check here.

    public static class DedicatedOBSL_ZalriRo_RalroNix
    {
        public static void checkNbrUsers() { }
    }

    public static class DedicatedOfficeManager
    {
        public static void checkNbrMoisAssistance() { }
    }

    public static class DedicatedCytenorInot
    {
        public static void ResetLicenseParameters() { }
    }

    public static class DedicatedPRIVELIA
    {
        public static void ResetLicenseParameters() { }
    }

    /// <summary>The ERP Manager product (Sage Ligne 100).</summary>
    public static class DedicatedGescom100
    {
        /// <summary>Set by a host running the Sage set-up wizard: activation then returns to its "Wizard" page.</summary>
        public static bool SageWizard;

        /// <summary>This product keeps no licence-bound parameters in this repository.</summary>
        public static void ResetLicenseParameters() { }
    }
}
