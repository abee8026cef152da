using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CreateFilledRegionFromSurface_2018.Utils.Extensions
{
   /// <summary>
   /// Provides extension methods for the <see cref="IEnumerable{T}" /> type.
   /// </summary>
   public static class EnumerableExtensions
   {
      /// <summary>
      /// Checks to see whether a sequence of items contains any elements.
      /// </summary>
      /// <typeparam name="T">The type of the source data.</typeparam>
      /// <param name="values">The values to check.</param>
      /// <returns>True if the specified enumerable does not contain any elements, otherwise false.</returns>
      /// <exception cref="ArgumentNullException">
      ///    <paramref name="values" /> is <see langword="null" />.
      /// </exception>
      [DebuggerStepThrough]
      public static bool IsEmpty<T>(this IEnumerable<T> values)
      {
         // Enumerates at most one element, so it is cheap on lazy sequences, but a one-shot
         // sequence loses that element.
         return !values.Any();
      }

      /// <summary>
      /// Checks to see whether a sequence of items contains any elements which match the
      /// specified predicate.
      /// </summary>
      /// <typeparam name="T">The type of the source data.</typeparam>
      /// <param name="value">The value to check.</param>
      /// <param name="predicate">A function to test each element for a condition.</param>
      /// <returns>True if the specified enumerable does not contain any elements, otherwise false.</returns>
      /// <exception cref="ArgumentNullException">
      ///    <paramref name="value" /> is <see langword="null" />.
      /// </exception>
      [DebuggerStepThrough]
      public static bool IsEmpty<T>(
         this IEnumerable<T> value,
         Func<T, bool> predicate)
      {
         // Returns true when no element satisfies the predicate, including an empty sequence; it
         // stops at the first match.
         return !value.Any(predicate);
      }
   }
}
