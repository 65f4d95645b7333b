/*
 * Log callback signature: a message plus importance and app-closing flags, both defaulting to
 * false.
 */
namespace CommonLib
{
    public delegate void WriteLogAction(string msg, bool isImportant = false, bool isClosingApp = false);
}
