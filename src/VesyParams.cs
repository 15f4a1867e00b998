using System;

namespace AddIn
{
    /// <summary>
    /// Plain holder of public fields: every string starts as "" and every int as 0, so a new
    /// instance holds no null fields.
    /// </summary>
    public class VesyParams
    {
        public string VesyName = "";
        /// <summary>
        /// Massa is the only field that does not start empty; until assigned it holds the literal
        /// "Сервер".
        /// </summary>
        public string Massa = "Сервер";
        public int Freq = 0;
        public int Stab = 0;
        public int Emul = 0;
        public int RegId = 0;

        public String StateVesySt = "";
        public String StateVesyName = "";
        
        public int fCamRecognTS = 0;
        public string CamNumbTS = "";
        public string CamRegTS = "";
        public string CamNumbPricep = "";
        public string CamRegPricep = "";
            
        public int AutoVsv_Mode = 0;
        public int AutoVsv_CountNewRecord = 0;
        /// <summary>
        /// The update time is stored as text, and no format is enforced here.
        /// </summary>
        public string AutoVsv_UpdateDateTime = "";

        /// <summary>
        /// The time and ID for each of the two SHIT sets are plain strings, set apart from the
        /// camera fields.
        /// </summary>
        public string SHIT1_ID_Time = "";
        public string SHIT1_ID = "";
        
        public string SHIT2_ID_Time = "";
        public string SHIT2_ID = "";

        public int UDVV_FREQ = 0;

        public string UDVV_Out = "";
        public string UDVV_In = "";


        // Камера 1 ---------------------------------------
        public int  Cam1State = 0;
        /// <summary>
        /// Camera frequency is kept as text, while Freq and UDVV_FREQ are int; converting between
        /// them needs a parse.
        /// </summary>
        public string  Cam1Freq = "";
        public int  Cam1RecognTS = 0;
        /// <summary>
        /// The four camera blocks have the same seven fields, so code that picks a camera by number
        /// must change all four together.
        /// </summary>
        public string  Cam1TimeRecNumb = "";
        public string  Cam1NumbTS = "";
        public string Cam1RegTS = "";
        public int Cam1DirectTS = 0;
        // Камера 2 ---------------------------------------
        public int  Cam2State = 0;
        public string  Cam2Freq = "";
        public int  Cam2RecognTS = 0;
        public string  Cam2TimeRecNumb = "";
        public string  Cam2NumbTS = "";
        public string Cam2RegTS = "";
        public int Cam2DirectTS = 0;
        // Камера 3 ---------------------------------------
        public int  Cam3State = 0;
        public string  Cam3Freq = "";
        public int  Cam3RecognTS = 0;
        public string  Cam3TimeRecNumb = "";
        public string  Cam3NumbTS = "";
        public string Cam3RegTS = "";
        public int Cam3DirectTS = 0;
        // Камера 4 ---------------------------------------
        public int  Cam4State = 0;
        public string  Cam4Freq = "";
        public int  Cam4RecognTS = 0;
        public string  Cam4TimeRecNumb = "";
        public string  Cam4NumbTS = "";
        public string Cam4RegTS = "";
        public int Cam4DirectTS = 0;

        // Перегруз ---------------------------------------
        public string StateTransitSt ="";

        public int AutoRegTransit_Mode = 0;
        public int AutoRegTransit_CountNewRecord = 0;
        public string AutoRegTransit_UpdateDateTime = "";

        // Изменеие состояния ворот камеры 1
        public int EventCam1StabilRec = 0;   // 1 - ворота стабильно открылись  (стартовое событие записи)
                                             // 2 - ворота стабильно закрылись  (финишное событие записи)
        // Изменеие состояния ворот камеры 2
        public int EventCam2StabilRec = 0;   // 1 - ворота стабильно открылись  (стартовое событие записи)
                                             // 2 - ворота стабильно закрылись  (финишное событие записи)
        // Изменеие состояния ворот камеры 3
        public int EventCam3StabilRec = 0;   // 1 - ворота стабильно открылись  (стартовое событие записи)
                                             // 2 - ворота стабильно закрылись  (финишное событие записи)
        // Изменеие состояния ворот камеры 4
        public int EventCam4StabilRec = 0;   // 1 - ворота стабильно открылись  (стартовое событие записи)
                                             // 2 - ворота стабильно закрылись  (финишное событие записи)

        public int BarrierDat1 = 0;      // Датчик закрытия шлагбаума "ПРИБЫЛ"
        public int BarrierDat2 = 0;      // Датчик закрытия шлагбаума "УБЫЛ"

        public int DOPUSK = 0;           // ДОПУСК для перегруза    - Производить автоматически начиная с 1 тонны (больше или равно чем)
        public int DOPUSK1 = 0;          // ДОПУСК времени нерабочего состояния 1 весов
        public int DOPUSK2 = 0;          // ДОПУСК времени нерабочего состояния 2 весов
 

        /// <summary>
        /// Axle masses are text, with one field per axle up to twelve; CountAxis is a separate
        /// value and nothing here clears the axle fields past it.
        /// </summary>
        public string MassaAxis1 = "";
        public string MassaAxis2 = "";
        public string MassaAxis3 = "";
        public string MassaAxis4 = "";
        public string MassaAxis5 = "";
        public string MassaAxis6 = "";
        public string MassaAxis7 = "";
        public string MassaAxis8 = "";
        public string MassaAxis9 = "";
        public string MassaAxis10 = "";
        public string MassaAxis11 = "";
        public string MassaAxis12 = "";

        public string ModeAxisSt = "";
        public int CountAxis = 0;    // Количество осей для текущего взвешивания 
    }
}
