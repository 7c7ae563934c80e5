/*
 * Holds the decoded JSON and stored row index from one part.
 */
namespace QuariDor.Repositories.Persistence
{
    public sealed class StoredJudgementPayload
    {
        public string Json { get; set; }
        public int RowIndex { get; set; }
    }
}
