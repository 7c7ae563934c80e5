/*
 * Bands a judgement assigns; Empty means blank input, None no match.
 */
namespace QuariDor.Domain.Judgement
{
    public enum Band
    {
        None = 0,

        Poor = 1,

        Weak = 2,

        Good = 3,

        Great = 4,

        Empty = 5
    }
}
