/*
 * Wraps one Engine so a COM client can drive a scale server. Read-only properties return values
 * from engine.Params or other engine fields at the moment they are read. Command methods build a
 * form and post it to engine.FullUrlCommand, and report any failure as an "error" event through
 * OnExternalEvent instead of throwing. A caller normally calls ОткрытьСерверВесы first, which
 * writes the URL, timeouts and periods and then starts the engine, and finishes with
 * ЗакрытьСерверВесы. Camera pictures are the engine's JPEG byte arrays, returned as Base64 either
 * unchanged, re-encoded as BMP, or scaled by ResizeImage. Auto-weighing is a three-step exchange:
 * ВыбратьАвтоВзвешивание fills engine state on a worker and sets engine.AutoVsv_Selected, the
 * getters read that state, and a successful document save clears the selection.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace AddIn
{
    /// <summary>
    /// COM-visible add-in. Every command to the scale server is a form POST to engine.FullUrlCommand
    /// whose "Name" field selects the operation. Most commands run on their own thread so the
    /// calling platform does not wait for the network.
    /// </summary>
    [ProgId("AddIn.1CToWebServer")]
    [ClassInterface(ClassInterfaceType.None)]
    public class AddIn_1CToWebServer : AddIn, I1CToWebServer
    {
        /// <summary>
        /// The single Engine this add-in wraps. The constructor creates it and nothing replaces it,
        /// so every property and command reads or writes this one instance, including from the
        /// worker threads the commands start.
        /// </summary>
        Engine engine;

        /// <summary>
        /// Each command stores the Thread it has just started in its field, replacing any earlier
        /// thread without waiting for it. Two quick calls can therefore have two POSTs in flight,
        /// and the server may receive them in either order. Only threadGetRecordAutoVsv is read
        /// back, to stop auto-weighing reads from overlapping.
        /// </summary>
        Thread threadSetUDVVOut;
        Thread threadLogin;
        Thread threadLogout;
        Thread threadSetEmul;
        Thread threadSetNull;
        Thread threadSaveDocument;
        Thread threadSaveDocumentParam;
        Thread threadSetVsv;
        Thread threadSetModeAutoVsv;
        Thread threadGetRecordAutoVsv;
        Thread threadSetDopusk;
        Thread threadSetAxis;

        /// <summary>
        /// Time of the last accepted emulation command, compared by УстановитьЭмуляциюПоказаний. It
        /// starts at construction time, so a non-"0" value sent within 300 ms of creating the
        /// object is dropped as well.
        /// </summary>
        DateTime saveTimeCommandSetEmul = DateTime.Now;

        public AddIn_1CToWebServer()
      {
            engine = new Engine();
            // Debug mode starts off, so events take the ShowErrors path until ОткрытьСерверВесы
            // applies the caller's debug flag.
            engine.DebugMode = false;
            // All engine errors and notices pass through OnExternalEvent, so the debug and
            // ShowErrors rules apply to them too.
            engine.SendExternalEvent += new ExternalEventHandler(OnExternalEvent);
        }

        /// <summary>
        /// Handles every event from the engine and from the command methods. In debug mode it shows
        /// a blocking message box on the thread that raised the event; for the threaded commands
        /// that is the worker, so the caller is not held. Otherwise the event goes to asyncEvent
        /// only when ShowErrors is exactly 1. Any other value drops it, and that includes the
        /// "UpdateAutoVsvSelect" notice as well as errors.
        /// </summary>
        public void OnExternalEvent(bool debugMode, string source, string message, string data)
      {
            if (debugMode)
          {
                System.Windows.Forms.MessageBox.Show(String.Format("{0}, {1}, {2}", source, message, data));
            }
            else
          {
                if (engine.ShowErrors == 1)
                    asyncEvent.ExternalEvent(source, message, data);
            }
        }

        /// <summary>
        /// The setter acts only when the new value differs from engine.IsOn. A value of 1 calls
        /// engine.Start directly, with whatever URL and timeouts the engine already holds. Any
        /// other differing value stops the engine, so assigning 2 while IsOn is 0 still calls
        /// ЗакрытьСерверВесы. Starting this way sets no URL or periods, unlike ОткрытьСерверВесы.
        /// </summary>
        public int Включен
      {
            get
          {
                return engine.IsOn;
            }
            set
          {
                if (engine.IsOn != value)
              {
                    if (value == 1)
                        engine.Start();
                    else
                        ЗакрытьСерверВесы();
                }
            }
        }

        /// <summary>
        /// Passes the value through to engine.UpdatePeriodMs, and skips the write when it is
        /// unchanged. ОткрытьСерверВесы resets it to 0.
        /// </summary>
        public int ПериодОбновления
      {
            get
          {
                return engine.UpdatePeriodMs;
            }
            set
          {
                if (engine.UpdatePeriodMs != value)
              {
                  engine.UpdatePeriodMs = value;
              }
            }
        }

        /// <summary>
        /// Same pass-through for the photo update period, which is also reset to 0 on open.
        /// </summary>
        public int ПериодОбновленияФото
      {
            get
          {
                return engine.UpdatePeriodMsPhoto;
            }
            set
          {
                if (engine.UpdatePeriodMsPhoto != value)
              {
                    engine.UpdatePeriodMsPhoto = value;
              }
            }
        }

        /// <summary>
        /// OnExternalEvent compares this value with 1 to decide whether non-debug events reach the
        /// caller. ОткрытьСерверВесы sets it to 1; any other value silences both errors and
        /// notices.
        /// </summary>
        public int ОтображатьОшибки
      {
            get
          {
                return engine.ShowErrors;
            }
            set
          {
                if (engine.ShowErrors != value)
              {
                    engine.ShowErrors = value;
              }
            }
        }

        public int СерверОткрыт
      {
            get
          {
                return engine.ServerIsOpen;
            }
        }

        /// <summary>
        /// This getter and most of the others down to КолОсей return the engine's current field
        /// value and cache nothing here. Two reads in a row can therefore differ if the engine
        /// changes its Params between them.
        /// </summary>
        public string ИмяВесов
      {
            get
          {
                return engine.Params.VesyName;
            }
        }

        public string Масса
      {
            get
          {
                return engine.Params.Massa;
            }
        }

        public int Частота
        {
            get
            {
                return engine.Params.Freq;
            }
        }
        
        public int Стабил
        {
            get
            {
                return engine.Params.Stab;
            }
        }

        public int ЭмуляцияПоказаний
      {
            get
          {
                return engine.Params.Emul;
          }
        }

        public int ТипЛицензии
      {
            get
          {
                return engine.Params.RegId;
            }
        }

        public string РасшифровкаСостоянияВесов
        {
            get
            {
                return engine.Params.StateVesySt;
            }
        }

        public string ИмяСостоянияВесов
        {
            get
            {
                return engine.Params.StateVesyName;
            }
        }

        public int КамераНайденНомер
        {
            get
          {
                return engine.Params.fCamRecognTS;
            }
        }

        public string КамераНомерТС
        {
            get
            {
                return engine.Params.CamNumbTS;
            }
        }
        
        public string КамераРегионТС
        {
            get
            {
                return engine.Params.CamRegTS;
            }
        }
        
        public string КамераНомерПрицеп
        {
            get
            {
                return engine.Params.CamNumbPricep;
            }
        }
        
        public string КамераРегионПрицеп
        {
            get
            {
                return engine.Params.CamRegPricep;
            }
        }

        public string Считыватель1ВремяИдент
        {
            get
            {
                return engine.Params.SHIT1_ID_Time;
            }
        }
        
        public string Считыватель1Идент
        {
            get
            {
                return engine.Params.SHIT1_ID;
            }
        }
        
        public string Считыватель2ВремяИдент
        {
            get
            {
                return engine.Params.SHIT2_ID_Time;
            }
        }
        
        public string Считыватель2Идент
        {
            get
            {
                return engine.Params.SHIT2_ID;
            }
        }
        
        public int УДВВ_Частота
        {
            get
            {
                return engine.Params.UDVV_FREQ;
            }
        }
        
        public string УДВВ_СостояниеВыходы
        {
            get
            {
                return engine.Params.UDVV_Out;
            }
        }
        
        public string УДВВ_СостояниеВходы
        {
            get
            {
                return engine.Params.UDVV_In;
            }
        }
        
        /// <summary>
        /// Each of the four cameras exposes the same seven values (state, frequency, recognition
        /// flag, time, plate number, region and direction), each read from that camera's own Params
        /// fields.
        /// </summary>
        public int Камера1Состояние
        {
            get
            {
                return engine.Params.Cam1State;
            }
        }

        public string Камера1Частота
        {
            get
            {
                return engine.Params.Cam1Freq;
            }
        }

        public int Камера1НайденНомер
        {
            get
            {
                return  engine.Params.Cam1RecognTS;
            }
        }

        public string Камера1ВремяИдент
        {
            get
            {
                return engine.Params.Cam1TimeRecNumb;
            }
        }

        public string Камера1НомерТС
        {
            get
            {
                return engine.Params.Cam1NumbTS;
            }
        }

        public string Камера1РегионТС
        {
            get
            {
                return engine.Params.Cam1RegTS;
            }
        }

        public int Камера1Направление
        {
            get
            {
                return engine.Params.Cam1DirectTS;
            }
        }

        public int Камера2Состояние
        {
            get
            {
                return engine.Params.Cam2State;
            }
        }

        public string Камера2Частота
        {
            get
            {
                return engine.Params.Cam2Freq;
            }
        }

        public int Камера2НайденНомер
        {
            get
            {
                return engine.Params.Cam2RecognTS;
            }
        }

        public string Камера2ВремяИдент
        {
            get
            {
                return  engine.Params.Cam2TimeRecNumb;
            }
        }

        public string Камера2НомерТС
        {
            get
            {
                return engine.Params.Cam2NumbTS;
            }
        }

        public string Камера2РегионТС
        {
            get
            {
                return engine.Params.Cam2RegTS;
            }
        }

        public int Камера2Направление
        {
            get
            {
                return engine.Params.Cam2DirectTS;
            }
        }
        
        public int Камера3Состояние
        {
            get
            {
                return engine.Params.Cam3State;
            }
        }

        public string Камера3Частота
        {
            get
            {
                return engine.Params.Cam3Freq;
            }
        }

        public int Камера3НайденНомер
        {
            get
            {
                return engine.Params.Cam3RecognTS;
            }
        }
 
        public string Камера3ВремяИдент
        {
            get
            {
                return engine.Params.Cam3TimeRecNumb;
            }
        }

        public string Камера3НомерТС
        {
            get
            {
                return engine.Params.Cam3NumbTS;
            }
        }

        public string Камера3РегионТС
        {
            get
            {
                return engine.Params.Cam3RegTS;
            }
        }

        public int Камера3Направление
        {
            get
            {
                return engine.Params.Cam3DirectTS;
            }
        }
        
        public int Камера4Состояние
        {
            get
            {
                return engine.Params.Cam4State;
            }
        }

        public string Камера4Частота
        {
            get
            {
                return  engine.Params.Cam4Freq;
            }
        }

        public int Камера4НайденНомер
        {
            get
            {
                return engine.Params.Cam4RecognTS;
            }
        }

        public string Камера4ВремяИдент
        {
            get
            {
                return engine.Params.Cam4TimeRecNumb;
            }
        }

        public string Камера4НомерТС
        {
            get
            {
                return engine.Params.Cam4NumbTS;
            }
        }

        public string Камера4РегионТС
        {
            get
            {
                return engine.Params.Cam4RegTS;
            }
        }

        public int Камера4Направление
        {
            get
            {
                return engine.Params.Cam4DirectTS;
            }
        }
        
        public int РежимАвтоВзвешивания
        {
            get
            {
                return  engine.Params.AutoVsv_Mode;
            }        
        }

        public int КоличествоНовыхАвтоВзвешиваний
        {
            get
            {
                return engine.Params.AutoVsv_CountNewRecord;
            }        
        }

        public string ДатаВремяАвтоВзвешивания
        {
            get
            {
                return  engine.Params.AutoVsv_UpdateDateTime;
            }
        }
        
        /// <summary>
        /// Reads engine.AutoVsv_Selected directly rather than through Params. It becomes 1 only
        /// when CollectGetRecordAutoVsv finishes with its failure flag clear. It returns to 0 when
        /// a new read starts, when ОткрытьСерверВесы runs, or after a document save succeeds.
        /// </summary>
        public int АвтоВзвешиваниеВыбрано
        {
            get
            {
                return engine.AutoVsv_Selected;
            }        
        }

        public string РасшифровкаСостоянияПроезда
        {
            get
            {
                return engine.Params.StateTransitSt;
            }        
        }

        public int РежимАвтоРегистрацииПроездов
        {
            get
            {
                return  engine.Params.AutoRegTransit_Mode;
            }        
        }

        public int КоличествоНовыхПроездов
        {
            get
            {
                return engine.Params.AutoRegTransit_CountNewRecord;
            }        
        }

        /// <summary>
        /// Returns 0 on every read, and the next property returns an empty string on every read;
        /// neither consults the engine.
        /// </summary>
        public int АвтоРегистрацииПроездаВыбрана
        {
            get
            {
                return 0;
            }        
        }

        public string ДатаВремяАвтоРегистрацииПроезда
        {
            get
            {
                return "";
            }
        }
        
        public int СобытиеНомерВКамере1
        {
            get
            {
                return engine.Params.EventCam1StabilRec;
            }        
        }

        public int СобытиеНомерВКамере2
        {
            get
            {
                return engine.Params.EventCam2StabilRec;
            }        
        }

        public int СобытиеНомерВКамере3
        {
            get
            {
                return engine.Params.EventCam3StabilRec;
            }        
        }
        
        public int СобытиеНомерВКамере4
        {
            get
            {
                return engine.Params.EventCam4StabilRec;
            }
        }
        
        public int СобытиеДатчик1
        {
            get
            {
                return engine.Params.BarrierDat1;
            }
        }
        
        public int СобытиеДатчик2
        {
            get
            {
                return engine.Params.BarrierDat2;
            }
        }
        
        /// <summary>
        /// The allow-passage flags are read back from Params; the УстановитьРазрешитьПроезд
        /// commands below are the matching writes.
        /// </summary>
        public int РазрешитьПроезд
        {
            get
            {
                return engine.Params.DOPUSK;
            }
        }
        
        public int РазрешитьПроезд1
        {
            get
            {
                return engine.Params.DOPUSK1;
            }
        }
        
        public int РазрешитьПроезд2
        {
            get
            {
                return engine.Params.DOPUSK2;
            }
        }
        
        /// <summary>
        /// The axis masses 1 to 12 are returned as the strings Params holds, with no parsing here.
        /// КолОсей reads the axis count from the same Params, so a caller can limit which axes it
        /// reads.
        /// </summary>
        public string МассаОси1
        {
            get
            {
                return engine.Params.MassaAxis1;
            }
        }

        public string МассаОси2
        {
            get
            {
                return engine.Params.MassaAxis2;
            }
        }

        public string МассаОси3
        {
            get
            {
                return engine.Params.MassaAxis3;
            }
        }
        
        public string МассаОси4
        {
            get
            {
                return engine.Params.MassaAxis4;
            }
        }
        
        public string МассаОси5
        {
            get
            {
                return engine.Params.MassaAxis5;
            }
        }
        
        public string МассаОси6
        {
            get
            {
                return engine.Params.MassaAxis6;
            }
        }
        
        public string МассаОси7
        {
            get
            {
                return engine.Params.MassaAxis7;
            }
        }
        
        public string МассаОси8
        {
            get
            {
                return engine.Params.MassaAxis8;
            }
        }
        
        public string МассаОси9
        {
            get
            {
                return engine.Params.MassaAxis9;
            }
        }
        
        public string МассаОси10
        {
            get
            {
                return engine.Params.MassaAxis10;
            }
        }
        
        public string МассаОси11
        {
            get
            {
                return engine.Params.MassaAxis11;
            }
        }
        
        public string МассаОси12
        {
            get
            {
                return engine.Params.MassaAxis12;
            }
        }
        
        public string РежимОсей
        {
            get
            {
                return engine.Params.ModeAxisSt;
            }
        }
        
        public int КолОсей
        {
            get
            {
                return engine.Params.CountAxis;
            }
        }

        /// <summary>
        /// Does nothing while the engine is on, so a new ServerUrl or debug flag takes effect only
        /// after ЗакрытьСерверВесы. Otherwise it writes every setting before engine.Start so the
        /// engine starts with them: params timeout 100, photo timeout 200 and error timeout 1000.
        /// </summary>
        public void ОткрытьСерверВесы(string ServerUrl, bool debugMode)
        {
            if (engine.IsOn == 1)
                return;

            engine.Url = ServerUrl;
            engine._paramsTimeout = 100;
            engine._photoTimeout = 200;            
            engine._timeOutIfErrorInMilliseconds = 1000;
            engine.DebugMode = debugMode;
            // These go through the properties, so their unchanged-value checks apply. Both periods
            // become 0 and errors become visible.
            ПериодОбновления = 0;
            ПериодОбновленияФото = 0;
            ОтображатьОшибки = 1;
            // Sets the inherited asyncEvent buffer depth to 30 before the engine starts raising
            // events.
            asyncEvent.SetEventBufferDepth(30);

            // Clears any selection left from an earlier session, so
            // ПолучитьПараметрАвтоВзвешивания returns empty strings until a new record is chosen.
            engine.AutoVsv_Selected = 0;
            engine.AutoVsv_StartRead = 0;

            engine.Start();
        }
        
        /// <summary>
        /// Stops the engine; the Включен setter also routes here for any value other than 1.
        /// </summary>
        public void ЗакрытьСерверВесы()
        {
            engine.Stop();
        }

        /// <summary>
        /// Returns camera 1's current JPEG bytes unchanged as Base64; cameras 2 to 4 do the same
        /// with their own buffers. A null buffer makes Convert.ToBase64String throw
        /// ArgumentNullException, and nothing here catches it.
        /// </summary>
        public string ПолучитьФотоКамеры1()
        {
            return Convert.ToBase64String(engine.btImgJpeg1);
        }

        public string ПолучитьФотоКамеры2()
        {
            return Convert.ToBase64String(engine.btImgJpeg2);
        }

        public string ПолучитьФотоКамеры3()
        {
            return Convert.ToBase64String(engine.btImgJpeg3);
        }

        public string ПолучитьФотоКамеры4()
        {
            return Convert.ToBase64String(engine.btImgJpeg4);
        }

        /// <summary>
        /// Decodes camera 1's JPEG with GDI+ and re-encodes it as an uncompressed BMP, so the
        /// Base64 text is much longer than the JPEG version. Bytes that do not decode as an image
        /// make Image.FromStream throw ArgumentException to the caller. GDI+ needs the source
        /// stream open while the Image is in use, which is why ms is not wrapped in the same using.
        /// </summary>
        public string ПолучитьФотоБМПКамеры1()
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg1);
            using (Image image = Image.FromStream(ms, false))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);            
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
        
        /// <summary>
        /// Same BMP conversion for camera 2's buffer.
        /// </summary>
        public string ПолучитьФотоБМПКамеры2()
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg2);
            using (Image image = Image.FromStream(ms, false))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);            
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
        
        /// <summary>
        /// Same BMP conversion for camera 3's buffer.
        /// </summary>
        public string ПолучитьФотоБМПКамеры3()
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg3);
            using (Image image = Image.FromStream(ms, false))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);            
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
        
        /// <summary>
        /// Same BMP conversion for camera 4's buffer.
        /// </summary>
        public string ПолучитьФотоБМПКамеры4()
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg4);
            using (Image image = Image.FromStream(ms, false))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);            
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
        
        // Изменяет размер изображения
        Image ResizeImage(Image imgToResize, Size size)
        {
        
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            // Each ratio says how much the image would need to grow or shrink to match that side
            // of the box. The smaller ratio is used, so the image fits inside the box with its
            // aspect ratio kept. Example: a 1920×1080 source and a 640×640 box give a width ratio
            // of 0.333 and a height ratio of 0.593. The result uses 0.333 and comes out 640×360.
            // Ratios above 1 enlarge the image.
            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);

            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;

            // The casts truncate, so a side can come out a pixel short. A requested side of 0, or
            // a ratio small enough to truncate to 0, makes the Bitmap constructor throw
            // ArgumentException.
            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            // The caller owns the returned Bitmap; every caller here disposes it through its using
            // block.
            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            // The Graphics is only needed for drawing and is released before the bitmap is
            // returned.
            g.Dispose();

            return b;
        }

        /// <summary>
        /// Scales camera 1's JPEG to fit inside Width×Height with ResizeImage, re-encodes it as
        /// JPEG with the default encoder settings, and returns Base64. The using blocks dispose
        /// both the decoded source and the scaled copy.
        /// </summary>
        public string ПолучитьФотоПоРазмеруКамеры1(int Width, int Height)
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg1);
            using (Image source = Image.FromStream(ms, false))
            using (Image image = ResizeImage(source, new System.Drawing.Size(Width, Height)))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);            
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
        
        /// <summary>
        /// Same scaled JPEG output for camera 2.
        /// </summary>
        public string ПолучитьФотоПоРазмеруКамеры2(int Width, int Height)
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg2);
            using (Image source = Image.FromStream(ms, false))
            using (Image image = ResizeImage(source, new System.Drawing.Size(Width, Height)))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);            
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Same scaled JPEG output for camera 3.
        /// </summary>
        public string ПолучитьФотоПоРазмеруКамеры3(int Width, int Height)
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg3);
            using (Image source = Image.FromStream(ms, false))
            using (Image image = ResizeImage(source, new System.Drawing.Size(Width, Height)))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);            
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Same scaled JPEG output for camera 4.
        /// </summary>
        public string ПолучитьФотоПоРазмеруКамеры4(int Width, int Height)
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg4);
            using (Image source = Image.FromStream(ms, false))
            using (Image image = ResizeImage(source, new System.Drawing.Size(Width, Height)))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);            
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Scales camera 1's JPEG to fit the box and returns it as BMP instead of JPEG, so the
        /// output is larger but has no further compression loss.
        /// </summary>
        public string ПолучитьФотоБМППоРазмеруКамеры1(int Width, int Height)
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg1);
            using (Image source = Image.FromStream(ms, false))
            using (Image image = ResizeImage(source, new System.Drawing.Size(Width, Height)))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);            
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Works like the camera 1 version but also keeps the BMP bytes in engine.btImgBmp2 and
        /// returns the Base64 of that field. The engine therefore holds the last scaled camera 2
        /// BMP; camera 4 does the same with btImgBmp4, while cameras 1 and 3 keep nothing.
        /// </summary>
        public string ПолучитьФотоБМППоРазмеруКамеры2(int Width, int Height)
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg2);
            using (Image source = Image.FromStream(ms, false))
            using (Image image = ResizeImage(source, new System.Drawing.Size(Width, Height)))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);            
                engine.btImgBmp2 = memoryStream.ToArray();
            }
            return Convert.ToBase64String(engine.btImgBmp2);
        }

        /// <summary>
        /// Scaled BMP for camera 3, returned without storing it on the engine.
        /// </summary>
        public string ПолучитьФотоБМППоРазмеруКамеры3(int Width, int Height)
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg3);
            using (Image source = Image.FromStream(ms, false))
            using (Image image = ResizeImage(source, new System.Drawing.Size(Width, Height)))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);            
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
        
        public string ПолучитьФотоБМППоРазмеруКамеры4(int Width, int Height)
        {
            MemoryStream ms = new MemoryStream(engine.btImgJpeg4);
            using (Image source = Image.FromStream(ms, false))
            using (Image image = ResizeImage(source, new System.Drawing.Size(Width, Height)))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);            
                engine.btImgBmp4 = memoryStream.ToArray();
            }
            return Convert.ToBase64String(engine.btImgBmp4);
        }
        
        /// <summary>
        /// Worker body for УДВВ_УстановитьВыход. It posts UDVV_SetOut with the bit number and value
        /// as decimal text; NBit 3 and value 1 send NBit=3 and _Value=1. A network or HTTP error
        /// becomes an "error" event naming the URL and the exception message, and the caller gets
        /// no other sign of it.
        /// </summary>
        public void SendUdvvSetOut(object param)
        {
            ParamsUdvvSetOut p = (ParamsUdvvSetOut)param;
            try
            {
                // Every command here posts through ExtendedWebClient. UploadValues sends the
                // collection as a url-encoded form body.
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "UDVV_SetOut");
                reqparm.Add("NBit", p.NBit.ToString());
                reqparm.Add("_Value", p.Value.ToString());
                // The response body that UploadValues returns is discarded. Failure therefore
                // means only an exception, such as a WebException for a connection error or a
                // non-success HTTP status.
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        /// <summary>
        /// Returns at once while the POST runs on a new thread. A failure shows up only as an
        /// event, and two rapid calls may reach the server in either order.
        /// </summary>
        public void УДВВ_УстановитьВыход(int NBit, int _Value)
        {
            ParamsUdvvSetOut p = new ParamsUdvvSetOut();
            p.NBit = NBit;
            p.Value = _Value;
            threadSetUDVVOut = new Thread(new ParameterizedThreadStart(SendUdvvSetOut));
            threadSetUDVVOut.Start(p);
        }

        /// <summary>
        /// Posts SetLogin with the user name in USER_BASA; failures follow the same event path as
        /// the other commands.
        /// </summary>
        public void SendLogin(object param)
        {
            ParamString p = (ParamString)param;
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetLogin");
                reqparm.Add("USER_BASA", p.strValue);
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        /// <summary>
        /// Wraps the name in a ParamString, because a ParameterizedThreadStart passes one object,
        /// and posts it on a new thread.
        /// </summary>
        public void ВходПользователя(string USER_BASA)
        {
            ParamString p = new ParamString();
            p.strValue = USER_BASA;
            threadLogin = new Thread(new ParameterizedThreadStart(SendLogin));
            threadLogin.Start(p);
        }
        
        /// <summary>
        /// Posts SetLogout with the user name. Unlike most senders here, it is called directly
        /// rather than as a thread body.
        /// </summary>
        public void SendLogout(object param)
        {
            ParamString p = (ParamString)param;
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetLogout");
                reqparm.Add("USER_BASA", p.strValue);
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        /// <summary>
        /// Unlike login, this runs SendLogout on the calling thread. The caller waits for the POST
        /// and, in debug mode, for the message box if the POST fails.
        /// </summary>
        public void ВыходПользователя(string USER_BASA)
        {
            ParamString p = new ParamString();
            p.strValue = USER_BASA;
            SendLogout(p);
        }

        /// <summary>
        /// Worker body for emulation. It posts SetEmulMassa with the already-trimmed mass string in
        /// MASSA.
        /// </summary>
        public void SendSetEmul(object param)
        {
            ParamSetEmul p = (ParamSetEmul)param;
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetEmulMassa");
                reqparm.Add("MASSA", p.stMassa);
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        /// <summary>
        /// Drops a call that arrives within 300 ms of the last accepted one unless the trimmed
        /// value is "0", so a reset to zero is never throttled. Example: "1500" at 0 ms is sent and
        /// "1600" at 100 ms is dropped. "0" at 150 ms is sent and restarts the window, so "1700" at
        /// 400 ms is dropped but the same value at 460 ms is sent. A null stMassa throws at one of
        /// the Trim calls.
        /// </summary>
        public void УстановитьЭмуляциюПоказаний(string stMassa)
        {
            if (saveTimeCommandSetEmul.AddMilliseconds(300) > DateTime.Now  &&  stMassa.Trim() != "0")
                return;
            // The time is stored before the thread starts, so the window counts from when the call
            // was accepted, not from when the POST finishes or fails.
            saveTimeCommandSetEmul = DateTime.Now;
            ParamSetEmul p = new ParamSetEmul();
            p.stMassa = stMassa.Trim();
            threadSetEmul = new Thread(new ParameterizedThreadStart(SendSetEmul));
            threadSetEmul.Start(p);
        }

        /// <summary>
        /// Runs on the calling thread with no worker, so the caller waits for the SetNull POST.
        /// Errors are still caught and turned into events.
        /// </summary>
        public void УстановитьНоль()
        {
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetNull");
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        /// <summary>
        /// Worker body for ЗафиксироватьВзвешивание. It posts SetVsv with the record GUID, the mass
        /// as integer text (15200 is sent as "15200") and the user name.
        /// </summary>
        public void SendSetVsv(object param)
        {
            ParamSetVsv p = (ParamSetVsv)param;
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetVsv");
                reqparm.Add("GUID", p.Guid);
                reqparm.Add("MASSA", p.MASSA.ToString());
                reqparm.Add("USER_BASA", p.USER_BASA);
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        /// <summary>
        /// Bundles the three values so one object can cross to the worker, then returns before the
        /// POST completes.
        /// </summary>
        public void ЗафиксироватьВзвешивание(string Guid, int MASSA, string USER_BASA)
        {
            ParamSetVsv p = new ParamSetVsv();
            p.Guid = Guid;
            p.MASSA = MASSA;
            p.USER_BASA = USER_BASA;
            threadSetVsv = new Thread(new ParameterizedThreadStart(SendSetVsv));
            threadSetVsv.Start(p);
        }

        /// <summary>
        /// Worker body for ЗаписатьДокументВзвешивания. It sends every ParamSaveDoc field under a
        /// form key of the same spelling in a single SetDocuments POST. Adding a field means
        /// changing ParamSaveDoc, this method and the public wrapper together.
        /// </summary>
        public void SendSaveDocument(object param)
        {
            ParamSaveDoc p = (ParamSaveDoc)param;
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetDocuments");
                reqparm.Add("CODE", p.CODE);
                reqparm.Add("DOC", p.DOC);
                reqparm.Add("TYP_EVENT", p.TYP_EVENT);
                reqparm.Add("DATE", p.DATE);
                reqparm.Add("TIME", p.TIME);

                reqparm.Add("IDFIRMA", p.IDFIRMA);
                reqparm.Add("FIRMA", p.FIRMA);
                reqparm.Add("IDFIRMA_POL", p.IDFIRMA_POL);
                reqparm.Add("FIRMA_POL", p.FIRMA_POL);

                reqparm.Add("ID_PUNKT_OTPR", p.ID_PUNKT_OTPR);
                reqparm.Add("PUNKT_OTPR", p.PUNKT_OTPR);
                reqparm.Add("ID_PUNKT_NAZN", p.ID_PUNKT_NAZN);
                reqparm.Add("PUNKT_NAZN", p.PUNKT_NAZN);

                reqparm.Add("IDGRUZ", p.IDGRUZ);
                reqparm.Add("GRUZ_NAME", p.GRUZ_NAME);
                reqparm.Add("IDVoditel", p.IDVoditel);
                reqparm.Add("STRVODITEL", p.STRVODITEL);

                reqparm.Add("DOC_NUMB", p.DOC_NUMB);
                reqparm.Add("DOC_DATE", p.DOC_DATE);
                reqparm.Add("DOC_TARA", p.DOC_TARA);
                reqparm.Add("DOC_BRUTTO", p.DOC_BRUTTO);
                reqparm.Add("DOC_NETTO", p.DOC_NETTO);

                reqparm.Add("IDMARKA_TS", p.IDMARKA_TS);
                reqparm.Add("MARKA_TS", p.MARKA_TS);
                reqparm.Add("NOMER_TS", p.NOMER_TS);
                reqparm.Add("REGION_TS", p.REGION_TS);

                reqparm.Add("NOMER_PR", p.NOMER_PR);
                reqparm.Add("REGION_PR", p.REGION_PR);

                reqparm.Add("USER_BASA", p.USER_BASA);
                

                reqparm.Add("TYP_TARA_NAME", p.TYP_TARA_NAME);
                reqparm.Add("TARA", p.TARA);
                reqparm.Add("DATE_TARA", p.DATE_TARA);
                reqparm.Add("TIME_TARA", p.TIME_TARA);

                reqparm.Add("TYP_BRUTTO_NAME", p.TYP_BRUTTO_NAME);
                reqparm.Add("BRUTTO", p.BRUTTO);
                reqparm.Add("DATE_BRUTTO", p.DATE_BRUTTO);
                reqparm.Add("TIME_BRUTTO", p.TIME_BRUTTO);

                reqparm.Add("NETTO", p.NETTO);
                reqparm.Add("ENABLE", p.ENABLE);

                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
                // The selection is cleared only after the POST returns without an exception. After
                // a failed save the record stays selected and its parameters stay readable for a
                // retry.
                if (engine.AutoVsv_Selected != 0)
                {
                    engine.AutoVsv_Selected = 0;
                    engine.AutoVsv_StartRead = 0;
                }
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        /// <summary>
        /// Copies all 39 arguments into one ParamSaveDoc so a single object can cross to the worker
        /// thread. It returns an empty string at once, and that string says nothing about whether
        /// the save reached the server; the outcome appears only through events and
        /// АвтоВзвешиваниеВыбрано.
        /// </summary>
        public string ЗаписатьДокументВзвешивания(string CODE, string DOC, string TYP_EVENT, string DATE, string TIME, string IDFIRMA, string FIRMA, string IDFIRMA_POL, string FIRMA_POL, string ID_PUNKT_OTPR, string PUNKT_OTPR, string ID_PUNKT_NAZN, string PUNKT_NAZN, string IDGRUZ, string GRUZ_NAME, string IDVoditel, string STRVODITEL, string DOC_NUMB, string DOC_DATE, string DOC_TARA, string DOC_BRUTTO, string DOC_NETTO, string IDMARKA_TS, string MARKA_TS, string NOMER_TS, string REGION_TS, string NOMER_PR, string REGION_PR, string USER_BASA, string TYP_TARA_NAME, string TARA, string DATE_TARA, string TIME_TARA, string TYP_BRUTTO_NAME, string BRUTTO, string DATE_BRUTTO, string TIME_BRUTTO, string NETTO, string ENABLE)
        {
            ParamSaveDoc p = new ParamSaveDoc();
            p.CODE = CODE;
            p.DOC = DOC;
            p.TYP_EVENT = TYP_EVENT;
            p.DATE = DATE;
            p.TIME = TIME;
            p.IDFIRMA = IDFIRMA;
            p.FIRMA = FIRMA;
            p.IDFIRMA_POL = IDFIRMA_POL;
            p.FIRMA_POL = FIRMA_POL;
            p.ID_PUNKT_OTPR = ID_PUNKT_OTPR;
            p.PUNKT_OTPR = PUNKT_OTPR;
            p.ID_PUNKT_NAZN = ID_PUNKT_NAZN;
            p.PUNKT_NAZN = PUNKT_NAZN;
            p.IDGRUZ = IDGRUZ;
            p.GRUZ_NAME = GRUZ_NAME;
            p.IDVoditel = IDVoditel;
            p.STRVODITEL = STRVODITEL;
            p.DOC_NUMB = DOC_NUMB;
            p.DOC_DATE = DOC_DATE;
            p.DOC_TARA = DOC_TARA;
            p.DOC_BRUTTO = DOC_BRUTTO;
            p.DOC_NETTO = DOC_NETTO;
            p.IDMARKA_TS = IDMARKA_TS;
            p.MARKA_TS = MARKA_TS;
            p.NOMER_TS = NOMER_TS;
            p.REGION_TS = REGION_TS;
            p.NOMER_PR = NOMER_PR;
            p.REGION_PR = REGION_PR;
            p.USER_BASA = USER_BASA;


            p.TYP_TARA_NAME = TYP_TARA_NAME;
            p.TARA = TARA;
            p.DATE_TARA = DATE_TARA;
            p.TIME_TARA = TIME_TARA;

            p.TYP_BRUTTO_NAME = TYP_BRUTTO_NAME;
            p.BRUTTO = BRUTTO;
            p.DATE_BRUTTO = DATE_BRUTTO;
            p.TIME_BRUTTO = TIME_BRUTTO;

            p.NETTO = NETTO;
            p.ENABLE = ENABLE;

            threadSaveDocument = new Thread(new ParameterizedThreadStart(SendSaveDocument));
            threadSaveDocument.Start(p);
            return "";
        }

        /// <summary>
        /// Posts one named value for the document given by Guid. The form key here is spelled
        /// "Guid", while SetVsv and SetAxis use "GUID".
        /// </summary>
        public void SendSaveDocumentParam(object param)
        {
            ParamSaveDocParamer p = (ParamSaveDocParamer)param;
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetDocumentsParam");
                reqparm.Add("Guid", p.Guid);
                reqparm.Add("NameValue", p.NameValue);
                reqparm.Add("_Value", p._Value);

                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        /// <summary>
        /// Like the document save, this returns "" immediately and leaves the POST to a worker
        /// thread.
        /// </summary>
        public string ЗаписатьПараметрДокументаВзвешивания(string Guid, string NameValue, string _Value)
        {
            ParamSaveDocParamer p = new ParamSaveDocParamer();
            p.Guid = Guid;
            p.NameValue = NameValue;
            p._Value = _Value;
            threadSaveDocumentParam = new Thread(new ParameterizedThreadStart(SendSaveDocumentParam));
            threadSaveDocumentParam.Start(p);
            return "";
        }

        /// <summary>
        /// Worker body for the auto-weighing mode. The unboxing cast sits outside the try; the only
        /// caller here always passes an int.
        /// </summary>
        public void SendSetModeAutoVsv(object param)
        {
            int Mode = (int)param;
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "AutoVsv_SetMode");
                reqparm.Add("Mode", Mode.ToString());
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        public void УстановитьРежимАвтоВзвешивания(int Mode)
        {
            threadSetModeAutoVsv = new Thread(new ParameterizedThreadStart(SendSetModeAutoVsv));
            // Mode is boxed into the thread argument and unboxed in SendSetModeAutoVsv.
            threadSetModeAutoVsv.Start(Mode);
        }

        /// <summary>
        /// Worker body started by ВыбратьАвтоВзвешивание. It loads the next auto-weighing record
        /// into engine.AutoVsvParams and its eight photos into the AutoVsv buffers, then publishes
        /// the record by setting AutoVsv_Selected to 1.
        /// </summary>
        public void CollectGetRecordAutoVsv()
        {
            bool PhotoNotDefined = false;
            
            // Selected drops to 0 first, so ПолучитьПараметрАвтоВзвешивания returns empty strings
            // while the record and photo buffers are being replaced. StartRead stays at 1 until
            // the end.
            engine.AutoVsv_Selected = 0;
            engine.AutoVsv_StartRead = 1;
            // A record counts as missing when CollectAutoVsvParams returns false or when DATE and
            // TIME are both empty. The flag, though named for photos, then also skips the photo
            // fetch.
            if (!engine.CollectAutoVsvParams())
                PhotoNotDefined = true;
            if (engine.AutoVsvParams.DATE == "" && engine.AutoVsvParams.TIME == "")
                PhotoNotDefined = true;

            if (!PhotoNotDefined)
            {
                // The eight photos (four cameras, two sets) are fetched in turn, each GetPhoto
                // call receiving the same ref flag. Whatever value the flag holds after the eighth
                // call decides whether the record is selected.
                engine.btImgJpegAutoVsv1 = engine.GetPhoto(engine.FullUrlPhotoAutoVsv1, ref PhotoNotDefined);
                engine.btImgJpegAutoVsv2 = engine.GetPhoto(engine.FullUrlPhotoAutoVsv2, ref PhotoNotDefined);
                engine.btImgJpegAutoVsv3 = engine.GetPhoto(engine.FullUrlPhotoAutoVsv3, ref PhotoNotDefined);
                engine.btImgJpegAutoVsv4 = engine.GetPhoto(engine.FullUrlPhotoAutoVsv4, ref PhotoNotDefined);
                engine.btImgJpegAutoVsv1_2 = engine.GetPhoto(engine.FullUrlPhotoAutoVsv1_2, ref PhotoNotDefined);
                engine.btImgJpegAutoVsv2_2 = engine.GetPhoto(engine.FullUrlPhotoAutoVsv2_2, ref PhotoNotDefined);
                engine.btImgJpegAutoVsv3_2 = engine.GetPhoto(engine.FullUrlPhotoAutoVsv3_2, ref PhotoNotDefined);
                engine.btImgJpegAutoVsv4_2 = engine.GetPhoto(engine.FullUrlPhotoAutoVsv4_2, ref PhotoNotDefined);

            }

            // A record is published only when the flag is still clear: Selected becomes 1 and an
            // "UpdateAutoVsvSelect" event carries the record's CODE. That event is subject to the
            // ShowErrors rule in OnExternalEvent.
            if (!PhotoNotDefined)
            {
                engine.AutoVsv_Selected = 1;
                OnExternalEvent(engine.DebugMode, AddInName, "UpdateAutoVsvSelect", engine.AutoVsvParams.CODE);
            }
  
            // StartRead returns to 0 whether or not the record was selected, on every path that
            // reaches this line.
            engine.AutoVsv_StartRead = 0;
        }

        /// <summary>
        /// Does nothing when Params reports no new records, or while the previous read thread is
        /// still alive, so a call made during a read is ignored. The result arrives later: poll
        /// АвтоВзвешиваниеВыбрано or wait for the UpdateAutoVsvSelect event.
        /// </summary>
        public void ВыбратьАвтоВзвешивание()
        {
            if (engine.Params.AutoVsv_CountNewRecord == 0)
                return;

            if(threadGetRecordAutoVsv != null)
            if(threadGetRecordAutoVsv.IsAlive)
                return;

            threadGetRecordAutoVsv = new Thread(new ThreadStart(CollectGetRecordAutoVsv));
            threadGetRecordAutoVsv.Start();
        }

        /// <summary>
        /// Returns a value only while a record is selected. Otherwise it returns "", including
        /// during a read and after a successful save; AutoVsvParams.GetParamByName decides what a
        /// name maps to.
        /// </summary>
        public string ПолучитьПараметрАвтоВзвешивания(string ParName)
        {
            if (engine.AutoVsv_Selected == 1)
                return engine.AutoVsvParams.GetParamByName(ParName);
            else
                return "";
        }

        /// <summary>
        /// Returns photo 1 to 4 of the first set as Base64, and "" for any other index. It does not
        /// check the selection, and nothing in this class clears these buffers on save, so they can
        /// still hold an earlier record's photos.
        /// </summary>
        public string ПолучитьФотоАвтоВзвешОтвес1(int PhotoIndex)
        {
            switch (PhotoIndex)
            {
                case 1:
                    return Convert.ToBase64String(engine.btImgJpegAutoVsv1);
                case 2:
                    return Convert.ToBase64String(engine.btImgJpegAutoVsv2);
                case 3:
                    return Convert.ToBase64String(engine.btImgJpegAutoVsv3);
                case 4:
                    return Convert.ToBase64String(engine.btImgJpegAutoVsv4);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Same index rule for the second set of photos, held in the _2 buffers.
        /// </summary>
        public string ПолучитьФотоАвтоВзвешОтвес2(int PhotoIndex)
        {
            switch (PhotoIndex)
            {
                case 1:
                    return Convert.ToBase64String(engine.btImgJpegAutoVsv1_2);
                case 2:
                    return Convert.ToBase64String(engine.btImgJpegAutoVsv2_2);
                case 3:
                    return Convert.ToBase64String(engine.btImgJpegAutoVsv3_2);
                case 4:
                    return Convert.ToBase64String(engine.btImgJpegAutoVsv4_2);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Posts SetDOPUSK with no other fields. SendSetDopusk1 and SendSetDopusk2 differ only in
        /// the command name they send.
        /// </summary>
        public void SendSetDopusk()
        {
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetDOPUSK");
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        public void SendSetDopusk1()
        {
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetDOPUSK1");
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        public void SendSetDopusk2()
        {
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetDOPUSK2");
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        /// <summary>
        /// All three allow-passage commands store their thread in the same threadSetDopusk field,
        /// so the field holds whichever was started last.
        /// </summary>
        public void УстановитьРазрешитьПроезд()
        {
            threadSetDopusk = new Thread(new ThreadStart(SendSetDopusk));
            threadSetDopusk.Start();
        }

        public void УстановитьРазрешитьПроезд1()
        {
            threadSetDopusk = new Thread(new ThreadStart(SendSetDopusk1));
            threadSetDopusk.Start();
        }
        
        public void УстановитьРазрешитьПроезд2()
        {
            threadSetDopusk = new Thread(new ThreadStart(SendSetDopusk2));
            threadSetDopusk.Start();
            
        }
        /// <summary>
        /// Reuses ParamSetVsv but posts only GUID and MASSA. Its USER_BASA is neither set by
        /// ЗафиксироватьОсь nor sent.
        /// </summary>
        public void SendSetAxis(object param)
        {
            ParamSetVsv p = (ParamSetVsv)param;
            try
            {
                WebClient client = new ExtendedWebClient();

                var reqparm = new NameValueCollection();
                reqparm.Add("Name", "SetAxis");
                reqparm.Add("GUID", p.Guid);
                reqparm.Add("MASSA", p.MASSA.ToString());
                client.UploadValues(new Uri(engine.FullUrlCommand), "POST", reqparm);
            }
            catch (System.Exception ex)
            {
                OnExternalEvent(engine.DebugMode, AddInName, "error", string.Format("сервер {0} недоступен по причине: {1}", engine.FullUrlCommand, ex.Message));
            }
        }

        /// <summary>
        /// Queues a SetAxis POST with the record GUID and axis mass on a new thread and returns
        /// before it completes.
        /// </summary>
        public void ЗафиксироватьОсь(string Guid, int MASSA)
        {
            ParamSetVsv p = new ParamSetVsv();
            p.Guid = Guid;
            p.MASSA = MASSA;
            threadSetAxis = new Thread(new ParameterizedThreadStart(SendSetAxis));
            threadSetAxis.Start(p);
        }
   }
}
