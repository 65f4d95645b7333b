/*
 * Enumerates the six grammatical cases, Nominative (0) through Prepositional (5), in order.
 */
namespace CommonLib.Common
{
    /// <summary>
    /// Падежи
    /// </summary>
    public enum TextCase
    {
        Nominative,

        Genitive,

        Dative,

        Accusative,

        Instrumental,

        Prepositional
    }
}
