// Stands in for Windows PowerShell's engine (System.Management.Automation): the reader of script
// text. It knows the part of the language that command lines and script blocks given to cmdlets
// use: statements separated by ';' or new lines, variable assignment, pipelines of commands with
// named and positional arguments, and expressions (numbers, strings, variables such as $_ and
// $input, member and method access, indexing, arithmetic, comparison and logical operators,
// arrays, @{...} hash tables, @(...) and (...) sub-expressions, and {...} script blocks).
namespace System.Management.Automation
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Text;

  internal static partial class ScriptEngine
  {
    internal sealed class Block
    {
      internal string Text;
      internal List<Statement> Statements = new List<Statement>();
    }

    internal sealed class Statement
    {
      internal string AssignTo;
      /// <summary>An assignment in parentheses also gives the value: ($x = 2) is 2.</summary>
      internal bool PassThru;
      internal List<Element> Elements = new List<Element>();
      internal string Line;
      internal int LineStart;
    }

    internal abstract class Element
    {
      internal int Offset;
    }

    internal sealed class ExpressionElement : Element
    {
      internal Node Expression;
    }

    internal sealed class CommandElement : Element
    {
      internal string Name;
      internal List<Argument> Arguments = new List<Argument>();
    }

    internal sealed class Argument
    {
      /// <summary>The parameter name after '-', or null for a positional value.</summary>
      internal string ParameterName;
      /// <summary>The value; null for a parameter given without one (a switch).</summary>
      internal Node Value;
      internal string ParameterText;
    }

    internal static Block Parse(string text)
    {
      Block block = new Parser(text).ParseBlock('\0');
      block.Text = text;
      return block;
    }

    private sealed class Parser
    {
      private static readonly string[] Operators = { "eq", "ne", "gt", "ge", "lt", "le", "like", "notlike", "match", "notmatch", "and", "or", "not", "ieq", "ine", "igt", "ige", "ilt", "ile", "ceq", "cne" };
      private string text;
      private int pos;

      internal Parser(string text)
      {
        this.text = text ?? "";
      }

      private char Peek(int ahead = 0)
      {
        int at = pos + ahead;
        return at < text.Length ? text[at] : '\0';
      }

      private Exception Error(string message)
      {
        return new RuntimeException(new ErrorRecord(new FormatException(message + " (at char " + (pos + 1) + " of: " + text + ")"), "ParseError", ErrorCategory.ParserError, text));
      }

      /// <summary>Skips blanks, line continuations (a back-tick before a new line) and comments; new lines too when asked.</summary>
      private void SkipSpace(bool newLines)
      {
        while (pos < text.Length)
        {
          char ch = text[pos];
          if (ch == ' ' || ch == '\t' || (newLines && (ch == '\r' || ch == '\n')))
            pos++;
          else if (ch == '`' && (Peek(1) == '\n' || Peek(1) == '\r'))
            pos += 2;
          else if (ch == '#')
          {
            while (pos < text.Length && text[pos] != '\n') pos++;
          }
          else
            break;
        }
      }

      internal Block ParseBlock(char end)
      {
        Block block = new Block();
        while (true)
        {
          SkipSpace(true);
          while (Peek() == ';')
          {
            pos++;
            SkipSpace(true);
          }
          if (pos >= text.Length)
          {
            if (end != '\0') throw Error("Missing closing '" + end + "'");
            return block;
          }
          if (Peek() == end)
          {
            pos++;
            return block;
          }
          block.Statements.Add(ParseStatement());
          SkipSpace(false);
          char next = Peek();
          if (next == ';' || next == '\r' || next == '\n')
            pos++;
          else if (next != end && pos < text.Length)
            throw Error("Unexpected '" + next + "'");
        }
      }

      private Statement ParseStatement()
      {
        Statement statement = new Statement();
        int lineStart = text.LastIndexOf('\n', Math.Max(pos - 1, 0)) + 1;
        int lineEnd = text.IndexOf('\n', pos);
        statement.LineStart = lineStart;
        statement.Line = (lineEnd < 0 ? text.Substring(lineStart) : text.Substring(lineStart, lineEnd - lineStart)).TrimEnd('\r');
        // $name = ... assigns the pipeline's output to a variable.
        if (Peek() == '$')
        {
          int save = pos;
          pos++;
          string name = ReadVariableName();
          SkipSpace(false);
          if (name.Length > 0 && Peek() == '=' && Peek(1) != '=')
          {
            pos++;
            SkipSpace(false);
            statement.AssignTo = name;
          }
          else
            pos = save;
        }
        while (true)
        {
          SkipSpace(false);
          statement.Elements.Add(ParseElement(statement.Elements.Count == 0));
          SkipSpace(false);
          if (Peek() != '|') break;
          pos++;
          SkipSpace(true);
        }
        return statement;
      }

      private Element ParseElement(bool first)
      {
        int start = pos;
        char ch = Peek();
        if (ch == '&')
        {
          // The call operator runs the command (or script block) that follows.
          pos++;
          SkipSpace(false);
          Node target = ParsePostfix();
          CommandElement invoke = new CommandElement { Offset = start, Name = "&" };
          invoke.Arguments.Add(new Argument { Value = target });
          ParseArguments(invoke);
          return invoke;
        }
        if (IsCommandStart(ch))
        {
          string word = ReadBareWord();
          if (ParseNumber(word) == null)
          {
            CommandElement command = new CommandElement { Offset = start, Name = word };
            ParseArguments(command);
            return command;
          }
          pos = start;
        }
        if (!first) throw Error("Expressions are only allowed as the first element of a pipeline");
        return new ExpressionElement { Offset = start, Expression = ParseExpression() };
      }

      private static bool IsCommandStart(char ch)
      {
        return char.IsLetter(ch) || ch == '_';
      }

      private void ParseArguments(CommandElement command)
      {
        while (true)
        {
          SkipSpace(false);
          char ch = Peek();
          if (pos >= text.Length || ch == '|' || ch == ';' || ch == '\n' || ch == '\r' || ch == ')' || ch == '}')
            return;
          if (ch == '-' && (char.IsLetter(Peek(1)) || Peek(1) == '_'))
          {
            int start = pos;
            pos++;
            StringBuilder name = new StringBuilder();
            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '-'))
              name.Append(text[pos++]);
            Argument argument = new Argument { ParameterName = name.ToString(), ParameterText = text.Substring(start, pos - start) };
            if (Peek() == ':')
            {
              pos++;
              SkipSpace(false);
              argument.Value = ParseArgumentValue();
            }
            command.Arguments.Add(argument);
          }
          else
            command.Arguments.Add(new Argument { Value = ParseArgumentValue() });
        }
      }

      /// <summary>A value in argument mode; values separated by commas make an array.</summary>
      private Node ParseArgumentValue()
      {
        Node first = ParseArgumentPrimary();
        SkipSpace(false);
        if (Peek() != ',') return first;
        List<Node> items = new List<Node> { first };
        while (Peek() == ',')
        {
          pos++;
          SkipSpace(true);
          items.Add(ParseArgumentPrimary());
          SkipSpace(false);
        }
        return new ArrayNode(items);
      }

      private Node ParseArgumentPrimary()
      {
        char ch = Peek();
        if (ch == '$' || ch == '(' || ch == '{' || ch == '@' || ch == '\'' || ch == '"')
          return ParsePostfix();
        string word = ReadBareWord();
        if (word.Length == 0) throw Error("Missing argument");
        object number = ParseNumber(word);
        return new ConstantNode(number ?? word);
      }

      /// <summary>A run of characters up to a blank or one of | ; ( ) { } , and new line.</summary>
      private string ReadBareWord()
      {
        int start = pos;
        while (pos < text.Length)
        {
          char ch = text[pos];
          if (char.IsWhiteSpace(ch) || ch == '|' || ch == ';' || ch == '(' || ch == ')' || ch == '{' || ch == '}' || ch == ',' || ch == '\'' || ch == '"')
            break;
          pos++;
        }
        return text.Substring(start, pos - start);
      }

      internal static object ParseNumber(string word)
      {
        if (word.Length == 0) return null;
        int intValue;
        if (int.TryParse(word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out intValue)) return intValue;
        long longValue;
        if (long.TryParse(word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out longValue)) return longValue;
        if (word.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && int.TryParse(word.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out intValue)) return intValue;
        char first = word[0];
        if (!char.IsDigit(first) && first != '.' && first != '-' && first != '+') return null;
        double doubleValue;
        if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue)) return doubleValue;
        return null;
      }

      // ---- expressions ----

      private Node ParseExpression()
      {
        Node first = ParseLogical();
        SkipSpace(false);
        if (Peek() != ',') return first;
        List<Node> items = new List<Node> { first };
        while (Peek() == ',')
        {
          pos++;
          SkipSpace(true);
          items.Add(ParseLogical());
          SkipSpace(false);
        }
        return new ArrayNode(items);
      }

      private string PeekOperator()
      {
        SkipSpace(false);
        if (Peek() != '-') return null;
        int end = pos + 1;
        while (end < text.Length && char.IsLetter(text[end])) end++;
        string name = text.Substring(pos + 1, end - pos - 1).ToLowerInvariant();
        return Array.IndexOf(Operators, name) >= 0 ? name : null;
      }

      private Node ParseLogical()
      {
        Node left = ParseComparison();
        while (true)
        {
          string op = PeekOperator();
          if (op != "and" && op != "or") return left;
          pos += op.Length + 1;
          SkipSpace(true);
          left = new BinaryNode(op, left, ParseComparison());
        }
      }

      private Node ParseComparison()
      {
        Node left = ParseRange();
        while (true)
        {
          string op = PeekOperator();
          if (op == null || op == "and" || op == "or" || op == "not") return left;
          pos += op.Length + 1;
          SkipSpace(true);
          if (op.Length == 3 && (op[0] == 'i' || op[0] == 'c')) op = op.Substring(1);
          left = new BinaryNode(op, left, ParseRange());
        }
      }

      /// <summary>a..b: the whole numbers from a to b.</summary>
      private Node ParseRange()
      {
        Node left = ParseAdditive();
        SkipSpace(false);
        if (Peek() != '.' || Peek(1) != '.') return left;
        pos += 2;
        SkipSpace(false);
        return new BinaryNode("..", left, ParseAdditive());
      }

      private Node ParseAdditive()
      {
        Node left = ParseMultiplicative();
        while (true)
        {
          SkipSpace(false);
          char ch = Peek();
          if (ch == '+' || (ch == '-' && !char.IsLetter(Peek(1))))
          {
            pos++;
            SkipSpace(true);
            left = new BinaryNode(ch.ToString(), left, ParseMultiplicative());
          }
          else
            return left;
        }
      }

      private Node ParseMultiplicative()
      {
        Node left = ParseUnary();
        while (true)
        {
          SkipSpace(false);
          char ch = Peek();
          if (ch == '*' || ch == '/' || ch == '%')
          {
            pos++;
            SkipSpace(true);
            left = new BinaryNode(ch.ToString(), left, ParseUnary());
          }
          else
            return left;
        }
      }

      private Node ParseUnary()
      {
        SkipSpace(false);
        char ch = Peek();
        if (ch == '!')
        {
          pos++;
          return new UnaryNode("not", ParseUnary());
        }
        if (ch == '-')
        {
          if (string.Compare(text, pos, "-not", 0, 4, StringComparison.OrdinalIgnoreCase) == 0 && !char.IsLetterOrDigit(Peek(4)))
          {
            pos += 4;
            SkipSpace(false);
            return new UnaryNode("not", ParseUnary());
          }
          pos++;
          return new UnaryNode("-", ParseUnary());
        }
        if (ch == '+' && char.IsDigit(Peek(1))) pos++;
        return ParsePostfix();
      }

      private Node ParsePostfix()
      {
        Node node = ParsePrimary();
        while (true)
        {
          char ch = Peek();
          if (ch == '.' && (char.IsLetter(Peek(1)) || Peek(1) == '_'))
          {
            pos++;
            string name = ReadMemberName();
            if (Peek() == '(')
            {
              pos++;
              List<Node> arguments = new List<Node>();
              SkipSpace(true);
              if (Peek() == ')')
                pos++;
              else
              {
                while (true)
                {
                  arguments.Add(ParseLogical());
                  SkipSpace(true);
                  if (Peek() == ',') { pos++; SkipSpace(true); continue; }
                  if (Peek() == ')') { pos++; break; }
                  throw Error("Missing ')' in method call");
                }
              }
              node = new MethodNode(node, name, arguments);
            }
            else
              node = new MemberNode(node, name);
          }
          else if (ch == '[')
          {
            pos++;
            SkipSpace(true);
            Node index = ParseExpression();
            SkipSpace(true);
            if (Peek() != ']') throw Error("Missing ']'");
            pos++;
            node = new IndexNode(node, index);
          }
          else
            return node;
        }
      }

      private string ReadMemberName()
      {
        int start = pos;
        while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_')) pos++;
        return text.Substring(start, pos - start);
      }

      private string ReadVariableName()
      {
        if (Peek() == '{')
        {
          int close = text.IndexOf('}', pos);
          if (close < 0) throw Error("Missing '}' in variable name");
          string braced = text.Substring(pos + 1, close - pos - 1);
          pos = close + 1;
          return braced;
        }
        int start = pos;
        while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == ':')) pos++;
        string name = text.Substring(start, pos - start);
        if (name.StartsWith("global:", StringComparison.OrdinalIgnoreCase) || name.StartsWith("script:", StringComparison.OrdinalIgnoreCase))
          name = name.Substring(name.IndexOf(':') + 1);
        return name;
      }

      private Node ParsePrimary()
      {
        SkipSpace(false);
        char ch = Peek();
        switch (ch)
        {
          case '$':
            pos++;
            if (Peek() == '(')
            {
              pos++;
              return new SubExpressionNode(ParseBlock(')'), false);
            }
            string name = ReadVariableName();
            if (name.Length == 0) throw Error("Missing variable name after '$'");
            return new VariableNode(name);
          case '(':
            pos++;
            SkipSpace(true);
            Statement inner = ParseStatement();
            inner.PassThru = true;
            SkipSpace(true);
            if (Peek() != ')') throw Error("Missing ')'");
            pos++;
            Block single = new Block();
            single.Statements.Add(inner);
            return new SubExpressionNode(single, false);
          case '{':
            {
              pos++;
              int start = pos;
              int depth = 1;
              while (pos < text.Length && depth > 0)
              {
                char c = text[pos];
                if (c == '\'' || c == '"') { ReadString(); continue; }
                if (c == '{') depth++;
                else if (c == '}') depth--;
                pos++;
              }
              if (depth > 0) throw Error("Missing closing '}'");
              return new ScriptBlockNode(text.Substring(start, pos - 1 - start));
            }
          case '@':
            if (Peek(1) == '{')
            {
              pos += 2;
              return ParseHashtable();
            }
            if (Peek(1) == '(')
            {
              pos += 2;
              return new SubExpressionNode(ParseBlock(')'), true);
            }
            throw Error("Unexpected '@'");
          case '\'':
          case '"':
            return ReadString();
          default:
            {
              int start = pos;
              while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '.' || text[pos] == '-' && pos > start && (text[pos - 1] == 'e' || text[pos - 1] == 'E') || text[pos] == '+' && pos > start && (text[pos - 1] == 'e' || text[pos - 1] == 'E')))
              {
                if (text[pos] == '.' && !char.IsDigit(Peek(1))) break;
                pos++;
              }
              string word = text.Substring(start, pos - start);
              object number = ParseNumber(word);
              if (number == null) { pos = start; throw Error("Unexpected token '" + (word.Length > 0 ? word : ch.ToString()) + "'"); }
              return new ConstantNode(number);
            }
        }
      }

      private Node ParseHashtable()
      {
        List<KeyValuePair<Node, Node>> entries = new List<KeyValuePair<Node, Node>>();
        while (true)
        {
          SkipSpace(true);
          while (Peek() == ';') { pos++; SkipSpace(true); }
          if (Peek() == '}') { pos++; break; }
          if (pos >= text.Length) throw Error("Missing '}' in hash table");
          Node key;
          if (Peek() == '\'' || Peek() == '"' || Peek() == '$' || Peek() == '(')
            key = ParsePostfix();
          else
          {
            key = new ConstantNode(ReadMemberName());
            if (((ConstantNode)key).Value.ToString().Length == 0) throw Error("Missing key in hash table");
          }
          SkipSpace(false);
          if (Peek() != '=') throw Error("Missing '=' in hash table");
          pos++;
          SkipSpace(true);
          Statement value = ParseStatement();
          Block block = new Block();
          block.Statements.Add(value);
          entries.Add(new KeyValuePair<Node, Node>(key, new SubExpressionNode(block, false)));
        }
        return new HashtableNode(entries);
      }

      private Node ReadString()
      {
        char quote = text[pos++];
        StringBuilder value = new StringBuilder();
        bool expandable = quote == '"';
        List<Node> parts = expandable ? new List<Node>() : null;
        while (true)
        {
          if (pos >= text.Length) throw Error("Missing closing " + quote);
          char ch = text[pos];
          if (ch == quote)
          {
            if (Peek(1) == quote) { value.Append(quote); pos += 2; continue; }
            pos++;
            break;
          }
          if (expandable && ch == '`' && pos + 1 < text.Length)
          {
            char escaped = text[pos + 1];
            value.Append(escaped == 'n' ? '\n' : escaped == 't' ? '\t' : escaped == 'r' ? '\r' : escaped == '0' ? '\0' : escaped);
            pos += 2;
            continue;
          }
          if (expandable && ch == '$' && (char.IsLetter(Peek(1)) || Peek(1) == '_' || Peek(1) == '(' || Peek(1) == '{'))
          {
            parts.Add(new ConstantNode(value.ToString()));
            value.Length = 0;
            pos++;
            if (Peek() == '(')
            {
              pos++;
              parts.Add(new SubExpressionNode(ParseBlock(')'), false));
            }
            else
            {
              Node variable = new VariableNode(ReadVariableName());
              // Inside a string only "$a" is a variable; "$a.b" keeps ".b" as text, as in PowerShell.
              parts.Add(variable);
            }
            continue;
          }
          value.Append(ch);
          pos++;
        }
        if (!expandable || parts.Count == 0) return new ConstantNode(value.ToString());
        parts.Add(new ConstantNode(value.ToString()));
        return new ExpandableStringNode(parts);
      }
    }
  }
}
