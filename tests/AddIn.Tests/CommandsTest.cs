using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace AddIn.Tests
{
    public class CommandsTest
    {
        /// <summary>
        /// Taken from the interface in declaration order. The same list builds both the arguments
        /// and the expected log line, so the check also proves the fields are sent in parameter
        /// order.
        /// </summary>
        static readonly string[] DocumentFields = typeof(I1CToWebServer).GetMethod("ЗаписатьДокументВзвешивания").GetParameters().Select(p => p.Name).ToArray();

        [Fact]
        public void EmulatedReadingsAreThrottledButZeroAlwaysPasses()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                platform.Open(server);
                // A reading within 300 ms of the last one sent, or of the add-in's creation, is dropped.
                Thread.Sleep(300);
                // 1500m reaches the string parameter as "1500". The call for 1600 follows within
                // 300 ms, so it is dropped, and the test later confirms MASSA=1600 never reached
                // the server.
                platform.Call("УстановитьЭмуляциюПоказаний", 1500m);
                platform.Call("УстановитьЭмуляциюПоказаний", "1600");
                Platform.WaitUntil(() => (string)platform.Get("Масса") == "1500", "the emulated mass");
                Assert.Equal(1, platform.Get("ЭмуляцияПоказаний"));

                platform.Call("УстановитьНоль");
                Platform.WaitUntil(() => (string)platform.Get("Масса") == "0", "zero");

                // The pause puts 1700 outside the window. " 0 " follows at once yet is still sent,
                // as 0, which shows that zero bypasses the throttle.
                Thread.Sleep(300);
                platform.Call("УстановитьЭмуляциюПоказаний", "1700");
                platform.Call("УстановитьЭмуляциюПоказаний", " 0 ");
                Platform.WaitUntil(() => server.Log.Contains("Name=SetEmulMassa MASSA=0") && server.Log.Contains("MASSA=1700"), "1700 and 0");
                Assert.DoesNotContain("MASSA=1600", server.Log);
                Assert.Contains("Name=SetNull", server.Log);
            }
        }

        [Fact]
        public void OutputsAndPassagePermitsAreSet()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                platform.Open(server);
                // 2m and 1m become ints through Convert.ChangeType. The expected 00100000 has its
                // 1 at index 2, so NBit counts from zero at the left.
                platform.Call("УДВВ_УстановитьВыход", 2m, 1m);
                platform.Call("УстановитьРазрешитьПроезд");
                Platform.WaitUntil(() => (string)platform.Get("УДВВ_СостояниеВыходы") == "00100000", "output 2");
                Platform.WaitUntil(() => (int)platform.Get("РазрешитьПроезд") == 1, "the permit");
                platform.Call("УстановитьРазрешитьПроезд1");
                Platform.WaitUntil(() => (int)platform.Get("РазрешитьПроезд1") == 1, "permit 1");
                platform.Call("УстановитьРазрешитьПроезд2");
                Platform.WaitUntil(() => (int)platform.Get("РазрешитьПроезд2") == 1, "permit 2");
                Assert.Contains("Name=UDVV_SetOut NBit=2 _Value=1", server.Log);
            }
        }

        [Fact]
        public void OperatorLogsInAndOut()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                platform.Open(server);
                platform.Call("ВходПользователя", "Иванов");
                // The login goes out in the background, so the test waits for it, unlike the
                // logout.
                Platform.WaitUntil(() => server.Log.Contains("Name=SetLogin USER_BASA=Иванов"), "the login");
                // The logout is sent on the caller's thread: it has reached the server on return.
                platform.Call("ВыходПользователя", "Иванов");
                Assert.Contains("Name=SetLogout USER_BASA=Иванов", server.Log);
            }
        }

        [Fact]
        public void WeighingAndAxleAreFixed()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                platform.Open(server);
                platform.Call("ЗафиксироватьВзвешивание", "guid-1", 32560m, "Иванов");
                platform.Call("ЗафиксироватьОсь", "guid-1", 7120m);
                Platform.WaitUntil(() => server.Log.Contains("Name=SetVsv GUID=guid-1 MASSA=32560 USER_BASA=Иванов"), "the weighing");
                // The line break after MASSA=7120 makes the match end there, so SetAxis carries no
                // further field.
                Platform.WaitUntil(() => server.Log.Contains("Name=SetAxis GUID=guid-1 MASSA=7120" + Environment.NewLine), "the axle");
            }
        }

        [Fact]
        public void DocumentsAreSentWithEveryFieldUnderItsName()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                platform.Open(server);
                // Each value names its own field, so a field sent under the wrong name or in the
                // wrong position breaks the match.
                Assert.Equal("", platform.Call("ЗаписатьДокументВзвешивания", DocumentFields.Select(name => (object)(name + " значение")).ToArray()));
                string sent = "Name=SetDocuments " + string.Join(" ", DocumentFields.Select(name => name + "=" + name + " значение"));
                Platform.WaitUntil(() => server.Log.Contains(sent + Environment.NewLine), "the document");
                Assert.Equal("", platform.Call("ЗаписатьПараметрДокументаВзвешивания", "guid-1", "VES_TIC", "42"));
                Platform.WaitUntil(() => server.Log.Contains("Name=SetDocumentsParam Guid=guid-1 NameValue=VES_TIC _Value=42"), "the document's parameter");
            }
        }

        [Fact]
        public void AutomaticWeighingIsSelectedReadAndClearedByADocument()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                platform.Open(server);
                // Before any selection, every parameter reads as empty.
                Assert.Equal("", platform.Call("ПолучитьПараметрАвтоВзвешивания", "CODE"));
                platform.Call("УстановитьРежимАвтоВзвешивания", 2m);
                Platform.WaitUntil(() => (int)platform.Get("РежимАвтоВзвешивания") == 2, "the mode");

                // A command whose body has not all arrived holds the stand-in up, so the record's
                // read waits on the network when it is asked for the second time.
                using (TcpClient held = new TcpClient("127.0.0.1", new Uri(server.Url).Port))
                {
                    byte[] request = Encoding.ASCII.GetBytes("POST /RunCmd HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: 12\r\n\r\n");
                    held.GetStream().Write(request, 0, request.Length);
                    Thread.Sleep(300);
                    platform.Call("ВыбратьАвтоВзвешивание");
                    Thread.Sleep(300);
                    platform.Call("ВыбратьАвтоВзвешивание");
                }
                // After one event arrives, the extra 500 ms checks that the second call produces
                // no second event.
                Platform.WaitUntil(() => platform.Events("UpdateAutoVsvSelect").Length == 1, "UpdateAutoVsvSelect");
                Thread.Sleep(500);
                Assert.Single(platform.Events("UpdateAutoVsvSelect"));
                // Element 2 is the event's data, the selected record's CODE.
                Assert.Equal("000000017", platform.Events("UpdateAutoVsvSelect")[0][2]);
                Assert.Equal(1, platform.Get("АвтоВзвешиваниеВыбрано"));
                Assert.Equal("Щебень", platform.Call("ПолучитьПараметрАвтоВзвешивания", "gruz_name"));
                Assert.Equal("8480", platform.Call("ПолучитьПараметрАвтоВзвешивания", "Axis2"));
                Assert.Equal("", platform.Call("ПолучитьПараметрАвтоВзвешивания", "НетТакого"));
                for (int photo = 1; photo <= 4; photo++)
                {
                    Platform.AssertImage(platform.Call("ПолучитьФотоАвтоВзвешОтвес1", (decimal)photo), ImageFormat.Jpeg, 320, 240);
                    Platform.AssertImage(platform.Call("ПолучитьФотоАвтоВзвешОтвес2", (decimal)photo), ImageFormat.Jpeg, 320, 240);
                }
                Assert.Equal("", platform.Call("ПолучитьФотоАвтоВзвешОтвес1", 5m));
                Assert.Equal("", platform.Call("ПолучитьФотоАвтоВзвешОтвес2", 0m));

                // Even a document with every field empty clears the selection.
                platform.Call("ЗаписатьДокументВзвешивания", DocumentFields.Select(name => (object)"").ToArray());
                Platform.WaitUntil(() => (int)platform.Get("АвтоВзвешиваниеВыбрано") == 0, "the selection cleared");
                Assert.Equal("", platform.Call("ПолучитьПараметрАвтоВзвешивания", "CODE"));
            }
        }
    
        [Fact]
        public void NoNewWeighingOrARecordWithoutDateAndTimeIsNotSelected()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                Dictionary<string, object> data = server.Params;
                // With no new records, the selection call below must raise nothing.
                data["AutoVsv_CountNewRecord"] = 0;
                server.Params = data;
                platform.Open(server);
                platform.Call("ВыбратьАвтоВзвешивание");
                Thread.Sleep(500);
                Assert.Empty(platform.Events("UpdateAutoVsvSelect"));

                // The record has a CODE but no date or time. Waiting for the count of 1 ensures
                // that a refusal is due to the record itself, not to a stale count.
                server.Write("autovsv.json", "{ \"CODE\": \"000000018\" }");
                data["AutoVsv_CountNewRecord"] = 1;
                server.Params = data;
                Platform.WaitUntil(() => (int)platform.Get("КоличествоНовыхАвтоВзвешиваний") == 1, "a new weighing");
                platform.Call("ВыбратьАвтоВзвешивание");
                Thread.Sleep(500);
                Assert.Empty(platform.Events("UpdateAutoVsvSelect"));
                Assert.Equal(0, platform.Get("АвтоВзвешиваниеВыбрано"));
                Assert.Equal("", platform.Call("ПолучитьПараметрАвтоВзвешивания", "CODE"));
            }
        }
    }
}
