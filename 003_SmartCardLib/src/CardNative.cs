/*
 * Lists the names of smart-card readers through the PC/SC API in winscard.dll. The constructor
 * opens a user-scope context and keeps its handle in _context, and ListReaders queries through
 * that handle. Dispose releases the handle once and zeroes the field, so a second Dispose does
 * nothing. Every failure other than "no readers" surfaces as a Win32Exception carrying the PC/SC
 * error code.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace SmartCardLib
{
    /// <summary>
    /// Список кард-ридеров через PC/SC (winscard.dll).
    /// </summary>
    public class CardNative : CardBase, IDisposable
    {
        private const uint SCARD_SCOPE_USER = 0;
        private const int SCARD_S_SUCCESS = 0;
        private const int SCARD_E_NO_READERS_AVAILABLE = unchecked((int)0x8010002E);

        [DllImport("winscard.dll")]
        private static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        private static extern int SCardListReaders(IntPtr hContext, string mszGroups, byte[] mszReaders, ref int pcchReaders);

        [DllImport("winscard.dll")]
        private static extern int SCardReleaseContext(IntPtr hContext);

        private IntPtr _context;

        /// <summary>
        /// Throws Win32Exception when the context cannot be established, so an instance that is
        /// constructed successfully holds an open context.
        /// </summary>
        public CardNative()
        {
            int result = SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out _context);
            if (result != SCARD_S_SUCCESS)
                throw new Win32Exception(result);
        }

        public override string[] ListReaders()
        {
            int length = 0;
            // This first call passes no buffer, so the API only reports the needed size in length.
            int result = SCardListReaders(_context, null, null, ref length);
            // Having no readers is treated as a normal case and gives an empty array rather than
            // an exception.
            if (result == SCARD_E_NO_READERS_AVAILABLE)
                return new string[0];
            if (result != SCARD_S_SUCCESS)
                throw new Win32Exception(result);

            byte[] readers = new byte[length];
            // The second call fills the buffer and sets length to the count actually written. For
            // example, the bytes of "A\0B\0\0" split into ["A", "B"] once empty entries are
            // dropped.
            result = SCardListReaders(_context, null, readers, ref length);
            if (result == SCARD_E_NO_READERS_AVAILABLE)
                return new string[0];
            if (result != SCARD_S_SUCCESS)
                throw new Win32Exception(result);

            // Multi-string: names separated by NUL, ending with a double NUL.
            return Encoding.Default.GetString(readers, 0, length).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public void Dispose()
        {
            if (_context != IntPtr.Zero)
            {
                SCardReleaseContext(_context);
                _context = IntPtr.Zero;
            }
        }
    }
}
