namespace SmartCardLib
{
    /// <summary>
    /// Доступ к устройствам чтения смарт-карт.
    /// </summary>
    public abstract class CardBase
    {
        /// <summary>
        /// Возвращает имена подключенных устройств чтения смарт-карт (кард-ридеров)
        /// </summary>
        public abstract string[] ListReaders();
    }
}
