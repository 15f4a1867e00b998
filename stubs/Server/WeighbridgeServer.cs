// Stand-in for the weighbridge server: the server that drives the scales, cameras, card readers
// and the УДВВ I/O unit, which the add-in reaches over HTTP. It answers the add-in's requests on
// 127.0.0.1 from two JSON files in its data folder, read on every request, draws each camera's
// photo when it is asked for, and logs every command that it is sent.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace WeighbridgeStub
{
    public class WeighbridgeServer
    {
        readonly HttpListener listener = new HttpListener();
        readonly JavaScriptSerializer json = new JavaScriptSerializer();
        readonly string folder;

        /// <summary>
        /// Usage: Server.exe PORT [FOLDER]. FOLDER holds params.json, autovsv.json and the command
        /// log; it is the program's own folder unless given.
        /// </summary>
        public static void Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            WeighbridgeServer server = new WeighbridgeServer(int.Parse(args[0]), args.Length > 1 ? args[1] : AppDomain.CurrentDomain.BaseDirectory);
            server.listener.Start();
            Console.WriteLine("weighbridge stand-in at http://127.0.0.1:{0}/, data in {1}", args[0], server.folder);
            server.Run();
        }

        public WeighbridgeServer(int port, string folder)
        {
            this.folder = folder;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            listener.Start();
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Run()
        {
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    try
                    {
                        Answer(context);
                    }
                    catch (Exception e)
                    {
                        Send(context, 400, "text/plain", e.Message);
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped, or the client went away before its answer.
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimStart('/');
            if (path == "GetParamsJson")
                Send(context, 200, "application/json", File.ReadAllText(Path.Combine(folder, "params.json")));
            else if (path == "GetParamsAutoVsvJson")
                Send(context, 200, "application/json", File.ReadAllText(Path.Combine(folder, "autovsv.json")));
            else if (Regex.IsMatch(path, @"^(Img[1-4]|ImgAutoVsv[1-4](_2)?)\.jpg$"))
                Send(context, 200, "image/jpeg", Photo(path));
            else if (path == "RunCmd" && context.Request.HttpMethod == "POST")
                RunCommand(context);
            else
                Send(context, 404, "text/plain", "not found: " + path);
        }

        /// <summary>
        /// A camera's picture as it is now: its name and the time, so that every request differs.
        /// </summary>
        static byte[] Photo(string name)
        {
            using (Bitmap bitmap = new Bitmap(320, 240))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 18))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.DarkSlateGray);
                graphics.DrawString(name + "\n" + DateTime.Now.ToString("HH:mm:ss.fff"), font, Brushes.White, 10, 10);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A form whose field Name picks the command. Every command is logged with all its fields;
        /// those that set something on the scales change params.json.
        /// </summary>
        void RunCommand(HttpListenerContext context)
        {
            NameValueCollection fields = new NameValueCollection();
            foreach (string pair in new StreamReader(context.Request.InputStream).ReadToEnd().Split('&'))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                fields.Add(WebUtility.UrlDecode(parts[0]), parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "");
            }
            string name = fields["Name"];
            string file = Path.Combine(folder, "params.json");
            Dictionary<string, object> state = (Dictionary<string, object>)json.DeserializeObject(File.ReadAllText(file));
            switch (name)
            {
                case "SetEmulMassa":
                    state["Massa"] = fields["MASSA"];
                    state["Emul"] = 1;
                    break;
                case "SetNull":
                    state["Massa"] = "0";
                    break;
                case "UDVV_SetOut":
                    char[] outputs = ((string)state["UDVV_Out"]).ToCharArray();
                    outputs[int.Parse(fields["NBit"])] = fields["_Value"][0];
                    state["UDVV_Out"] = new string(outputs);
                    break;
                case "AutoVsv_SetMode":
                    state["AutoVsv_Mode"] = int.Parse(fields["Mode"]);
                    break;
                case "SetDOPUSK":
                case "SetDOPUSK1":
                case "SetDOPUSK2":
                    state[name.Substring("Set".Length)] = 1;
                    break;
                case "SetLogin":
                case "SetLogout":
                case "SetVsv":
                case "SetAxis":
                case "SetDocuments":
                case "SetDocumentsParam":
                    state = null;
                    break;
                default:
                    Send(context, 400, "text/plain", "unknown command: " + name);
                    return;
            }
            string line = string.Join(" ", fields.AllKeys.Select(key => key + "=" + fields[key]));
            Console.WriteLine(line);
            File.AppendAllText(Path.Combine(folder, "commands.log"), line + Environment.NewLine);
            if (state != null)
                File.WriteAllText(file, "{\r\n" + string.Join(",\r\n", state.Select(field => "  " + json.Serialize(field.Key) + ": " + json.Serialize(field.Value))) + "\r\n}\r\n");
            Send(context, 200, "text/plain", "OK");
        }

        static void Send(HttpListenerContext context, int status, string type, string text)
        {
            // The add-in reads the text in the system's default encoding.
            Send(context, status, type, Encoding.Default.GetBytes(text));
        }

        static void Send(HttpListenerContext context, int status, string type, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
