/*
 * Base type holding a cutoff entry's color, plus a Poor entry that carries only a color and no
 * threshold.
 */
using Newtonsoft.Json;

namespace QuariDor.Domain.Judgement.CutoffEntry.General
{
    public abstract class BaseJudgementCutoffEntry
    {
        public uint Color { get; set; }
    }

    public class PoorJudgementCutoffEntry : BaseJudgementCutoffEntry
    {
        public PoorJudgementCutoffEntry(uint color)
        {
            this.Color = color;
        }
    }
}
