/*
 * Holds a flat set of named string fields with no behaviour; every field starts as an empty
 * string, so an unset value reads as "" rather than null. Its field names match, one for one, the
 * first 39 fields of VesyAutoVsvParams. That class adds DATETIME_UPDATE, two groups of axis fields
 * and a read-by-name method.
 */
namespace AddIn
{
    public class ParamSaveDoc
    {
        public string CODE = "";
        public string DOC = "";
        public string TYP_EVENT = "";
        public string DATE = "";
        public string TIME = "";
        public string IDFIRMA = "";
        public string FIRMA = "";
        public string IDFIRMA_POL = "";
        public string FIRMA_POL = "";
        public string ID_PUNKT_OTPR = "";
        public string PUNKT_OTPR = "";
        public string ID_PUNKT_NAZN = "";
        public string PUNKT_NAZN = "";
        public string IDGRUZ = "";
        public string GRUZ_NAME = "";
        /// <summary>
        /// IDVoditel is the only mixed-case name here; VesyAutoVsvParams reaches its counterpart
        /// through the upper-case key IDVODITEL.
        /// </summary>
        public string IDVoditel = "";
        public string STRVODITEL = "";
        public string DOC_NUMB = "";
        public string DOC_DATE = "";
        public string DOC_TARA = "";
        public string DOC_BRUTTO = "";
        public string DOC_NETTO = "";
        public string IDMARKA_TS = "";
        public string MARKA_TS = "";
        public string NOMER_TS = "";
        public string REGION_TS = "";
        public string NOMER_PR = "";
        public string REGION_PR = "";
        public string USER_BASA = "";
        public string TYP_TARA_NAME = "";
        public string TARA = "";
        public string DATE_TARA = "";
        public string TIME_TARA = "";
        public string TYP_BRUTTO_NAME = "";
        public string BRUTTO = "";
        public string DATE_BRUTTO = "";
        public string TIME_BRUTTO = "";
        public string NETTO = "";
        public string ENABLE = "";
    }
}
