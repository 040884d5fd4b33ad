/*
 * A form field with a key, a text value, and an optional file stream and file name.
 */
using System.IO;

namespace WeldeRex.Shared.Model
{
    public class HttpFormItem
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public Stream FileContent { get; set; }
        public string FileName { get; set; }
    }
}
