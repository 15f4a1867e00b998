/*
 * Acts as the platform for a test. The constructor creates the add-in and passes itself to Init,
 * so the add-in's events come back through ExternalEvent. Get, Set and Call look up each name's
 * number on every use before reading, writing or calling. ExternalEvent adds events under a lock,
 * and Events filters a snapshot of them, so WaitUntil can poll while the add-in is still adding.
 * Dispose closes the server if Включен is 1 and then calls Done.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using AddIn;
using Xunit;

namespace AddIn.Tests
{
    /// <summary>
    /// Does the platform's part for a test: creates the add-in, hands Init itself as the connection
    /// and reaches every property and method by its Russian name through ILanguageExtender.
    /// </summary>
    sealed class Platform : IAsyncEvent, IDisposable
    {
        public readonly IInitDone InitDone = new AddIn_1CToWebServer();
        public readonly ILanguageExtender Extender;
        /// <summary>
        /// Each entry is source, message and data in that order: Events filters on index 1, and the
        /// tests read the data from index 2.
        /// </summary>
        readonly List<string[]> events = new List<string[]>();

        public Platform()
        {
            // The add-in object implements both interfaces, so Extender is the same instance that
            // Init is given.
            Extender = (ILanguageExtender)InitDone;
            InitDone.Init(this);
        }

        public object Get(string name)
        {
            int number = -1;
            object value = null;
            Extender.FindProp(name, ref number);
            Extender.GetPropVal(number, ref value);
            return value;
        }

        public void Set(string name, object value)
        {
            int number = -1;
            Extender.FindProp(name, ref number);
            // The value goes by ref, as the interface requires; the tests pass decimals such as
            // 250m, which the add-in converts to the property's type.
            Extender.SetPropVal(number, ref value);
        }

        public object Call(string name, params object[] args)
        {
            int number = -1;
            bool function = false;
            object result = null;
            Extender.FindMethod(name, ref number);
            Extender.HasRetVal(number, ref function);
            // HasRetVal chooses between CallAsFunc and CallAsProc; for a procedure, result stays
            // null, so Call returns null.
            if (function)
                Extender.CallAsFunc(number, ref result, ref args);
            else
                Extender.CallAsProc(number, ref args);
            return result;
        }

        public string[][] Events(string message)
        {
            // The lock matters because ExternalEvent may run on the add-in's own threads while a
            // test reads. ToArray returns a snapshot that later events do not change.
            lock (events)
                return events.Where(e => e[1] == message).ToArray();
        }

        /// <summary>
        /// Waits up to five seconds for the condition and fails the test if it never holds.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, string what)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The condition is checked before each sleep, so one that already holds returns at
                // once; otherwise it is rechecked every 50 ms until 5000 ms have passed.
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Opens the server as the platform does and waits for the first good poll.
        /// </summary>
        public void Open(StandIn server)
        {
            Call("ОткрытьСерверВесы", server.Url, false);
            WaitUntil(() => (string)Get("ИмяВесов") == "Весы 1", "the first poll");
        }

        public static void AssertImage(object base64, ImageFormat format, int width, int height)
        {
            // The base64 text is decoded to bytes and loaded as an image, so both the real encoded
            // format and the pixel size are checked.
            using (Image image = Image.FromStream(new MemoryStream(Convert.FromBase64String((string)base64))))
            {
                Assert.Equal(format, image.RawFormat);
                Assert.Equal(new Size(width, height), image.Size);
            }
        }

        public void Dispose()
        {
            // The server is closed only if Включен reads 1, so after a test has already closed it,
            // Dispose just calls Done.
            if ((int)Get("Включен") == 1)
                Call("ЗакрытьСерверВесы");
            InitDone.Done();
        }

        public void SetEventBufferDepth(int depth)
        {
        }

        public void GetEventBufferDepth(ref int depth)
        {
        }

        /// <summary>
        /// This is the add-in's only way to report events; each call is kept for Events to find
        /// later.
        /// </summary>
        public void ExternalEvent(string source, string message, string data)
        {
            lock (events)
                events.Add(new[] { source, message, data });
        }

        public void CleanBuffer()
        {
        }
    }
}
