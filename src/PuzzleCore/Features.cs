/*
 * Holds dynamic feature groups, starting empty and excluded from serialization.
 */
namespace PuzzleCore
{
    using System;

    [Serializable]
    public class Features
    {
        [NonSerialized]
        public readonly DynamicFeatureGroup[] dynamicFeatures;

        public Features()
        {
            dynamicFeatures = new DynamicFeatureGroup[0];
        }
    }
}
