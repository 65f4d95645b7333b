/*
 * Static helpers for a Windows Forms client: captioned message boxes, form locking, string
 * normalisation and hashing, app.config writing, certificate status mapping, turning failed REST
 * responses into exceptions, and random code generation. AppCaption is the only shared state, and
 * every message box helper uses it as the dialog title, so assign it before the first dialog. The
 * three GetCertificateClientStatus overloads give two routes to a status: from a CA disposition
 * code, or from request dates and certificate text. The field-based overload builds a
 * CertificateDto and delegates to the DTO overload. GenerateRestResponseException uses IsHtml to
 * pick its message format, and GenerateRandomCode draws every length and character through
 * NextRandom.
 */
using CommonLib.Dto;
using CommonLib.Enums;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using static System.Configuration.ConfigurationManager;

namespace CommonLib.Common
{
    public class Utils
    {
        /// <summary>
        /// Shared title for every message box in this class; the boxes show whatever it holds at
        /// the moment they open.
        /// </summary>
        public static string AppCaption { get; set; }

        public static bool IsEMailAddressValid(string emailaddress)
        {
            try
            {
                new MailAddress(emailaddress);
                return true;

            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Modal: blocks the calling thread until the user closes the box. The four box helpers
        /// differ only in buttons and icon.
        /// </summary>
        public static void MessageBoxInformation(string msg)
        {
            MessageBox.Show(msg, AppCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void MessageBoxWarning(string msg)
        {
            MessageBox.Show(msg, AppCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void MessageBoxError(string msg)
        {
            MessageBox.Show(msg, AppCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns true only for Yes; any other result counts as a refusal.
        /// </summary>
        public static bool MessageBoxConfirmation(string msg)
        {
            return MessageBox.Show(msg, AppCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// Блокирует указанную форму
        /// </summary>
        /// <param name="form">Ссылка на форму</param>
        /// <param name="isLocking">блокировать/разблокировать</param>
        public static void LockForm(Form form, bool isLocking)
        {
            // A disabled form ignores input to itself and all its child controls; passing false
            // re-enables it.
            form.Enabled = !isLocking;
            // Refresh repaints at once, so the disabled look appears even if the caller then runs
            // long work on the UI thread before the message loop regains control.
            form.Refresh();
        }

        /// <summary>
        /// Нормализация серийного номера токена для поиска в БД
        /// </summary>
        /// <param name="serialNumber">Серийный номер</param>
        /// <returns>серийный номер токена в верхнем регистре без символов - : и пробелов</returns>
        public static string NormalizeHexString(string serialNumber)
        {

            //Remove all other characters which are not valid
            string result = serialNumber?.Replace("-", "").Replace(":", "").Replace(" ", "").ToUpper().Trim();

            // Example: "ab:cd-ef 01" becomes "ABCDEF01". A null argument comes back as null, and
            // Trim only removes leftover whitespace such as tabs or line breaks at the ends.
            return result;
        }

        /// <summary>
        /// Получение MD5 хэша строки
        /// </summary>
        /// <param name="source">Исходная строка</param>
        /// <returns>Хэш</returns>
        public static string HashMD5(string source)
        {
            // ASCII encoding turns each non-ASCII character into '?', so inputs that differ only
            // in such characters hash the same; a null source throws.
            byte[] tmpSource = Encoding.ASCII.GetBytes(source);

            byte[] tmpHash = new MD5CryptoServiceProvider().ComputeHash(tmpSource);

            // BitConverter gives pairs like "0A-1B". Removing the dashes leaves 32 uppercase hex
            // digits, unlike the lowercase output of ComputeSHA1 and ComputeSHA256.
            return BitConverter.ToString(tmpHash).Replace("-", "");
        }

        /// <summary>
        /// Добавление/обновление параметра в файле AppSettings
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        public static void AddOrUpdateAppSettings(string key, string value)
        {
            // Any failure, such as an unwritable config file, is caught below and only written to
            // the console, so the caller cannot tell whether the value was stored.
            try
            {
                // ConfigurationUserLevel.None opens the application's own .exe.config, not a
                // per-user file.
                System.Configuration.Configuration configFile = OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.AppSettings.Settings;
                // A missing key is added; an existing key is rewritten only when its value
                // differs.
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else if (settings[key].Value != value)
                {
                    settings[key].Value = value;
                }

                // Modified mode writes only the changed parts of the configuration.
                configFile.Save(ConfigurationSaveMode.Modified);
                // Drops the cached appSettings section so later AppSettings reads in this process
                // see the new value instead of the one loaded at startup.
                RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (Exception)
            {
                Console.WriteLine("Error writing app settings");
            }
        }

        /// <summary>
        /// Resolves the local host name through DNS and returns the first IPv4 address in the order
        /// DNS lists them. With several adapters, the choice depends on that order.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                // InterNetwork is IPv4; IPv6 entries are skipped.
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            // Reached only when the host resolves to no IPv4 address at all.
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        /// <summary>
        /// Приведение строки для соответствия имени файла (удаляются запрещенные символы)
        /// </summary>
        /// <param name="str">Исходная строка</param>
        /// <returns>Строка приведенная к имени файла</returns>
        public static string PrepareStringForFileName(string str)
        {
            // Only the listed characters are removed, and the opening guillemet is among them.
            // The closing guillemet passes through unchanged. A null input throws.
            return str.Replace("/", "")
                .Replace("\\", "")
                .Replace(":", "")
                .Replace("*", "")
                .Replace("?", "")
                .Replace("\"", "")
                .Replace("«", "")
                .Replace("<", "")
                .Replace(">", "")
                .Replace("|", "");
        }

        /// <summary>
        /// Maps a CA disposition code to the client-facing status. Dispositions not listed, such as
        /// Requested, Processes or KeyRecoveryAgentCertificate, fall to default and give None.
        /// </summary>
        public static CertificateClientStatuses GetCertificateClientStatus(CertificateDispositions disposition, RevocationReasons revocationReason)
        {
            switch (disposition)
            {
                case CertificateDispositions.UnderSubmission:
                    {
                        return CertificateClientStatuses.UnderSubmission;
                    }

                // CA and parent CA certificates count as issued, alongside ordinary issued ones.
                case CertificateDispositions.CACertificate:
                case CertificateDispositions.ParentCACertificate:
                case CertificateDispositions.Issued:
                    {
                        return CertificateClientStatuses.Issued;
                    }

                case CertificateDispositions.Revoked:
                    {
                        // Only the certificate-hold reason, which the CertificateSuspension alias
                        // shares, gives Paused. Every other reason gives Revoked.
                        if (revocationReason == RevocationReasons.CRL_REASON_CERTIFICATE_HOLD)
                        {
                            return CertificateClientStatuses.Paused;
                        }
                        else
                        {
                            return CertificateClientStatuses.Revoked;
                        }
                    }

                case CertificateDispositions.Failed:
                case CertificateDispositions.Denied:
                    {
                        return CertificateClientStatuses.Denied;
                    }

                default:
                    {
                        return CertificateClientStatuses.None;
                    }
            };
        }

        /// <summary>
        /// Derives the status from dates and content rather than a disposition code. The checks run
        /// in order and the first match wins. Example: resolved, certificate present, revoked with
        /// CRL_REASON_KEY_COMPROMISE passes the first three checks and gives Revoked. A null DTO
        /// throws.
        /// </summary>
        public static CertificateClientStatuses GetCertificateClientStatus(CertificateDto certificateDto)
        {
            // No resolution date means pending, whatever the other fields hold.
            if (certificateDto.ResolvedWhen == null)
            {
                return CertificateClientStatuses.UnderSubmission;
            }

            // Resolved but with no certificate text means the request was denied.
            if (string.IsNullOrEmpty(certificateDto.RawCertificate))
            {
                return CertificateClientStatuses.Denied;
            }

            if (certificateDto.RevokedWhen == null)
            {
                return CertificateClientStatuses.Issued;
            }

            if (certificateDto.RevocationReason == RevocationReasons.CRL_REASON_CERTIFICATE_HOLD)
            {
                return CertificateClientStatuses.Paused;
            }

            return CertificateClientStatuses.Revoked;
        }

        /// <summary>
        /// Wraps loose values in a CertificateDto and delegates, so both routes apply one rule set.
        /// </summary>
        public static CertificateClientStatuses GetCertificateClientStatus(DateTime? resolvedWhen,
                                                                            DateTime? revokedWhen,
                                                                            RevocationReasons revocationReason,
                                                                            string rawCertificate)
        {
            CertificateDto certificateDto = new CertificateDto()
            {
                ResolvedWhen = resolvedWhen,
                RevokedWhen = revokedWhen,
                RevocationReason = revocationReason,
                RawCertificate = rawCertificate
            };
            return GetCertificateClientStatus(certificateDto);
        }

        /// <summary>
        /// Проверка переданной строки является посчитает является ли она HTML-документом
        /// </summary>
        /// <param name="text">Строка для проверкм</param>
        /// <returns>Возвращает Истина - если HTML документ</returns>
        public static Boolean IsHtml(String text)
        {
            // Singleline lets '.' cross line breaks, so the tags may sit on different lines, and
            // IgnoreCase accepts <HTML>. The opening tag must be exactly <html>, so <html
            // lang="en"> does not match. Null text throws.
            return Regex.Match(text, "<html>.*</html>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Success;
        }

        /// <summary>
        /// Always throws and never returns normally. For an HTML page in the expected layout, the
        /// message holds the status code, the centered h1 heading and a later centered text.
        /// Otherwise it holds the status code and the raw body. Content must not be null.
        /// </summary>
        public static void GenerateRestResponseException(RestResponse restResponse)
        {
            // Removing CRLF pairs lets the pattern below, whose '.' stops at line breaks, match
            // across the page's original lines. A lone LF still blocks it.
            string trimmedContent = restResponse.Content.Trim().Replace("\r\n", "");

            if (IsHtml(restResponse.Content))
            {
                // Group 1 is the text inside <center><h1>, and group 2 is the text of a later
                // <center> block. Each '.*' is greedy, so with several centered blocks the groups
                // reach as far right as the rest of the pattern allows.
                Match match = Regex.Match(trimmedContent, @"<center><h1>(.*)</h1></center>.*<center>(.*)</center>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                if (match.Success)
                {
                    string header = string.Empty;
                    string detail = string.Empty;
                    if (match.Groups.Count > 0)
                    {
                        header = match.Groups[1].Value;
                    }
                    if (match.Groups.Count > 1)
                    {
                        detail = match.Groups[2].Value;
                    }

                    // Example: status 502 with heading "502 Bad Gateway" and footer "server" gives
                    // the code line, a blank line, the heading, then the footer.
                    throw new Exception($"Код ответа HTTP={(int)restResponse.StatusCode}{Environment.NewLine}{Environment.NewLine}{header}{Environment.NewLine}{detail}");
                }
            }
            // Fallback for plain bodies and for HTML that does not fit the pattern.
            throw new Exception($"Код ответа HTTP={(int)restResponse.StatusCode}{Environment.NewLine}{restResponse.Content}");
        }

        /// <summary>
        /// XOR шифрование строки
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="input">Строка</param>
        /// <returns></returns>
        public static string XorString(string key, string input)
        {
            StringBuilder result = new StringBuilder();
            // An empty input returns an empty string. With an empty key, any non-empty input
            // throws DivideByZeroException from c % key.Length.
            for (int c = 0; c < input.Length; c++)
            {
                // Key characters repeat cyclically, and XOR is its own inverse, so a second call
                // with the same key restores the input. Example: key "ab" and input "abc" give
                // (char)0, (char)0, (char)2, since 0x63 ^ 0x61 = 0x02. Results can contain control
                // characters.
                result.Append((char)(input[c] ^ key[c % key.Length]));
            }
            return result.ToString();
        }

        /// <summary>
        /// Генерация случайного кода
        /// </summary>
        /// <param name="minPasswordLength">Минимальное количество символов</param>
        /// <param name="maxPasswordLength">Максимальное количество символов</param>
        /// <param name="onlyDigits">Только числа</param>
        /// <returns>строка</returns>
        public static string GenerateRandomCode(int minPasswordLength, int maxPasswordLength, bool onlyDigits = false)
        {
            // Both bounds must be at least 6, and the minimum must not exceed the maximum.
            if (minPasswordLength < 6 || maxPasswordLength < 6)
            {
                throw new Exception("Строки длиной менее 6 символов не поддерживаются генератором случайных кодов.");
            }
            if (minPasswordLength > maxPasswordLength)
            {
                throw new Exception("Параметр minPasswordLength больше maxPasswordLength.");
            }

            using (RandomNumberGenerator rdm = RandomNumberGenerator.Create())
            {
                // NextRandom excludes its upper bound, so (8, 12) yields a length of 8 to 11.
                // Bounds (6, 6) yield exactly 6, because equal bounds return the minimum.
                int passwordLength = NextRandom(rdm, minPasswordLength, maxPasswordLength);
                int pos;

                char[] chars;
                if (onlyDigits)
                {
                    chars = "0123456789".ToCharArray();
                }
                else
                {
                    chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".ToCharArray();
                }
                string result;
                // For mixed codes, the whole string is redrawn until it has at least one digit and
                // one letter. Digit-only codes take a single pass.
                do
                {
                    result = string.Empty;
                    for (int i = 0; i < passwordLength; i++)
                    {
                        // The exclusive upper bound chars.Length keeps pos within 0 to Length-1.
                        pos = NextRandom(rdm, 0, chars.Length);
                        result += chars.GetValue(pos);
                    }
                } while (
                        (!onlyDigits)
                        &&
                        (
                            !new Regex(@"\d").Match(result).Success
                            || !new Regex("[a-zA-Z]").Match(result).Success
                         )

                        );


                return result;
            }
        }

        /// <summary>
        /// Случайное число в диапазоне [minValue, maxValue)
        /// </summary>
        private static int NextRandom(RandomNumberGenerator rng, int minValue, int maxValue)
        {
            // Equal or reversed bounds return minValue without drawing any bytes.
            if (maxValue <= minValue)
            {
                return minValue;
            }

            uint range = (uint)(maxValue - minValue);
            // limit is the largest multiple of range that fits in a uint. Draws at or above it are
            // rejected, so value % range is uniform. Example: range 62 gives uint.MaxValue % 62 =
            // 3 and limit = 4294967292, so only the top four values are redrawn.
            uint limit = uint.MaxValue - uint.MaxValue % range;
            byte[] buffer = new byte[4];
            uint value;
            do
            {
                rng.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);

            return (int)(minValue + value % range);
        }

        /// <summary>
        /// Returns the SHA-1 digest as 40 lowercase hex digits.
        /// </summary>
        public static string ComputeSHA1(byte[] input)
        {
            using (SHA1 sha1Hash = SHA1.Create())
            {
                // Compute the hash of the input bytes.
                byte[] data = sha1Hash.ComputeHash(input);

                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                StringBuilder sBuilder = new StringBuilder(data.Length * 2);

                // Loop through each byte of the hashed data
                // and format each one as a hexadecimal string.
                foreach (var item in data)
                {
                    // "x2" pads each byte to two digits, so 0x0A becomes "0a" and the length stays
                    // fixed.
                    sBuilder.Append(item.ToString("x2"));
                }
                return sBuilder.ToString();
            }
        }

        /// <summary>
        /// Same as ComputeSHA1 but with SHA-256, giving 64 lowercase hex digits.
        /// </summary>
        public static string ComputeSHA256(byte[] input)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // Compute the hash of the input bytes.
                byte[] data = sha256Hash.ComputeHash(input);

                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                StringBuilder sBuilder = new StringBuilder(data.Length * 2);

                // Loop through each byte of the hashed data
                // and format each one as a hexadecimal string.
                foreach (var item in data)
                {
                    sBuilder.Append(item.ToString("x2"));
                }
                return sBuilder.ToString();
            }
        }

        /// <summary>
        /// Turns paired straight double quotes into guillemets and strips any unpaired one. With
        /// zero quotes the text is returned as is, and a single quote is simply removed. With three
        /// quotes, the first two are handled as a pair and the third is removed by the final
        /// Replace. Null text throws.
        /// </summary>
        public static string QuoteDirectoryString(string text)
        {
            string result = text;

            int quoteCountTotal = text.Count(c => c == '"');
            int quoteCount = quoteCountTotal;

            // With an odd count, the last quote has no partner and is left out of the pairing.
            if (quoteCount % 2 == 1)
            {
                quoteCount--;
            }

            if (quoteCount == 0)
            {
                if (quoteCountTotal == 1)
                {
                    result = result.Replace("\"", "");
                }

                return result;
            }

            // Each pass finds the first straight quote still present and passes its index to
            // ReplaceWith, with « on even passes and » on odd ones, so the quotes alternate
            // opening and closing.
            for (int i = 0; i < quoteCount; i++)
            {
                char quote = ((i + 1) % 2) == 0 ? '»' : '«';
                int idx = result.IndexOf('"');
                result = result.ReplaceWith(quote, idx);
            }

            // Removes the leftover unpaired quote, if any.
            result = result.Replace("\"", "");

            return result;
        }
    }
}
