/*
 * Polls an HTTP device server from two background threads and reports what it finds through one
 * event. Setting Url derives every endpoint address. Start then runs one loop that fetches and
 * deserializes a JSON parameter set and another that downloads four image files, each pausing
 * between passes. The parameter loop keeps the previous snapshot so UpdateEvents can raise one
 * named event per changed field, and both loops share ServerIsOpen so the open notification is
 * raised once. Stop aborts both loops, resets the parameters and raises the stop and close events,
 * while a separate synchronous call fetches the second parameter set on demand.
 */
using System;
using System.Linq;
using System.Text;

using System.Threading;

using System.IO;
using System.Net;
using System.Drawing;

namespace AddIn
{
    public class Engine
    {
         /// <summary>
         /// Setting this rebuilds the derived endpoint addresses. Assigning the public _url field
         /// directly skips that and leaves them unchanged. A null value throws
         /// NullReferenceException at EndsWith.
         /// </summary>
         public String Url
         {
            get
            {
                return _url;
            }
            set
            {
                _url = value;

                FullUrlParams = "";
                FullUrlParamsAutoVsv = "";
                if (_url.EndsWith("/"))
                {
                    FullUrlParams = _url + "GetParamsJson";
                    FullUrlParamsAutoVsv = _url + "GetParamsAutoVsvJson";
                    FullUrlPhotoJpeg1 = _url + "Img1.jpg";
                    FullUrlPhotoJpeg2 = _url + "Img2.jpg";
                    FullUrlPhotoJpeg3 = _url + "Img3.jpg";
                    FullUrlPhotoJpeg4 = _url + "Img4.jpg";

                    FullUrlPhotoAutoVsv1 = _url + "ImgAutoVsv1.jpg";
                    FullUrlPhotoAutoVsv2 = _url + "ImgAutoVsv2.jpg";
                    FullUrlPhotoAutoVsv3 = _url + "ImgAutoVsv3.jpg";
                    FullUrlPhotoAutoVsv4 = _url + "ImgAutoVsv4.jpg";

                    FullUrlPhotoAutoVsv1_2 = _url + "ImgAutoVsv1_2.jpg";
                    FullUrlPhotoAutoVsv2_2 = _url + "ImgAutoVsv2_2.jpg";
                    FullUrlPhotoAutoVsv3_2 = _url + "ImgAutoVsv3_2.jpg";
                    FullUrlPhotoAutoVsv4_2 = _url + "ImgAutoVsv4_2.jpg";

                    FullUrlCommand = _url + "RunCmd";
                }
                else
                {
                    FullUrlParams = _url + "/GetParamsJson";
                    FullUrlParamsAutoVsv = _url + "/GetParamsAutoVsvJson";
                    FullUrlPhotoJpeg1 = _url + "/Img1.jpg";
                    FullUrlPhotoJpeg2 = _url + "/Img2.jpg";
                    FullUrlPhotoJpeg3 = _url + "/Img3.jpg";
                    FullUrlPhotoJpeg4 = _url + "/Img4.jpg";

                    FullUrlPhotoAutoVsv1 = _url + "/ImgAutoVsv1.jpg";
                    FullUrlPhotoAutoVsv2 = _url + "/ImgAutoVsv2.jpg";
                    FullUrlPhotoAutoVsv3 = _url + "/ImgAutoVsv3.jpg";
                    FullUrlPhotoAutoVsv4 = _url + "/ImgAutoVsv4.jpg";

                    FullUrlPhotoAutoVsv1_2 = _url + "/ImgAutoVsv1_2.jpg";
                    FullUrlPhotoAutoVsv2_2 = _url + "/ImgAutoVsv2_2.jpg";
                    FullUrlPhotoAutoVsv3_2 = _url + "/ImgAutoVsv3_2.jpg";
                    FullUrlPhotoAutoVsv4_2 = _url + "/ImgAutoVsv4_2.jpg";

                    FullUrlCommand = _url + "/RunCmd";
                }
            }
        }

        /// <summary>
        /// Latest parameter snapshot. Each pass replaces the whole object rather than editing it,
        /// so a reader on another thread sees either the old object or the new one.
        /// </summary>
        public VesyParams Params;
        /// <summary>
        /// Snapshot from the previous pass. UpdateEvents diffs against it, so it must be non-null
        /// when that runs.
        /// </summary>
        public VesyParams ParamsOld;
        /// <summary>
        /// Filled only by CollectAutoVsvParams, and holds a fresh default object after any failure.
        /// </summary>
        public VesyAutoVsvParams AutoVsvParams;
        public bool DebugMode = false;

        /// <summary>
        /// Raised with the debug flag, a source tag, an event name and a text value. A handler must
        /// be attached before Start: every raise here is made without a null check, and raising an
        /// event that has no handlers throws NullReferenceException.
        /// </summary>
        public event ExternalEventHandler SendExternalEvent;

        /// <summary>
        /// 1 between Start and Stop. Stop checks it so the stop event is sent only once even if
        /// Stop runs twice.
        /// </summary>
        public int IsOn = 0;
        /// <summary>
        /// Extra delay added after the fixed pause of each parameter pass; zero or less adds none.
        /// Example: 300 here gives 200 + 300 = 500 ms after a good pass, and 1000 + 300 after a
        /// failed one.
        /// </summary>
        public int UpdatePeriodMs = 0;
        /// <summary>
        /// The same kind of extra delay for the image loop, added after _photoTimeout or after the
        /// error pause.
        /// </summary>
        public int UpdatePeriodMsPhoto = 0;
        public int ShowErrors = 0;
        /// <summary>
        /// Set from 0 to 1 by whichever loop first completes a clean pass, which makes the open
        /// event fire once per session. Stop sets it back to 0. GetPhoto also reads it to choose
        /// its client.
        /// </summary>
        public int ServerIsOpen = 0;
        public int AutoVsv_Selected = 0;
        public int AutoVsv_StartRead = 0;

        public String _url = "";
        public String FullUrlParams = "";
        public String FullUrlParamsAutoVsv = "";
        String FullUrlPhotoJpeg1 = "";
        String FullUrlPhotoJpeg2 = "";
        String FullUrlPhotoJpeg3 = "";
        String FullUrlPhotoJpeg4 = "";

        public String FullUrlPhotoAutoVsv1 = "";
        public String FullUrlPhotoAutoVsv2 = "";
        public String FullUrlPhotoAutoVsv3 = "";
        public String FullUrlPhotoAutoVsv4 = "";

        public String FullUrlPhotoAutoVsv1_2 = "";
        public String FullUrlPhotoAutoVsv2_2 = "";
        public String FullUrlPhotoAutoVsv3_2 = "";
        public String FullUrlPhotoAutoVsv4_2 = "";

        public String FullUrlCommand = "";

        /// <summary>
        /// Pauses in milliseconds: after a good parameter pass, after a good image pass, and after
        /// a failed pass of either loop.
        /// </summary>
        public int _paramsTimeout = 200;
        public int _photoTimeout = 100;
        public int _timeOutIfErrorInMilliseconds = 1000;

        public byte[] btImgBmp1;
        public byte[] btImgBmp2;
        public byte[] btImgBmp3;
        public byte[] btImgBmp4;

        /// <summary>
        /// Latest downloads from CollectPhoto. An image whose download failed is an empty array,
        /// not null, while the other three keep their new data.
        /// </summary>
        public byte[] btImgJpeg1;
        public byte[] btImgJpeg2;
        public byte[] btImgJpeg3;
        public byte[] btImgJpeg4;


        public byte[] btImgJpegAutoVsv1;
        public byte[] btImgJpegAutoVsv2;
        public byte[] btImgJpegAutoVsv3;
        public byte[] btImgJpegAutoVsv4;

        public byte[] btImgJpegAutoVsv1_2;
        public byte[] btImgJpegAutoVsv2_2;
        public byte[] btImgJpegAutoVsv3_2;
        public byte[] btImgJpegAutoVsv4_2;

        /// <summary>
        /// The two polling loops. They loop forever and end only through Abort in Stop.
        /// </summary>
        Thread threadParams;
        Thread threadPhoto;

        /// <summary>
        /// Uses reflection on the internal settings of System.Net to set their private
        /// useUnsafeHeaderParsing flag. That lets the HTTP client accept responses with
        /// nonconforming headers instead of throwing, and the change applies to the whole process.
        /// Returns true only when the assembly, the internal type, the static Section value and the
        /// field are all found; otherwise it returns false without setting anything.
        /// </summary>
        public static bool ToggleAllowUnsafeHeaderParsing(bool enable)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(typeof(System.Net.Configuration.SettingsSection));
            if (assembly != null)
            {
                Type settingsSectionType = assembly.GetType("System.Net.Configuration.SettingsSectionInternal");
                if (settingsSectionType != null)
                {
                    // Section is a non-public static property, so it is read with no target
                    // object. The flag is an instance field of the object it returns.
                    object section = settingsSectionType.InvokeMember("Section", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.NonPublic, null, null, new object[] { });
                    if (section != null)
                    {
                        System.Reflection.FieldInfo aUnsafeHeaderParsing = settingsSectionType.GetField("useUnsafeHeaderParsing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        if (aUnsafeHeaderParsing != null)
                        {
                            aUnsafeHeaderParsing.SetValue(section, enable);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Enables lenient header parsing before any request is made, and ignores the toggle's
        /// result. Params is seeded so that ClearParams and the first pass's diff have an object to
        /// work with.
        /// </summary>
        public Engine()
        {
            ToggleAllowUnsafeHeaderParsing(true);
            Params = new VesyParams();
        }
        /// <summary>
        /// Body of the parameter thread. A transport failure, the bare empty-object body or a parse
        /// failure counts as an error and resets Params through ClearParams. Otherwise the new
        /// snapshot is swapped in and change events are raised. Each pass then pauses before the
        /// next.
        /// </summary>
        void CollectParams()
        {
            while (true)
            {
                bool WasError = false;
                WebClient Client = new ExtendedWebClient();
                String Data = "";

                try
                {
                    // The body is decoded with the process's default encoding rather than one
                    // taken from the response headers.
                    using (Stream ReceiveStream = Client.OpenRead(FullUrlParams))
                    using (System.IO.StreamReader Reader = new System.IO.StreamReader(ReceiveStream, System.Text.Encoding.Default))
                        Data = Reader.ReadToEnd();
                }
                catch (Exception e)
                {
                    SendExternalEvent(DebugMode, "1CToWebServer", "error", String.Format("сервер {0} недоступен по причине: {1}", FullUrlParams, e.Message));
                    Data = "";
                    WasError = true;
                }

                // This is an exact match only: a body of "{", CR LF, "}", CR LF counts as empty,
                // while other spellings of an empty object go on to parsing.
                if (Data == "{\r\n}\r\n")
                {
                    SendExternalEvent(DebugMode, "1CToWebServer", "error", String.Format("сервер {0} вернул пустое значение параметров", Url));
                    WasError = true;
                }

                VesyParams NewParams = new VesyParams();
                if (!WasError)
                {
                    try
                    {
                        System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                        // A null result from the serializer becomes a default object, so Params is
                        // never set to null here.
                        NewParams = serializer.Deserialize<VesyParams>(Data) ?? new VesyParams();
                        // The old snapshot must be saved before Params is replaced, so that
                        // UpdateEvents compares the previous pass with this one.
                        ParamsOld = Params;
                        Params = NewParams;
                        UpdateEvents();
                    }
                    catch (Exception e)
                    {
                        SendExternalEvent(DebugMode, "1CToWebServer", "error", String.Format("Ошибка парсинга json параметров сервера {0} по причине {1}", FullUrlParams, e.Message));
                        WasError = true;
                    }
                }

                // This is checked after the swap, so a reply with an empty VesyName has already
                // raised its change events before it is treated as an error and cleared. A null
                // VesyName does not equal "" and passes.
                if (Params.VesyName == "")
                {
                    WasError = true;
                }

                // After a clear, the next good pass diffs against the cleared object, so every
                // field that differs from its default, Massa included, is reported again.
                if (WasError)
                    ClearParams();
                // CompareExchange changes 0 to 1 and returns the old value. Only the first success
                // across both loops sees 0 and raises the open event.
                if (!WasError && Interlocked.CompareExchange(ref ServerIsOpen, 1, 0) == 0)
                {
                    SendExternalEvent(DebugMode, "1CToWebServer", "ServerOpen", Url);
                }
                if (!WasError)
                {
                    // Raised on every good pass, whether or not any field changed.
                    SendExternalEvent(DebugMode, "1CToWebServer", "ServerUpdateParam", "");
                }
                Thread.Sleep(WasError ? _timeOutIfErrorInMilliseconds : _paramsTimeout);
                if (UpdatePeriodMs > 0)
                    Thread.Sleep(UpdatePeriodMs);
            } // end while (true)
        }
        /// <summary>
        /// Fetches the second parameter set once and synchronously, with the same error rules as
        /// the parameter loop but no change events. Returns true on success; on failure
        /// AutoVsvParams holds a fresh default object.
        /// </summary>
        public bool CollectAutoVsvParams()
        {
            bool WasError = false;
            WebClient Client = new ExtendedWebClient();
            String Data = "";

            try
            {
                using (Stream ReceiveStream = Client.OpenRead(FullUrlParamsAutoVsv))
                using (System.IO.StreamReader Reader = new System.IO.StreamReader(ReceiveStream, System.Text.Encoding.Default))
                    Data = Reader.ReadToEnd();
            }
            catch (Exception e)
            {
                SendExternalEvent(DebugMode, "1CToWebServer", "error", String.Format("сервер {0} недоступен по причине: {1}", FullUrlParamsAutoVsv, e.Message));
                Data = "";
                WasError = true;
            }

            if (Data == "{\r\n}\r\n")
            {
                SendExternalEvent(DebugMode, "1CToWebServer", "error", String.Format("сервер {0} вернул пустое значение параметров", Url));
                WasError = true;
            }

            AutoVsvParams = new VesyAutoVsvParams();
            if (!WasError)
            {
                try
                {
                    System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    AutoVsvParams = serializer.Deserialize<VesyAutoVsvParams>(Data) ?? new VesyAutoVsvParams();
                }
                catch (Exception e)
                {
                    SendExternalEvent(DebugMode, "1CToWebServer", "error", String.Format("Ошибка парсинга json параметров сервера {0} по причине {1}", FullUrlParamsAutoVsv, e.Message));
                    WasError = true;
                }
            }

            
            if (WasError)
                AutoVsvParams = new VesyAutoVsvParams();
            
            return !WasError;
        }
        /// <summary>
        /// Compares each watched field of ParamsOld and Params with != and raises one event per
        /// change, carrying the new value. Paired camera fields send number and region joined by a
        /// space: number "A123" with region "77" sends "A123 77", whichever of the two changed.
        /// </summary>
        public void UpdateEvents()
        {
            if (ParamsOld.Massa != Params.Massa)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateMassa", Params.Massa);
            if (ParamsOld.Freq != Params.Freq)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateFreq", Params.Freq.ToString() );
            if (ParamsOld.Stab != Params.Stab)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdatefSTABIL", Params.Stab.ToString() );
            if (ParamsOld.StateVesyName != Params.StateVesyName)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateStateVesyName", Params.StateVesyName);
            if (ParamsOld.fCamRecognTS != Params.fCamRecognTS)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateCamRecognTS", Params.fCamRecognTS.ToString() );
            if (ParamsOld.CamNumbTS != Params.CamNumbTS)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateCamNumbTS", Params.CamNumbTS + " " + Params.CamRegTS);
            if (ParamsOld.CamRegTS != Params.CamRegTS)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateCamRegTS", Params.CamNumbTS + " " + Params.CamRegTS);
            if (ParamsOld.CamNumbPricep != Params.CamNumbPricep)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateCamNumbPricep", Params.CamNumbPricep + " " + Params.CamRegPricep);
            if (ParamsOld.CamRegPricep != Params.CamRegPricep)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateCamRegPricep", Params.CamNumbPricep + " " + Params.CamRegPricep);
            if (ParamsOld.Cam1RecognTS != Params.Cam1RecognTS)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateCam1RecognTS", Params.Cam1RecognTS.ToString() );
            if (ParamsOld.Cam2RecognTS != Params.Cam2RecognTS)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateCam2RecognTS", Params.Cam2RecognTS.ToString() );
            if (ParamsOld.Cam3RecognTS != Params.Cam3RecognTS)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateCam3RecognTS", Params.Cam3RecognTS.ToString() );
            if (ParamsOld.Cam4RecognTS != Params.Cam4RecognTS)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateCam4RecognTS", Params.Cam4RecognTS.ToString() );
            if (ParamsOld.AutoVsv_UpdateDateTime != Params.AutoVsv_UpdateDateTime)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateAutoVsv", Params.AutoVsv_UpdateDateTime);
            if (ParamsOld.SHIT1_ID_Time != Params.SHIT1_ID_Time)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateShit1", Params.SHIT1_ID_Time);
            if (ParamsOld.SHIT2_ID_Time != Params.SHIT2_ID_Time)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateShit2", Params.SHIT2_ID_Time);
            if (ParamsOld.CountAxis != Params.CountAxis)
                SendExternalEvent(DebugMode, "1CToWebServer", "UpdateAxis", Params.CountAxis.ToString() );

        }
        /// <summary>
        /// Downloads one image. On failure it raises an error event, sets WasError and returns an
        /// empty array. It never sets WasError to false, so a caller that passes one flag to
        /// several calls learns whether any of them failed.
        /// </summary>
        public byte[] GetPhoto(String FullUrlPhoto, ref bool WasError)
        {
            try
            {

                // Once the server is marked open, the ExtendedWebClient is used; before that, a
                // plain WebClient that is disposed after the download.
                if (ServerIsOpen == 1)
                {
                    ExtendedWebClient wc = new ExtendedWebClient();
                    return wc.DownloadData(FullUrlPhoto);
                }
                else
                {
                    using (WebClient wc = new WebClient())
                    {
                        return wc.DownloadData(FullUrlPhoto);
                    }
                }
            }
            catch (Exception e)
            {
                SendExternalEvent(DebugMode, "1CToWebServer", "error", String.Format("при чтении GetPhoto,  {0} недоступен по причине: {1}", FullUrlPhoto, e.Message));
                WasError = true;
            }
            return new byte[0];
        }
        /// <summary>
        /// Decodes image bytes with System.Drawing and re-encodes them as BMP. The source stream
        /// stays open until the image is disposed, as Image.FromStream needs. An empty or
        /// undecodable array, such as a failed GetPhoto's result, makes FromStream throw
        /// ArgumentException.
        /// </summary>
        public byte[] GetBmpFromJpg(byte[] JpgSrc)
        {
            using (MemoryStream memstr = new MemoryStream(JpgSrc))
            using (Image img = Image.FromStream(memstr, false))
            using (MemoryStream ms = new MemoryStream())
            {
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Body of the image thread. Each pass downloads the four images in turn into btImgJpeg1 to
        /// btImgJpeg4 with one shared error flag, so a single failure fails the whole pass: the
        /// open and update events are skipped and the longer pause is taken.
        /// </summary>
        void CollectPhoto()
        {
            while (true)
            {
                bool WasError = false;

                btImgJpeg1 = GetPhoto(FullUrlPhotoJpeg1, ref WasError);
                btImgJpeg2 = GetPhoto(FullUrlPhotoJpeg2, ref WasError);
                btImgJpeg3 = GetPhoto(FullUrlPhotoJpeg3, ref WasError);
                btImgJpeg4 = GetPhoto(FullUrlPhotoJpeg4, ref WasError);

                if (!WasError && Interlocked.CompareExchange(ref ServerIsOpen, 1, 0) == 0)
                {
                    SendExternalEvent(DebugMode, "1CToWebServer", "ServerOpen", Url);
                }
                if (!WasError)
                {
                    SendExternalEvent(DebugMode, "1CToWebServer", "ServerUpdatePhoto", "");
                }
                Thread.Sleep(WasError ? _timeOutIfErrorInMilliseconds : _photoTimeout);
                if (UpdatePeriodMsPhoto > 0)
                    Thread.Sleep(UpdatePeriodMsPhoto);
            } // end while (true)
        }
        /// <summary>
        /// Uses empty arrays rather than null, so readers can test Length.
        /// </summary>
        public void ClearPhoto()
        {
            btImgJpeg1 = new byte[0];
            btImgJpeg2 = new byte[0];
            btImgJpeg3 = new byte[0];
            btImgJpeg4 = new byte[0];
        }
        /// <summary>
        /// Massa gets fixed placeholder text that stands in for a weight while no data is present.
        /// </summary>
        public void ClearParams()
        {
            Params = new VesyParams();
            Params.Massa = "Сервер";
        }
        /// <summary>
        /// If an earlier thread is still alive, even asleep between passes or waiting on the
        /// network, Stop is called first so that two pollers never write the same fields at once.
        /// </summary>
        public void Start()
        {
            // On the first call both threads are null and Stop is skipped.
            if (threadParams != null)
            if (threadParams.IsAlive || threadPhoto.IsAlive)
                Stop();

            threadParams = new Thread(new ThreadStart(CollectParams));
            threadParams.Start();

            if (threadPhoto != null)
                if (threadPhoto.ThreadState == ThreadState.Running)
                    Stop();


            threadPhoto = new Thread(new ThreadStart(CollectPhoto));
            threadPhoto.Start();


            // Set only after both threads have started, so a later Stop sends the stop event.
            IsOn = 1;

            SendExternalEvent(DebugMode, "1CToWebServer", "Start", "");
        }
        /// <summary>
        /// Needs a prior Start, since it calls Abort on both threads without null checks. Abort
        /// raises ThreadAbortException in each loop and ends it even during a sleep or a pending
        /// request.
        /// </summary>
        public void Stop()
        {
            threadParams.Abort();
            threadPhoto.Abort();

            // Resets the snapshot, so readers see the placeholder once polling has stopped.
            ClearParams();

            if (IsOn == 1)
            {
                SendExternalEvent(DebugMode, "1CToWebServer", "Stop", "");
                IsOn = 0;
            }

            // The close event is sent only if a loop had reached the server.
            if (ServerIsOpen == 1)
            {
                SendExternalEvent(DebugMode, "1CToWebServer", "ServerClose", Url);
                ServerIsOpen = 0;
            }
        }
    }
}
