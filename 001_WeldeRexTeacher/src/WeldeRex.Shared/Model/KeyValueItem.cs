/*
 * An immutable pair of an integer value and a display label, both set once in the constructor.
 */
namespace WeldeRex.Shared.Model
{
    public class KeyValueItem
    {
        public KeyValueItem(int value, string label)
        {
            Value = value;
            Label = label;
        }

        public int Value { get; }

        public string Label { get; }
    }
}
