// Stand-in for MVVMLib.Models, the maker's MVVM helper library that can't be had here:
// picker items with the text a page shows and the value the view model reads.
namespace MVVMLib.Models
{
    public class ComboBoxItem
    {
        public ComboBoxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; }
        public string Value { get; }
        public override string ToString() => Text;
    }

    public class ListBoxItem : ComboBoxItem
    {
        public ListBoxItem(string text, string value) : base(text, value)
        {
        }
    }
}
