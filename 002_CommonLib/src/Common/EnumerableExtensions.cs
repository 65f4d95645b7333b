/*
 * Projects a sequence lazily, passing each projection the current item, the item before it and a
 * flag that is true only for the first item.
 */
using System;
using System.Collections.Generic;

namespace CommonLib.Common
{

    public static class EnumerableExtensions
    {
        /// <summary>
        /// https://stackoverflow.com/questions/22296937/linq-select-with-next-and-previous-items
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="source"></param>
        /// <param name="projection"></param>
        /// <returns></returns>
        public static IEnumerable<TResult> SelectWithPrev<TSource, TResult>
            (this IEnumerable<TSource> source, Func<TSource, TSource, bool, TResult> projection)
        {
            using (var iterator = source.GetEnumerator())
            {
                var isFirst = true;
                // For the first item previous is still default(TSource), null or zero, so the
                // isFirst flag is the dependable way to spot that call.
                TSource previous = default(TSource);

                while (iterator.MoveNext())
                {
                    yield return projection(iterator.Current, previous, isFirst);
                    isFirst = false;
                    // Updated after the yield, so the next projection sees this item; for 1,2,3
                    // the calls are (1,0,true), (2,1,false), (3,2,false).
                    previous = iterator.Current;
                }
            }
        }
    }
}
