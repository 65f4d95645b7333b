/*
 * Extension helpers that flatten an exception tree into its messages, read a value's Description
 * attribute and replace a single character in a string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CommonLib.Common
{
    public static class Extenstions
    {
        public static string GetAllErrorMessages(this Exception exception)
        {
            // Messages come in the depth-first order produced by GetAllExceptions; blank ones are
            // dropped, the rest trimmed and put one per line.
            return string.Join(Environment.NewLine, exception.GetAllExceptions().Where(e => !string.IsNullOrWhiteSpace(e.Message)).Select(e => e.Message.Trim()));
        }
        public static IEnumerable<Exception> GetAllExceptions(this Exception exception)
        {
            // The exception itself is yielded first; for an AggregateException only its
            // InnerExceptions list is walked recursively, otherwise the single InnerException
            // chain is followed.
            yield return exception;
            if (exception is AggregateException aggrEx)
                foreach (var e in aggrEx.InnerExceptions.SelectMany(e => e.GetAllExceptions()))
                    yield return e;
            else if (exception.InnerException != null)
                foreach (var e in GetAllExceptions(exception.InnerException))
                    yield return e;
        }


        /// <summary>
        /// Возвращает атрибут структуры либо имя переменной если атрибута нет.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string DescriptionAttr<T>(this T source)
        {
            // Looks up a field named by the value's ToString() on its own type, which matches how
            // enum members are declared.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])source.GetType().GetField(
            source.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            // With no Description attribute the plain ToString() text is returned instead.
            return attributes != null && attributes.Length > 0 ? attributes[0].Description : source.ToString();
        }

        /// <summary>
        /// Заменяет буковку в строчке по определнному индексу
        /// </summary>
        /// <param name="source"></param>
        /// <param name="charToReplace"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string ReplaceWith(this string source, char charToReplace, int index)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            // An index of -1, as IndexOf returns when nothing is found, gives back the source; any
            // other out-of-range index also yields an unchanged copy, since no position matches.
            // "abc" with 'x' at 1 gives "axc".
            if (index == -1) return source;
            var result = new char[source.Length];

            for (var i = 0; i < source.Length; i++)
            {
                if (i != index)
                {
                    result[i] = source[i];
                    continue;
                }
                result[i] = charToReplace;
            }

            return new string(result);
        }
    }
}
