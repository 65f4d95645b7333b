namespace CommonLib.Dto
{
    /// <summary>
    /// Отвечает за отправку SMS
    /// </summary>
    public class SMSDto
    {
        /// <summary>
        /// На какой номер телефона в международном формате, исключая "+" - напрмиер, 00000000
        /// </summary>
        public string MobileNumber { get; set; }
        /// <summary>
        /// Само сообщение до 67 белорусских символов или 160 английских включая пробелы!
        /// </summary>
        public string Text { get; set; }
    }
}
