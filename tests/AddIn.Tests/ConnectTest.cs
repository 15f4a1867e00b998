/*
 * Drives one add-in through opening and closing against a StandIn server, first with the two
 * methods and then by writing the Включен property. After each step it checks the Start, Stop,
 * ServerOpen and ServerClose events and the properties that step leaves.
 */
using Xunit;

namespace AddIn.Tests
{
    public class ConnectTest
    {
        [Fact]
        public void OpenCloseAndSwitchingOnAndOffReachTheServer()
        {
            using (StandIn server = new StandIn())
            using (Platform platform = new Platform())
            {
                platform.Call("ОткрытьСерверВесы", server.Url, false);
                // ServerOpen arrives from the add-in while the test runs, so it is polled rather
                // than asserted at once; its source field is the extension name and its data field
                // is the URL.
                Platform.WaitUntil(() => platform.Events("ServerOpen").Length == 1, "ServerOpen");
                Assert.Single(platform.Events("Start"));
                Assert.Equal(server.Url, platform.Events("ServerOpen")[0][2]);
                Assert.Equal("1CToWebServer", platform.Events("ServerOpen")[0][0]);
                Assert.Equal(1, platform.Get("СерверОткрыт"));
                Assert.Equal(1, platform.Get("Включен"));
                // ИмяВесов changes only after a poll of the server succeeds, so this wait also
                // proves the server is being read.
                Platform.WaitUntil(() => (string)platform.Get("ИмяВесов") == "Весы 1", "the scales' name");

                platform.Call("ЗакрытьСерверВесы");
                Assert.Single(platform.Events("Stop"));
                Assert.Single(platform.Events("ServerClose"));
                Assert.Equal(0, platform.Get("СерверОткрыт"));
                Assert.Equal(0, platform.Get("Включен"));
                // Once closed, Масса reads "Сервер" again, the same value a newly loaded add-in
                // shows.
                Assert.Equal("Сервер", platform.Get("Масса"));

                // The value is the decimal 1m, as the platform passes it, and it opens the server
                // again without a method call, so ServerOpen and Start now count two.
                platform.Set("Включен", 1m);
                Platform.WaitUntil(() => platform.Events("ServerOpen").Length == 2, "ServerOpen again");
                Assert.Equal(2, platform.Events("Start").Length);
                platform.Set("Включен", 0m);
                Assert.Equal(2, platform.Events("Stop").Length);
                Assert.Equal(0, platform.Get("СерверОткрыт"));
            }
        }
    }
}
