/*
 * Runs the add-in against a StandIn server whose params.json the tests rewrite while it is being
 * polled. The tests check that new readings reach the properties with matching Update events, that
 * polls lacking VesyName or returning empty parameters are not taken, and that each of the four
 * cameras gives its photo in four forms. The last test shows that errors reach the platform only
 * until ОтображатьОшибки is set to 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Threading;
using Xunit;

namespace AddIn.Tests
{
    public class ReadingsTest
    {
        [Fact]
        public void ChangedServerDataReachesThePropertiesWithItsEvents()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                platform.Open(server);
                // These values come from the params.json copied into the StandIn folder; Open has
                // already waited for the first good poll.
                Assert.Equal("12340", platform.Get("Масса"));
                Assert.Equal(10, platform.Get("Частота"));
                Assert.Equal("А123ВС", platform.Get("Камера1НомерТС"));
                Assert.Equal("0012345678", platform.Get("Считыватель1Идент"));

                // Params parses the file afresh, so this is a copy. Assigning it back rewrites the
                // whole file, and the add-in picks it up on a later poll.
                Dictionary<string, object> data = server.Params;
                data["Massa"] = "20480";
                data["CamNumbTS"] = "В456ОР";
                data["CountAxis"] = 3;
                data["MassaAxis2"] = "6900";
                server.Params = data;
                Platform.WaitUntil(() => (string)platform.Get("Масса") == "20480", "the new mass");
                Platform.WaitUntil(() => Array.Exists(platform.Events("UpdateMassa"), e => e[2] == "20480"), "UpdateMassa");
                // The event data is "В456ОР 77", not just the "В456ОР" that was written to
                // CamNumbTS.
                Platform.WaitUntil(() => Array.Exists(platform.Events("UpdateCamNumbTS"), e => e[2] == "В456ОР 77"), "UpdateCamNumbTS");
                Platform.WaitUntil(() => Array.Exists(platform.Events("UpdateAxis"), e => e[2] == "3"), "UpdateAxis");
                Assert.Equal("6900", platform.Get("МассаОси2"));
                // CountAxis was written as 3 and comes back from КолОсей as an int.
                Assert.Equal(3, platform.Get("КолОсей"));
                Assert.NotEmpty(platform.Events("ServerUpdateParam"));
            }
        }

        [Fact]
        public void PollsWithoutAScalesNameOrWithEmptyParametersAreNotTaken()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                Dictionary<string, object> data = server.Params;
                // Without VesyName, polls still run, as the photo events show, but their
                // parameters are not taken.
                data.Remove("VesyName");
                server.Params = data;
                platform.Call("ОткрытьСерверВесы", server.Url, false);
                Platform.WaitUntil(() => platform.Events("ServerUpdatePhoto").Length > 0, "the photos");
                // This gives later polls time to run before checking that none of them took the
                // parameters.
                Thread.Sleep(1200);
                Assert.Empty(platform.Events("ServerUpdateParam"));
                Assert.Equal("Сервер", platform.Get("Масса"));

                // An empty JSON object is reported as an error event containing that text, and it
                // is still not taken.
                server.Write("params.json", "{\r\n}\r\n");
                Platform.WaitUntil(() => Array.Exists(platform.Events("error"), e => e[2].Contains("вернул пустое значение параметров")), "the empty parameters' error");
                Assert.Empty(platform.Events("ServerUpdateParam"));

                // A wholly empty file leads to no update within 1500 ms; this test checks only
                // that.
                server.Write("params.json", "");
                Thread.Sleep(1500);
                Assert.Empty(platform.Events("ServerUpdateParam"));

                // With VesyName restored, a following poll is accepted and Масса takes the file's
                // value.
                data["VesyName"] = "Весы 1";
                server.Params = data;
                Platform.WaitUntil(() => (string)platform.Get("Масса") == "12340", "the mass");
            }
        }

        [Fact]
        public void EveryCameraGivesItsPhotoInFourForms()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                platform.Call("ОткрытьСерверВесы", server.Url, false);
                Platform.WaitUntil(() => platform.Events("ServerUpdatePhoto").Length > 0, "ServerUpdatePhoto");
                for (int camera = 1; camera <= 4; camera++)
                {
                    // The full-size photos are 320 by 240, as JPEG and as BMP.
                    Platform.AssertImage(platform.Call("ПолучитьФотоКамеры" + camera), ImageFormat.Jpeg, 320, 240);
                    Platform.AssertImage(platform.Call("ПолучитьФотоБМПКамеры" + camera), ImageFormat.Bmp, 320, 240);
                    // The picture is scaled to fit, keeping its shape.
                    Platform.AssertImage(platform.Call("ПолучитьФотоПоРазмеруКамеры" + camera, 160m, 160m), ImageFormat.Jpeg, 160, 120);
                    // For 200 by 75 the scale is min(200/320, 75/240) = 0.3125, giving 100 by 75.
                    Platform.AssertImage(platform.Call("ПолучитьФотоБМППоРазмеруКамеры" + camera, 200m, 75m), ImageFormat.Bmp, 100, 75);
                }
            }
        }

        [Fact]
        public void ErrorsReachThePlatformOnlyWhileShown()
        {
            string unreachable;
            using (StandIn server = new StandIn())
                unreachable = server.Url;
            using (Platform platform = new Platform())
            {
                platform.Call("ОткрытьСерверВесы", unreachable, false);
                // Each error's data contains the server URL followed by the path requested, here
                // GetParamsJson and later Img1.jpg.
                Platform.WaitUntil(() => Array.Exists(platform.Events("error"), e => e[2].Contains(unreachable + "GetParamsJson")), "the parameters' error");
                Platform.WaitUntil(() => Array.Exists(platform.Events("error"), e => e[2].Contains(unreachable + "Img1.jpg")), "the photos' error");
                // Failed polls leave the server shown as not open and Масса at its initial value.
                Assert.Equal(0, platform.Get("СерверОткрыт"));
                Assert.Equal("Сервер", platform.Get("Масса"));
                platform.Call("ВыходПользователя", "Иванов");
                // This is asserted without waiting, so the RunCmd error is raised before
                // ВыходПользователя returns.
                Assert.Contains(platform.Events("error"), e => e[2].Contains(unreachable + "RunCmd"));

                platform.Set("ОтображатьОшибки", 0m);
                int shown = platform.Events("error").Length;
                platform.Call("ВыходПользователя", "Иванов");
                Thread.Sleep(1500);
                // With ОтображатьОшибки at 0, the same failing call adds no error event, even
                // after waiting.
                Assert.Equal(shown, platform.Events("error").Length);
            }
        }
    }
}
