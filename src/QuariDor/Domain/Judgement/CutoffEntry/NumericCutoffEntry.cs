using QuariDor.Domain.Judgement.CutoffEntry.General;

using Newtonsoft.Json;

using System;

namespace QuariDor.Domain.Judgement.CutoffEntry
{
    /// <summary>
    /// A band threshold; whether it is a lower or upper bound depends on the request's kind.
    /// </summary>
    public class NumericCutoffEntry : BaseJudgementCutoffEntry
    {
        public double CutoffValue { get; set; }

        // not exclusive to json constructor, but used by json deserializeer.
        [JsonConstructor]
        private NumericCutoffEntry()
        {
            // intentionally left blank
        }
        /// <summary>
        /// The colour is stored as given; GetColor returns it without conversion.
        /// </summary>
        public NumericCutoffEntry(Double cutoffValue, uint color)
        {
            this.CutoffValue = cutoffValue;
            this.Color = color;
        }
    }
}
