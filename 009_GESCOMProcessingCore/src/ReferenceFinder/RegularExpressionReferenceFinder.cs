namespace GESCOMProcessing.Core.ReferenceFinder
{
    partial class RegularExpressionReferenceFinder : IReferenceFinder
    {
    }
}
