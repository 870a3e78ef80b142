namespace ValnoVo.Commands
{
    /// <summary>
    /// One field of a knowledge view: a property name, its role (Style: Value, Label, ToolTip) and,
    /// for a calculated field, the script expression that computes it.
    /// </summary>
    internal class Field
    {
        public string Name;
        public string Style;
        public string Expression;

        public Field(string name, string style, string expression)
        {
            this.Name = name;
            this.Style = style;
            this.Expression = expression;
        }
    }
}
