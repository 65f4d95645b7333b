/*
 * Id and display Name pair for lookup lists; the empty constructor leaves Id 0 and Name null.
 */
namespace CommonLib.Common
{
    public class LookupComboBoxItem
    {
        /// <summary>
        /// Ид
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Наименование
        /// </summary>
        public string Name { get; set; }

        public LookupComboBoxItem()
        {

        }

        public LookupComboBoxItem(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
