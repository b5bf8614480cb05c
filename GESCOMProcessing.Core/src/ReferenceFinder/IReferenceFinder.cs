/*
 * Looks up a match in text or one file page, returning untyped results.
 */
namespace GESCOMProcessing.Core.ReferenceFinder
{
    public interface IReferenceFinder
    {
        object FindReferences(string text);
        object FindReferences(string filePath, int pageNbr);
    }
}
