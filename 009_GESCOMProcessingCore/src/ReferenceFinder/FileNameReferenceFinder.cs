namespace GESCOMProcessing.Core.ReferenceFinder
{
    partial class FileNameReferenceFinder : IReferenceFinder
    {
    }
}
