internal sealed partial class LevelPickerForm
{
    public sealed partial class LevelItem
    {
        /// <summary>
        /// The level's name as the combo box shows it, and the level element it stands for.
        /// </summary>
        public string Gettext()
        {
            return Text;
        }

        public void Settext(string text)
        {
            Text = text;
        }

        public object GetValue()
        {
            return Value;
        }

        public void Setvalue(object value)
        {
            Value = value;
        }
    }
}
