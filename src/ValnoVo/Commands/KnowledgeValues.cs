namespace ValnoVo.Commands
{
    /// <summary>
    /// The fields of one style in a knowledge view: their names, and in the same order their script
    /// expressions (null for a plain property; Expressions is null when no field is calculated).
    /// </summary>
    internal class KnowledgeValues
    {
        public string[] Names;
        public string[] Expressions;

        public KnowledgeValues(string[] names, string[] expressions)
        {
            this.Names = names;
            this.Expressions = expressions;
        }
    }
}
