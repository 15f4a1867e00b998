using System;

namespace AddIn
{
    public class ParamSaveDocParamer
    {
        public String Guid = "";          // GUID Сохраняемого документа 
        public String NameValue = "";     // Наименование параметра VES_TIC
        /// <summary>
        /// Text value; NameValue chooses which document parameter receives it.
        /// </summary>
        public String _Value = "";        //  Значение сохраняемого параметра 
    }
}
