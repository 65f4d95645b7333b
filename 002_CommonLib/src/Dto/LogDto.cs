/*
 * Simple log entry holding a caption and a text.
 */
using Newtonsoft.Json;

namespace CommonLib.Dto
{
    public class LogDto
    {
        public string Caption { get; set; }

        public string Text { get; set; }
    }
}
