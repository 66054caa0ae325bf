/*
 * Scores how closely a query fits somewhere inside a source string, using an optimal string
 * alignment distance in which source characters before and after the matched span cost nothing, so
 * 0 means the query appears intact. Unless the match is case-sensitive, both strings are first
 * lowercased into reusable buffers. A table is then filled one source character at a time, keeping
 * only three rows.
 */
using System;

namespace QFSW.QC.Utilities
{
    public class OptimalStringAlignmentMatcher
    {
        /// <summary>
        /// Rows rotate on each source character: index 0 is the row being filled, 1 holds the
        /// previous character's row, and 2 the row before that, which transposition reads.
        /// </summary>
        private int[][] _dp = new int[3][];

        /// <summary>
        /// Buffers only grow and are reused across calls, so only the first source.Length entries
        /// belong to the current call.
        /// </summary>
        private char[] _sourceBuffer;
        private char[] _queryBuffer;

        public int Match(string source, string query, bool caseSensitive)
        {
            if (_sourceBuffer == null || _sourceBuffer.Length < source.Length)
            {
                _sourceBuffer = new char[source.Length];
            }
            for (int i = 0; i < source.Length; i++)
            {
                _sourceBuffer[i] = caseSensitive ? source[i] : char.ToLower(source[i]);
            }

            if (_queryBuffer == null || _queryBuffer.Length < query.Length)
            {
                _queryBuffer = new char[query.Length];
            }
            for (int i = 0; i < query.Length; i++)
            {
                _queryBuffer[i] = caseSensitive ? query[i] : char.ToLower(query[i]);
            }

            // Initialise DP Memory
            for (int i = 0; i < _dp.Length; i++)
            {
                if (_dp[i] == null || _dp[i].Length < query.Length + 1)
                {
                    _dp[i] = new int[query.Length + 1];
                }
            }

            // Set base case for every query character being removed from an empty source
            for (int k = 0; k <= query.Length; k++)
            {
                // For an empty source prefix, matching k query characters costs k insertions.
                _dp[0][k] = k;
            }

            // DP over source from query (top to bottom)
            for (int i = 1; i <= source.Length; i++)
            {
                // Perform DP to fill the new row
                int[] t = _dp[2];
                _dp[2] = _dp[1];
                _dp[1] = _dp[0];
                _dp[0] = t;

                // Leading source characters are skipped at no cost, so a match may start anywhere
                // in the source.
                _dp[0][0] = 0;
                for (int k = 1; k <= query.Length; k++)
                {
                    int minCost = int.MaxValue;

                    // Substitution
                    if (_sourceBuffer[i-1] == _queryBuffer[k-1])
                    {
                        minCost = Math.Min(minCost, _dp[1][k - 1]);
                    }

                    // Deletion
                    if (k == query.Length)
                    {
                        // Once the whole query is matched, trailing source characters are free;
                        // for source "abc" and query "b" this yields 0.
                        minCost = Math.Min(minCost, _dp[1][k]);
                    }
                    else
                    {
                        minCost = Math.Min(minCost, _dp[1][k] + 1);
                    }

                    // Insertion
                    minCost = Math.Min(minCost, _dp[0][k - 1] + 1);

                    // Normal Deletion
                    minCost = Math.Min(minCost, _dp[1][k - 1] + 1);

                    // Transposition
                    if (i > 1 && k > 1 && _sourceBuffer[i-1] == _queryBuffer[k-2] && _sourceBuffer[i-2] == _queryBuffer[k-1])
                    {
                        minCost = Math.Min(minCost, _dp[2][k - 2] + 1);
                    }

                    _dp[0][k] = minCost;
                }
            }

            // An empty source returns query.Length and an empty query returns 0.
            return _dp[0][query.Length];
        }
    }
}
