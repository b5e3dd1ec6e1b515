// Stand-in for Microsoft.SmallBasic.Library, which no registry serves: a small working
// replacement written from what src/_SmallBasicProgram.cs calls, and only those members.
// File calls take "\\" as the folder separator, as the program builds Windows-style paths.
namespace Microsoft.SmallBasic.Library
{
    /// <summary>
    /// A value that is a text, a number or an array. Numbers are texts that parse as numbers.
    /// </summary>
    public struct Primitive
    {
        private readonly string text;

        private readonly System.Collections.Generic.Dictionary<string, Primitive> items;

        private Primitive(string text, System.Collections.Generic.Dictionary<string, Primitive> items)
        {
            this.text = text;
            this.items = items;
        }

        public static implicit operator Primitive(string value)
        {
            return new Primitive(value, null);
        }

        public static implicit operator Primitive(double value)
        {
            return new Primitive(value.ToString(System.Globalization.CultureInfo.InvariantCulture), null);
        }

        public override string ToString()
        {
            if (items == null)
            {
                return text ?? "";
            }
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (System.Collections.Generic.KeyValuePair<string, Primitive> item in items)
            {
                builder.Append(item.Key).Append('=').Append(item.Value.ToString()).Append(';');
            }
            return builder.ToString();
        }

        private bool TryGetNumber(out double number)
        {
            number = 0;
            return items == null && double.TryParse(text, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out number);
        }

        internal double Number
        {
            get
            {
                double number;
                TryGetNumber(out number);
                return number;
            }
        }

        internal int Count
        {
            get
            {
                return items == null ? 0 : items.Count;
            }
        }

        private static Primitive Logical(bool value)
        {
            return value ? "True" : "False";
        }

        public static bool ConvertToBoolean(Primitive value)
        {
            return string.Equals(value.ToString(), "True", System.StringComparison.OrdinalIgnoreCase);
        }

        public static Primitive operator +(Primitive a, Primitive b)
        {
            double x;
            double y;
            if (a.TryGetNumber(out x) && b.TryGetNumber(out y))
            {
                return x + y;
            }
            return a.ToString() + b.ToString();
        }

        public static Primitive operator -(Primitive a, Primitive b)
        {
            return a.Number - b.Number;
        }

        public static Primitive operator *(Primitive a, Primitive b)
        {
            return a.Number * b.Number;
        }

        public static Primitive operator /(Primitive a, Primitive b)
        {
            return a.Number / b.Number;
        }

        public static Primitive operator ==(Primitive a, Primitive b)
        {
            double x;
            double y;
            if (a.TryGetNumber(out x) && b.TryGetNumber(out y))
            {
                return Logical(x == y);
            }
            return Logical(a.ToString() == b.ToString());
        }

        public static Primitive operator !=(Primitive a, Primitive b)
        {
            return Logical(!ConvertToBoolean(a == b));
        }

        public static Primitive operator <(Primitive a, Primitive b)
        {
            return Logical(a.Number < b.Number);
        }

        public static Primitive operator >(Primitive a, Primitive b)
        {
            return Logical(a.Number > b.Number);
        }

        public static Primitive operator <=(Primitive a, Primitive b)
        {
            return Logical(a.Number <= b.Number);
        }

        public static Primitive operator >=(Primitive a, Primitive b)
        {
            return Logical(a.Number >= b.Number);
        }

        public static Primitive op_And(Primitive a, Primitive b)
        {
            return Logical(ConvertToBoolean(a) && ConvertToBoolean(b));
        }

        public static Primitive op_Or(Primitive a, Primitive b)
        {
            return Logical(ConvertToBoolean(a) || ConvertToBoolean(b));
        }

        public static Primitive GetArrayValue(Primitive array, Primitive index)
        {
            Primitive value;
            if (array.items != null && array.items.TryGetValue(index.ToString(), out value))
            {
                return value;
            }
            return "";
        }

        public static Primitive SetArrayValue(Primitive value, Primitive array, Primitive index)
        {
            System.Collections.Generic.Dictionary<string, Primitive> copy = array.items == null
                ? new System.Collections.Generic.Dictionary<string, Primitive>(System.StringComparer.OrdinalIgnoreCase)
                : new System.Collections.Generic.Dictionary<string, Primitive>(array.items, System.StringComparer.OrdinalIgnoreCase);
            copy[index.ToString()] = value;
            return new Primitive(null, copy);
        }
    }

    public static class Array
    {
        public static Primitive GetItemCount(Primitive array)
        {
            return array.Count;
        }
    }

    public static class Clock
    {
        public static Primitive Year
        {
            get
            {
                return System.DateTime.Now.Year;
            }
        }
    }

    public static class Math
    {
        public static Primitive Power(Primitive baseNumber, Primitive exponent)
        {
            return System.Math.Pow(baseNumber.Number, exponent.Number);
        }

        public static Primitive Round(Primitive number)
        {
            return System.Math.Round(number.Number);
        }
    }

    public static class Stack
    {
        private static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.Stack<Primitive>> stacks = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Stack<Primitive>>();

        public static void PushValue(Primitive stackName, Primitive value)
        {
            System.Collections.Generic.Stack<Primitive> stack;
            if (!stacks.TryGetValue(stackName.ToString(), out stack))
            {
                stack = new System.Collections.Generic.Stack<Primitive>();
                stacks[stackName.ToString()] = stack;
            }
            stack.Push(value);
        }

        public static Primitive PopValue(Primitive stackName)
        {
            System.Collections.Generic.Stack<Primitive> stack;
            if (stacks.TryGetValue(stackName.ToString(), out stack) && stack.Count > 0)
            {
                return stack.Pop();
            }
            return "";
        }
    }

    public static class Text
    {
        public static Primitive Append(Primitive text1, Primitive text2)
        {
            return text1.ToString() + text2.ToString();
        }

        public static Primitive GetLength(Primitive text)
        {
            return text.ToString().Length;
        }

        public static Primitive GetSubText(Primitive text, Primitive start, Primitive length)
        {
            string value = text.ToString();
            int from = (int)start.Number - 1;
            if (from < 0 || from >= value.Length || length.Number < 1)
            {
                return "";
            }
            return value.Substring(from, System.Math.Min((int)length.Number, value.Length - from));
        }

        public static Primitive GetSubTextToEnd(Primitive text, Primitive start)
        {
            return GetSubText(text, start, text.ToString().Length);
        }

        public static Primitive ConvertToLowerCase(Primitive text)
        {
            return text.ToString().ToLowerInvariant();
        }
    }

    public static class Program
    {
        private static string[] Arguments
        {
            get
            {
                return System.Environment.GetCommandLineArgs()[1..];
            }
        }

        public static Primitive ArgumentCount
        {
            get
            {
                return Arguments.Length;
            }
        }

        public static Primitive Directory
        {
            get
            {
                return System.AppContext.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            }
        }

        public static Primitive GetArgument(Primitive index)
        {
            int i = (int)index.Number;
            return i >= 1 && i <= Arguments.Length ? Arguments[i - 1] : "";
        }

        public static void End()
        {
            System.Environment.Exit(0);
        }
    }

    public static class File
    {
        public static Primitive LastError { get; private set; }

        internal static string ToLocalPath(Primitive path)
        {
            return path.ToString().Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }

        private static Primitive List(Primitive folder, System.Func<string, string[]> list)
        {
            LastError = "";
            string prefix = folder.ToString();
            if (!prefix.EndsWith("\\") && !prefix.EndsWith(System.IO.Path.DirectorySeparatorChar))
            {
                prefix = prefix + "\\";
            }
            try
            {
                string[] names = list(ToLocalPath(folder));
                System.Array.Sort(names, System.StringComparer.OrdinalIgnoreCase);
                Primitive array = "";
                for (int i = 0; i < names.Length; i++)
                {
                    array = Primitive.SetArrayValue(prefix + System.IO.Path.GetFileName(names[i]), array, i + 1);
                }
                return array;
            }
            catch (System.Exception exception)
            {
                LastError = exception.Message;
                return "FAILED";
            }
        }

        public static Primitive GetFiles(Primitive directoryPath)
        {
            return List(directoryPath, System.IO.Directory.GetFiles);
        }

        public static Primitive GetDirectories(Primitive directoryPath)
        {
            return List(directoryPath, System.IO.Directory.GetDirectories);
        }

        public static Primitive ReadLine(Primitive filePath, Primitive lineNumber)
        {
            LastError = "";
            string path = ToLocalPath(filePath);
            int line = (int)lineNumber.Number;
            try
            {
                if (!System.IO.File.Exists(path))
                {
                    return "";
                }
                string[] lines = System.IO.File.ReadAllLines(path);
                return line >= 1 && line <= lines.Length ? lines[line - 1] : "";
            }
            catch (System.Exception exception)
            {
                LastError = exception.Message;
                return "";
            }
        }

        /// <summary>
        /// Runs a file operation; "SUCCESS", or "FAILED" with LastError set to what went wrong.
        /// </summary>
        internal static Primitive Attempt(System.Action operation)
        {
            LastError = "";
            try
            {
                operation();
                return "SUCCESS";
            }
            catch (System.Exception exception)
            {
                LastError = exception.Message;
                return "FAILED";
            }
        }

        public static Primitive WriteLine(Primitive filePath, Primitive lineNumber, Primitive contents)
        {
            string path = ToLocalPath(filePath);
            int line = (int)lineNumber.Number;
            return Attempt(() =>
            {
                System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
                if (System.IO.File.Exists(path))
                {
                    lines.AddRange(System.IO.File.ReadAllLines(path));
                }
                while (lines.Count < line)
                {
                    lines.Add("");
                }
                lines[line - 1] = contents.ToString();
                System.IO.File.WriteAllLines(path, lines);
            });
        }

        public static Primitive CreateDirectory(Primitive directoryPath)
        {
            return Attempt(() => System.IO.Directory.CreateDirectory(ToLocalPath(directoryPath)));
        }
    }

    public static class TextWindow
    {
        private static System.ConsoleColor ToColor(Primitive name)
        {
            return System.Enum.Parse<System.ConsoleColor>(name.ToString(), true);
        }

        public static Primitive Title
        {
            set
            {
                System.Console.Title = value.ToString();
            }
        }

        public static Primitive ForegroundColor
        {
            set
            {
                System.Console.ForegroundColor = ToColor(value);
            }
        }

        public static Primitive BackgroundColor
        {
            set
            {
                System.Console.BackgroundColor = ToColor(value);
            }
        }

        public static Primitive CursorTop
        {
            get
            {
                return System.Console.CursorTop;
            }
            set
            {
                System.Console.CursorTop = (int)value.Number;
            }
        }

        public static Primitive CursorLeft
        {
            set
            {
                System.Console.CursorLeft = (int)value.Number;
            }
        }

        public static void Clear()
        {
            System.Console.Clear();
        }

        public static void Write(Primitive data)
        {
            System.Console.Write(data.ToString());
        }

        public static void WriteLine(Primitive data)
        {
            System.Console.WriteLine(data.ToString());
        }

        public static Primitive Read()
        {
            return System.Console.ReadLine() ?? "";
        }

        public static void Pause()
        {
            System.Console.WriteLine("Press any key to continue...");
            if (System.Console.IsInputRedirected)
            {
                System.Console.In.Read();
            }
            else
            {
                System.Console.ReadKey(true);
            }
        }

        public static void PauseIfVisible()
        {
            // This stub always pauses, whereas Small Basic's PauseIfVisible waits for a key only
            // when the text window is open.
            Pause();
        }
    }
}

namespace Microsoft.SmallBasic.Library.Internal
{
    /// <summary>
    /// The console is this program's text window, so starting and ending it needs no set-up.
    /// </summary>
    public static class SmallBasicApplication
    {
        public static void BeginProgram()
        {
        }

        public static void EndProgram()
        {
        }
    }
}
