/*
 * The platform reaches every property and method declared here by name. AddIn's constructor
 * collects the properties and non-accessor methods of each interface the class implements other
 * than IInitDone and ILanguageExtender, numbers them by their position in those arrays, and
 * FindProp and FindMethod match names ignoring case. Values from the platform go through
 * Convert.ChangeType with the invariant culture, so a platform decimal 2.5 given to an int becomes
 * 2, the nearest even integer. Commands go to the weighbridge server, and the read-only properties
 * show its state as last polled, so a command's effect appears only after a refresh.
 */
namespace AddIn
{
    /// <summary>
    /// The add-in's own interface: the Russian-named properties and methods that the platform
    /// finds by name through ILanguageExtender.
    /// </summary>
    public interface I1CToWebServer
    {
        /// <summary>
        /// These four are writable. SetPropVal converts the platform's value to int before setting
        /// it. IsPropWritable reads CanWrite from this interface's declaration, so it is true only
        /// where a set is declared here.
        /// </summary>
        int Включен { get; set; }
        int ПериодОбновления { get; set; }
        int ПериодОбновленияФото { get; set; }
        int ОтображатьОшибки { get; set; }
        /// <summary>
        /// Every property from here on has only a getter, so IsPropWritable reports false and the
        /// platform cannot assign it.
        /// </summary>
        int СерверОткрыт { get; }
        string ИмяВесов { get; }
        string Масса { get; }
        int Частота { get; }
        int Стабил { get; }
        int ЭмуляцияПоказаний { get; }
        int ТипЛицензии { get; }
        string РасшифровкаСостоянияВесов { get; }
        string ИмяСостоянияВесов { get; }
        int КамераНайденНомер { get; }
        string КамераНомерТС { get; }
        string КамераРегионТС { get; }
        string КамераНомерПрицеп { get; }
        string КамераРегионПрицеп { get; }
        string Считыватель1ВремяИдент { get; }
        string Считыватель1Идент { get; }
        string Считыватель2ВремяИдент { get; }
        string Считыватель2Идент { get; }
        int УДВВ_Частота { get; }
        /// <summary>
        /// The outputs are a string of digits indexed from zero at the left: in the test, setting
        /// output 2 to 1 gives 00100000.
        /// </summary>
        string УДВВ_СостояниеВыходы { get; }
        string УДВВ_СостояниеВходы { get; }
        int Камера1Состояние { get; }
        string Камера1Частота { get; }
        int Камера1НайденНомер { get; }
        string Камера1ВремяИдент { get; }
        string Камера1НомерТС { get; }
        string Камера1РегионТС { get; }
        int Камера1Направление { get; }
        int Камера2Состояние { get; }
        string Камера2Частота { get; }
        int Камера2НайденНомер { get; }
        string Камера2ВремяИдент { get; }
        string Камера2НомерТС { get; }
        string Камера2РегионТС { get; }
        int Камера2Направление { get; }
        int Камера3Состояние { get; }
        string Камера3Частота { get; }
        int Камера3НайденНомер { get; }
        string Камера3ВремяИдент { get; }
        string Камера3НомерТС { get; }
        string Камера3РегионТС { get; }
        int Камера3Направление { get; }
        int Камера4Состояние { get; }
        string Камера4Частота { get; }
        int Камера4НайденНомер { get; }
        string Камера4ВремяИдент { get; }
        string Камера4НомерТС { get; }
        string Камера4РегионТС { get; }
        int Камера4Направление { get; }
        int РежимАвтоВзвешивания { get; }
        int КоличествоНовыхАвтоВзвешиваний { get; }
        string ДатаВремяАвтоВзвешивания { get; }
        /// <summary>
        /// Becomes 1 once ВыбратьАвтоВзвешивание picks a record, and returns to 0 after
        /// ЗаписатьДокументВзвешивания is called.
        /// </summary>
        int АвтоВзвешиваниеВыбрано { get; }
        string РасшифровкаСостоянияПроезда { get; }
        int РежимАвтоРегистрацииПроездов { get; }
        int КоличествоНовыхПроездов { get; }
        int АвтоРегистрацииПроездаВыбрана { get; }
        string ДатаВремяАвтоРегистрацииПроезда { get; }
        int СобытиеНомерВКамере1 { get; }
        int СобытиеНомерВКамере2 { get; }
        int СобытиеНомерВКамере3 { get; }
        int СобытиеНомерВКамере4 { get; }
        int СобытиеДатчик1 { get; }
        int СобытиеДатчик2 { get; }
        int РазрешитьПроезд { get; }
        int РазрешитьПроезд1 { get; }
        int РазрешитьПроезд2 { get; }
        string МассаОси1 { get; }
        string МассаОси2 { get; }
        string МассаОси3 { get; }
        string МассаОси4 { get; }
        string МассаОси5 { get; }
        string МассаОси6 { get; }
        string МассаОси7 { get; }
        string МассаОси8 { get; }
        string МассаОси9 { get; }
        string МассаОси10 { get; }
        string МассаОси11 { get; }
        string МассаОси12 { get; }
        string РежимОсей { get; }
        int КолОсей { get; }

        /// <summary>
        /// Methods are numbered from here, because property accessors are excluded by their special
        /// names. No parameter has a default, so the platform must pass every argument.
        /// </summary>
        void ОткрытьСерверВесы(string ServerUrl, bool debugMode);
        void ЗакрытьСерверВесы();
        string ПолучитьФотоКамеры1();
        string ПолучитьФотоКамеры2();
        string ПолучитьФотоКамеры3();
        string ПолучитьФотоКамеры4();
        string ПолучитьФотоБМПКамеры1();
        string ПолучитьФотоБМПКамеры2();
        string ПолучитьФотоБМПКамеры3();
        string ПолучитьФотоБМПКамеры4();
        string ПолучитьФотоПоРазмеруКамеры1(int Width, int Height);
        string ПолучитьФотоПоРазмеруКамеры2(int Width, int Height);
        string ПолучитьФотоПоРазмеруКамеры3(int Width, int Height);
        string ПолучитьФотоПоРазмеруКамеры4(int Width, int Height);
        string ПолучитьФотоБМППоРазмеруКамеры1(int Width, int Height);
        string ПолучитьФотоБМППоРазмеруКамеры2(int Width, int Height);
        string ПолучитьФотоБМППоРазмеруКамеры3(int Width, int Height);
        string ПолучитьФотоБМППоРазмеруКамеры4(int Width, int Height);
        void УДВВ_УстановитьВыход(int NBit, int _Value);
        void ВходПользователя(string USER_BASA);
        void ВыходПользователя(string USER_BASA);
        /// <summary>
        /// The string parameter takes the platform's number as text. A reading within 300 ms of the
        /// last one sent is dropped unless it is zero, and " 0 " is sent as 0.
        /// </summary>
        void УстановитьЭмуляциюПоказаний(string stMassa);
        void УстановитьНоль();
        /// <summary>
        /// Sent as SetVsv with the fields GUID, MASSA and USER_BASA; GUID is in capitals here.
        /// </summary>
        void ЗафиксироватьВзвешивание(string Guid, int MASSA, string USER_BASA);
        /// <summary>
        /// Each parameter becomes a form field of the same name, in this order, so renaming or
        /// reordering them changes what the server receives. Returns an empty string on success and
        /// clears any selected automatic weighing.
        /// </summary>
        string ЗаписатьДокументВзвешивания(string CODE, string DOC, string TYP_EVENT, string DATE, string TIME, string IDFIRMA, string FIRMA, string IDFIRMA_POL, string FIRMA_POL, string ID_PUNKT_OTPR, string PUNKT_OTPR, string ID_PUNKT_NAZN, string PUNKT_NAZN, string IDGRUZ, string GRUZ_NAME, string IDVoditel, string STRVODITEL, string DOC_NUMB, string DOC_DATE, string DOC_TARA, string DOC_BRUTTO, string DOC_NETTO, string IDMARKA_TS, string MARKA_TS, string NOMER_TS, string REGION_TS, string NOMER_PR, string REGION_PR, string USER_BASA, string TYP_TARA_NAME, string TARA, string DATE_TARA, string TIME_TARA, string TYP_BRUTTO_NAME, string BRUTTO, string DATE_BRUTTO, string TIME_BRUTTO, string NETTO, string ENABLE);
        string ЗаписатьПараметрДокументаВзвешивания(string Guid, string NameValue, string _Value);
        void УстановитьРежимАвтоВзвешивания(int Mode);
        void ВыбратьАвтоВзвешивание();
        /// <summary>
        /// Returns an empty string when nothing is selected or the record has no such name.
        /// </summary>
        string ПолучитьПараметрАвтоВзвешивания(string ParName);
        /// <summary>
        /// PhotoIndex runs from 1 to 4; 0 or 5 returns an empty string.
        /// </summary>
        string ПолучитьФотоАвтоВзвешОтвес1(int PhotoIndex);
        string ПолучитьФотоАвтоВзвешОтвес2(int PhotoIndex);
        void УстановитьРазрешитьПроезд();
        void УстановитьРазрешитьПроезд1();
        void УстановитьРазрешитьПроезд2();
        void ЗафиксироватьОсь(string Guid, int MASSA);
    }
}
