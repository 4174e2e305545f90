/*
 * Appends a comment to a separator-delimited comment unless it is already one of its entries,
 * treating null as empty and ignoring a blank new comment.
 */
using System;
using System.Linq;

namespace QuaraVel.Application.Services
{
    public static class BomHelper
    {
        public static string CombineComments(string existedComment, string newComment, string separator)
        {
            var resultComment = existedComment != null ? string.Copy(existedComment) : string.Empty;
            var commentToCombine = newComment != null ? string.Copy(newComment) : string.Empty;

            if (string.IsNullOrWhiteSpace(commentToCombine))
            {
                return resultComment;
            }

            if (string.IsNullOrWhiteSpace(resultComment))
            {
                return commentToCombine;
            }

            // Example with separator ";": "A;B" plus "B" stays "A;B", while "A;B" plus "C" gives
            // "A;B;C". Entries are compared exactly and are not trimmed.
            if (!resultComment.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries).Contains(commentToCombine))
            {
                resultComment += separator + commentToCombine;
            }

            return resultComment;
        }
    }
}
