/*
 * Checks how the add-in presents itself to the platform before any server is involved: its info
 * value, its extension name, how names map to property and method numbers, and whether members are
 * writable or return values. It then does a first read, call and write. The assembly attribute
 * turns off parallel runs for every test in the assembly.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AddIn.Tests
{
    public class LoadTest
    {
        [Fact]
        public void PlatformLoadsRegistersAndFindsEveryMemberByName()
        {
            using (Platform platform = new Platform())
            {
                object[] info = new object[1];
                platform.InitDone.GetInfo(ref info);
                Assert.Equal(2000, info[0]);
                string name = "";
                platform.Extender.RegisterExtensionAs(ref name);
                Assert.Equal("1CToWebServer", name);

                // unknown starts at 0 rather than -1, so the two assertions below show that
                // FindProp and FindMethod write -1 for a name they do not know, instead of leaving
                // the value alone.
                int масса = -1, включен = -1, открыть = -1, unknown = 0, count = 0;
                platform.Extender.FindProp("Масса", ref масса);
                platform.Extender.FindProp("Включен", ref включен);
                platform.Extender.FindMethod("ОткрытьСерверВесы", ref открыть);
                platform.Extender.FindProp("НетТакого", ref unknown);
                Assert.Equal(-1, unknown);
                platform.Extender.FindMethod("НетТакого", ref unknown);
                Assert.Equal(-1, unknown);

                // writable starts true, so the first assertion proves that IsPropWritable actually
                // wrote false for Масса.
                bool writable = true;
                platform.Extender.IsPropWritable(масса, ref writable);
                Assert.False(writable);
                platform.Extender.IsPropWritable(включен, ref writable);
                Assert.True(writable);
                string propName = "", methodName = "";
                // GetPropName is given 1 and GetMethodName 0 here, and both still return the
                // Russian name.
                platform.Extender.GetPropName(масса, 1, ref propName);
                platform.Extender.GetMethodName(открыть, 0, ref methodName);
                Assert.Equal("Масса", propName);
                Assert.Equal("ОткрытьСерверВесы", methodName);
                // ОткрытьСерверВесы takes the URL and a bool, as the other tests call it, so
                // GetNParams must report 2.
                platform.Extender.GetNParams(открыть, ref count);
                Assert.Equal(2, count);
                // function starts true, so the assertion shows that HasRetVal reports
                // ОткрытьСерверВесы as a procedure.
                bool function = true;
                platform.Extender.HasRetVal(открыть, ref function);
                Assert.False(function);

                Assert.Equal("Сервер", platform.Get("Масса"));
                // ПолучитьПараметрАвтоВзвешивания is a function, so Platform.Call returns its
                // result; with no server opened, "CODE" gives an empty string.
                Assert.Equal("", platform.Call("ПолучитьПараметрАвтоВзвешивания", "CODE"));
                // The platform's numbers arrive as decimals and are converted to the property's type.
                platform.Set("ПериодОбновления", 250m);
                Assert.Equal(250, platform.Get("ПериодОбновления"));
            }
        }
    }
}
