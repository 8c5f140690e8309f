/*
 * One check box: its label, the value it posts and whether it is ticked.
 */
namespace PSAdmin.Core.UI
{
    public class CheckBoxListItem<TValue>
    {
        public string Text { get; set; }
        public TValue Value { get; set; }
        public bool Selected { get; set; }
    }
}
