/*
 * Orders strings so that embedded numbers compare by value, which puts "a2" before "a10". Compare
 * walks both strings in step and cuts each into the next run of digits or the next run of
 * non-digits, using InChunk. It compares each pair of runs and returns at the first difference.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace QuaraVel.Core.Entities
{
    public class NaturalComparator : IComparer<string>
    {
        /// <summary>
        /// True when ch is of the same kind, digit or non-digit, as otherCh, the first character of
        /// the run being built.
        /// </summary>
        private bool InChunk(char ch, char otherCh)
        {
            ChunkType type = ChunkType.Alphanumeric;

            if (char.IsDigit(otherCh))
            {
                type = ChunkType.Numeric;
            }

            if ((type == ChunkType.Alphanumeric && char.IsDigit(ch))
                || (type == ChunkType.Numeric && !char.IsDigit(ch)))
            {
                return false;
            }

            return true;
        }

        public int Compare(string x, string y)
        {
            string s1 = x;
            string s2 = y;

            // A null on either side compares equal to anything, including a non-null string.
            if (s1 == null || s2 == null)
            {
                return 0;
            }

            int thisMarker = 0;
            int thatMarker = 0;

            while ((thisMarker < s1.Length) || (thatMarker < s2.Length))
            {
                // When one string runs out first and all runs so far were equal, it sorts first,
                // so "a" comes before "a1".
                if (thisMarker >= s1.Length)
                {
                    return -1;
                }
                else if (thatMarker >= s2.Length)
                {
                    return 1;
                }
                char thisCh = s1[thisMarker];
                char thatCh = s2[thatMarker];

                StringBuilder thisChunk = new StringBuilder();
                StringBuilder thatChunk = new StringBuilder();

                // The first character always starts the run, and later ones join while they match
                // its kind.
                while ((thisMarker < s1.Length) && (thisChunk.Length == 0 || InChunk(thisCh, thisChunk[0])))
                {
                    thisChunk.Append(thisCh);
                    thisMarker++;

                    if (thisMarker < s1.Length)
                    {
                        thisCh = s1[thisMarker];
                    }
                }

                while ((thatMarker < s2.Length) && (thatChunk.Length == 0 || InChunk(thatCh, thatChunk[0])))
                {
                    thatChunk.Append(thatCh);
                    thatMarker++;

                    if (thatMarker < s2.Length)
                    {
                        thatCh = s2[thatMarker];
                    }
                }

                int result = 0;
                // If both chunks contain numeric characters, sort them numerically
                if (char.IsDigit(thisChunk[0]) && char.IsDigit(thatChunk[0]))
                {
                    int thisNumericChunk_;
                    // TryParse fails on runs beyond the int range, and those runs fall back to
                    // string comparison.
                    bool thisNumericChunkParsed = int.TryParse(thisChunk.ToString(), out thisNumericChunk_);
                    int thatNumericChunk_;
                    bool thatNumericChunkParsed = int.TryParse(thatChunk.ToString(), out thatNumericChunk_);
                    if (thisNumericChunkParsed && thatNumericChunkParsed)
                    {
                        // Equal values leave result at 0, so "a02b" and "a2b" compare equal and
                        // the loop moves on.
                        if (thisNumericChunk_ < thatNumericChunk_)
                        {
                            result = -1;
                        }

                        if (thisNumericChunk_ > thatNumericChunk_)
                        {
                            result = 1;
                        }
                    }
                    else
                    {
                        result = thisChunk.ToString().CompareTo(thatChunk.ToString());
                    }
                }
                else
                {
                    // Mixed or text runs use string.CompareTo, a culture-sensitive comparison
                    // under the current culture.
                    result = thisChunk.ToString().CompareTo(thatChunk.ToString());
                }

                if (result != 0)
                {
                    return result;
                }
            }

            return 0;
        }

        enum ChunkType {Alphanumeric, Numeric};
    }
}
