namespace ValnoVo.Commands
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// What is known about charting the objects of one type: which properties are the values, the
    /// label and the tooltips.
    /// </summary>
    internal class View
    {
        private string typeName;
        private List<Field> fields = new List<Field>();

        public View(string typeName)
        {
            this.typeName = typeName;
        }

        public string TypeName
        {
            get { return typeName; }
        }

        public List<Field> Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// The fields of the given style; empty arrays when the view has none.
        /// </summary>
        public KnowledgeValues GetFieldsByStyle(string style)
        {
            List<string> names = new List<string>();
            List<string> expressions = new List<string>();
            bool calculated = false;
            foreach (Field field in fields)
            {
                if (string.Compare(field.Style, style, StringComparison.OrdinalIgnoreCase) != 0)
                    continue;
                names.Add(field.Name);
                expressions.Add(field.Expression);
                calculated |= !string.IsNullOrEmpty(field.Expression);
            }
            return new KnowledgeValues(names.ToArray(), calculated ? expressions.ToArray() : null);
        }

        public Field GetFirstFieldByStyle(string style)
        {
            foreach (Field field in fields)
            {
                if (string.Compare(field.Style, style, StringComparison.OrdinalIgnoreCase) == 0)
                    return field;
            }
            return null;
        }
    }
}
