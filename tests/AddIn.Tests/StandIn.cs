using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Web.Script.Serialization;
using WeighbridgeStub;

namespace AddIn.Tests
{
    /// <summary>
    /// The weighbridge server stand-in on a free port, serving copies of its JSON files from a
    /// folder of the test's own, which the test may change as a user edits them.
    /// </summary>
    sealed class StandIn : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        public readonly string Url;
        readonly WeighbridgeServer server;

        public StandIn()
        {
            Directory.CreateDirectory(Folder);
            foreach (string file in new[] { "params.json", "autovsv.json" })
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(StandIn).Assembly.Location), file), Path.Combine(Folder, file));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            server = new WeighbridgeServer(port, Folder);
            server.Start();
        }

        public Dictionary<string, object> Params
        {
            get { return (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(File.ReadAllText(Path.Combine(Folder, "params.json"))); }
            set { Write("params.json", new JavaScriptSerializer().Serialize(value)); }
        }

        /// <summary>
        /// Replaces a data file whole, so that the stand-in never reads it half written.
        /// </summary>
        public void Write(string file, string text)
        {
            File.WriteAllText(Path.Combine(Folder, file + ".new"), text);
            File.Replace(Path.Combine(Folder, file + ".new"), Path.Combine(Folder, file), null);
        }

        public string Log
        {
            get { return File.Exists(Path.Combine(Folder, "commands.log")) ? File.ReadAllText(Path.Combine(Folder, "commands.log")) : ""; }
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(Folder, true);
        }
    }
}
