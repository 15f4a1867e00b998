using System;

namespace AddIn
{
    public class ParamSetVsv
    {
        public String Guid = "";          // GUID Cправочника VSV 
        
        /// <summary>
        /// Mass here is an int, unlike the string masses elsewhere.
        /// </summary>
        public int    MASSA = 0;          // Значение массы
        public String USER_BASA = "";     // АВТО=1 ФСО=2 (1 - ОПЕРАТОР)
    }
}
