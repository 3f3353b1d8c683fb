/*
 * Option enums for fuzzy string comparison: which distance or similarity measures to use, and how
 * strict the match should be.
 */
using UnityEngine;

namespace FuzzyString
{
        public enum FuzzyStringComparisonOptions
        {
                UseHammingDistance,
                UseJaccardDistance,
                UseJaroDistance,
                UseJaroWinklerDistance,
                UseLevenshteinDistance,
                UseLongestCommonSubsequence,
                UseLongestCommonSubstring,
                UseNormalizedLevenshteinDistance,
                UseOverlapCoefficient,
                UseRatcliffObershelpSimilarity,
                UseSorensenDiceDistance,
                UseTanimotoCoefficient,
                /// <summary>
                /// Unlike the members above it, this one names a comparison setting rather than a
                /// distance or similarity measure.
                /// </summary>
                CaseSensitive
        }

        public enum FuzzyStringComparisonTolerance
        {
                Strong,
                Normal,
                Weak,
                Manual
        }

}
