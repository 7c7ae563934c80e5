namespace QuariDor.Domain.Judgement
{
    /// <summary>
    /// Describes how a measured value should be interpreted.
    /// Performance = higher is better (growth, margins, returns)
    /// Cost     = lower is better (price, expense, multiple)
    /// </summary>
    public enum JudgementKind
    {
        /// <summary>
        /// There is no zero member; a default JudgementKind is undefined and evaluates as
        /// Performance.
        /// </summary>
        Performance = 1,
        Cost = 2
    }
}
