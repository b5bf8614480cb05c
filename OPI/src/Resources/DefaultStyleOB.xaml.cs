namespace OPI.Resources
{
    /// <summary>
    /// Shared styles and icons, merged by ActivationAPI's licence screen.
    /// </summary>
    public partial class DefaultStyleOB
    {
        public DefaultStyleOB()
        {
            InitializeComponent();
        }
    }
}
