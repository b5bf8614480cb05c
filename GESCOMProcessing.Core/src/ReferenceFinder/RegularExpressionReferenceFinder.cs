namespace GESCOMProcessing.Core.ReferenceFinder
{
    /// <summary>
    /// No processor creates this finder and nothing tells what it matches: the interface members
    /// are there so the class compiles, and refuse to be used.
    /// </summary>
    partial class RegularExpressionReferenceFinder : IReferenceFinder
    {
        object IReferenceFinder.FindReferences(string text) => throw new System.NotSupportedException();

        object IReferenceFinder.FindReferences(string filePath, int pageNbr) => throw new System.NotSupportedException();
    }
}
