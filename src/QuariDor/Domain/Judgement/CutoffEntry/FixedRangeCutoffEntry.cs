using QuariDor.Domain.Judgement.CutoffEntry.General;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace QuariDor.Domain.Judgement.CutoffEntry
{
    /// <summary>
    /// A band's list of accepted words, stored trimmed and lower-cased so matching ignores case and
    /// outer spaces.
    /// </summary>
    public class FixedRangeCutoffEntry : BaseJudgementCutoffEntry
    {
        // not json serialized to keep this away from the user editor
        private List<string> _values = new List<string>();

        // read-only public view; json serialization goes through ValuesForJson
        [JsonIgnore]
        public IReadOnlyList<string> Values => _values;

        // not exclusive to json constructor, but used by json deserializeer.
        [JsonConstructor]
        private FixedRangeCutoffEntry()
        {
            // intentionally left blank
        }
        /// <summary>
        /// "Yes, Y , ,no" stores ["yes", "y", "no"]; empty pieces are dropped.
        /// </summary>
        public FixedRangeCutoffEntry(string strValues, uint color)
        {
            this.Color = color;
            ParseValues(strValues);
            
        }

        // Private, but JSON-visible:
        [JsonProperty("Values", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private List<string> ValuesForJson
        {
            get => _values;
            set
            {
                // Deserialized lists get the same normalisation as parsed strings, so both paths
                // store identical forms.
                _values.Clear();

                if (value == null)
                    return;

                for (int i = 0; i < value.Count; i++)
                {
                    string raw = value[i];
                    if (!string.IsNullOrWhiteSpace(raw))
                        _values.Add(raw.Trim().ToLowerInvariant());
                }
            }
        }

        private void ParseValues(string strValues)
        {
            _values.Clear();

            if (string.IsNullOrWhiteSpace(strValues))
                return;

            // Split into tokens
            string[] parts = strValues.Split(',');

            foreach (string part in parts)
            {
                // Inner spaces are kept: "a b" stays "a b" and matches only that exact phrase.
                string trimmed = part?.Trim();
                if (!string.IsNullOrEmpty(trimmed))
                    _values.Add(trimmed.ToLowerInvariant());
            }
        }

        public bool SmartContainsCheck(string input)
        {
            // An entry with no words never matches, so its band can only be reached via another
            // entry.
            if (_values.Count == 0 || string.IsNullOrEmpty(input))
                return false;

            // Only trim at the outer edges of input
            input = input.Trim();
            if (input.Length == 0)
                return false;

            // Normalize case
            input = input.ToLowerInvariant();

            for (int i = 0; i < _values.Count; i++)
            {
                // Both sides are already lower-cased; the ordinal-ignore-case comparison also
                // holds for values added some other way.
                if (string.Equals(_values[i], input, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }
    }
}
