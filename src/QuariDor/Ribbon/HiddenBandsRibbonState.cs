using System.Collections.Generic;
using QuariDor.Domain.Judgement;

namespace QuariDor.Ribbon
{
    /// <summary>
    /// Holds which bands the ribbon toggles mark as hidden; a band is either in the set or not, so
    /// pressing twice keeps one entry.
    /// </summary>
    public sealed class HiddenBandsRibbonState
    {
        private readonly HashSet<Band> _hiddenBands = new HashSet<Band>();

        public void SetPressed(Band band, bool pressed)
        {   
            if (pressed)
                _hiddenBands.Add(band);
            else
                _hiddenBands.Remove(band);
        }

        public bool IsPressed(Band band)
        {
            return _hiddenBands.Contains(band);
        }

        /// <summary>
        /// Returns the bands that should be hidden, based on the toggles.
        /// </summary>
        public HashSet<Band> GetBandsToHide()
        {
            // Returns a copy so callers can change the result without altering the toggle state.
            return new HashSet<Band>(_hiddenBands);
        }

        /// <summary>
        /// Clears all toggles (used when QuariDor are removed from the workbook).
        /// </summary>
        public void Clear()
        {
            _hiddenBands.Clear();
        }

        /// <summary>
        /// Replaces the current toggle set with the given bands.
        /// </summary>
        public void ReplaceWith(IEnumerable<Band> bands)
        {
            // Clearing first means a null or empty input leaves no band hidden.
            _hiddenBands.Clear();

            if (bands == null)
                return;

            // Duplicates collapse because the backing store is a set.
            foreach (var band in bands)
            {
                // Never store Band.None as a hidden band
                if (band != Band.None)
                    _hiddenBands.Add(band);
            }
        }
    }
}
