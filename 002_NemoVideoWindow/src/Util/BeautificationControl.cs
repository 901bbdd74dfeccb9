/*
 * Declares the numeric choices for beauty effects and colour filters, with BeautyNone and
 * FilterNone at 0 as the default.
 */
using NemoSDK;

namespace NemoVideoWindow.Util
{
    public enum BeautyEffectType
    {
        BeautyNone = 0,
        /// <summary>
        /// Smooth, Whiten and Blush take 1, 2 and 3 implicitly, so inserting a member shifts every
        /// later number.
        /// </summary>
        Smooth,
        Whiten,
        Blush
    }

    public enum FilterEffectType
    {
        FilterNone = 0,
        Concise = 1,
        Natural = 2,
        Exquisite = 3,
        Peaceful = 4,
        Soft = 5,
        LightLuxury = 6,
        Youth = 7,
        Rain = 8,
        Campus = 9,
        Warmth = 10,
        Refreshing = 11,
        Galaxy = 12,
        Pure = 13,
        Dawn = 14,
        Dream = 15,
        Highlight = 16,
        Elegant = 17,
        Nostalgia = 18,
        Dark = 19,
        Retro = 20
    }
}
