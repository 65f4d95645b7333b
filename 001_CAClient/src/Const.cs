namespace CAClient
{
    /// <summary>
    /// Общие константы для всех клиентских приложений
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// Имя приложения
        /// </summary>
        public const string APP_NAME = "CAClient";

        /// <summary>
        /// Приложения caption
        /// </summary>
        public const string APP_CAPTION = "RALMETEC: Управление ключами";

        /// <summary>
        /// Ссылка для загрузки последней версии приложения для обновления
        /// </summary>
        public const string APP_LINK_URL = "https://keys.example/downloads";
    }
}
