// Stand-in for the 1C:Enterprise platform, which loads the add-in through COM (not to be had
// here). It does the platform's part and no more: creates the class whose ProgId is
// "AddIn.1CToWebServer", hands Init a connection object that prints every event it receives,
// and runs each line of standard input through ILanguageExtender:
//   Name                  prints the property's value
//   Name = value          sets the property
//   Name(arg, arg, ...)   calls the method and prints what it returns
//   wait N                pauses N ms
// Strings may be quoted; Истина and Ложь are booleans, numbers are the platform's decimals.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AddIn;

namespace PlatformStub
{
    class Connection : IAsyncEvent
    {
        int depth;

        /// <summary>
        /// This stub only stores the depth: it buffers nothing and prints each event at once on the
        /// calling thread, whereas the platform queues events up to this depth and passes them to
        /// the configuration's ExternalEvent handler.
        /// </summary>
        public void SetEventBufferDepth(int depth)
        {
            this.depth = depth;
        }

        public void GetEventBufferDepth(ref int depth)
        {
            depth = this.depth;
        }

        public void ExternalEvent(string source, string message, string data)
        {
            Console.WriteLine("event: {0}, {1}, {2}", source, message, data);
        }

        /// <summary>
        /// Does nothing in this stub, whereas the platform empties its queue of pending events.
        /// </summary>
        public void CleanBuffer()
        {
        }
    }

    static class Platform
    {
        static void Main()
        {
            Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false);
            Type type = typeof(IInitDone).Assembly.GetTypes().First(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == "AddIn.1CToWebServer"));
            object addIn = Activator.CreateInstance(type);
            IInitDone initDone = (IInitDone)addIn;
            ILanguageExtender extender = (ILanguageExtender)addIn;
            initDone.Init(new Connection());
            object[] info = new object[1];
            initDone.GetInfo(ref info);
            string name = "";
            extender.RegisterExtensionAs(ref name);
            Console.WriteLine("loaded {0}, interface version {1}", name, info[0]);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "")
                    continue;
                try
                {
                    Run(extender, line.Trim());
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: {0}", (e is TargetInvocationException ? e.InnerException : e).Message);
                }
            }
            initDone.Done();
            // The add-in's polling threads end with the platform's process.
            Environment.Exit(0);
        }

        static void Run(ILanguageExtender extender, string line)
        {
            Match match;
            int number = -1;
            if ((match = Regex.Match(line, @"^wait\s+(\d+)$")).Success)
            {
                Thread.Sleep(int.Parse(match.Groups[1].Value));
            }
            else if ((match = Regex.Match(line, @"^(\w+)\s*\((.*)\)$")).Success)
            {
                extender.FindMethod(match.Groups[1].Value, ref number);
                if (number < 0)
                    throw new Exception("no method " + match.Groups[1].Value);
                string text = match.Groups[2].Value.Trim();
                object[] args = text == "" ? new object[0] : Regex.Split(text, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Select(Value).ToArray();
                int count = 0;
                extender.GetNParams(number, ref count);
                if (args.Length != count)
                    throw new Exception(string.Format("{0} takes {1} parameters", match.Groups[1].Value, count));
                bool function = false;
                extender.HasRetVal(number, ref function);
                object result = null;
                if (function)
                {
                    extender.CallAsFunc(number, ref result, ref args);
                    Console.WriteLine(result);
                }
                else
                    extender.CallAsProc(number, ref args);
            }
            else if ((match = Regex.Match(line, @"^(\w+)\s*=(.*)$")).Success)
            {
                bool writable = false;
                extender.FindProp(match.Groups[1].Value, ref number);
                if (number >= 0)
                    extender.IsPropWritable(number, ref writable);
                if (!writable)
                    throw new Exception("no writable property " + match.Groups[1].Value);
                object value = Value(match.Groups[2].Value);
                extender.SetPropVal(number, ref value);
            }
            else
            {
                bool readable = false;
                extender.FindProp(line, ref number);
                if (number >= 0)
                    extender.IsPropReadable(number, ref readable);
                if (!readable)
                    throw new Exception("no readable property " + line);
                object value = null;
                extender.GetPropVal(number, ref value);
                Console.WriteLine(value);
            }
        }

        static object Value(string text)
        {
            text = text.Trim();
            decimal number;
            if (text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\""))
                return text.Substring(1, text.Length - 2);
            if (text == "Истина" || text == "Ложь")
                return text == "Истина";
            if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return number;
            return text;
        }
    }
}
