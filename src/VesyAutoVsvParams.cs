/*
 * Keeps a record of string fields and lets callers read any of them by a text key through
 * GetParamByName. Keys are upper-cased before matching, so "code", "Code" and "CODE" all return
 * the CODE field. Any key outside the switch returns an empty string, the same value an unset
 * field holds, so a caller gets the same answer for an unknown key and an empty field. Nothing
 * here writes the fields; they are public and start empty.
 */
using System;

namespace AddIn
{
    public class VesyAutoVsvParams
    {
        /// <summary>
        /// Maps a key to one field through a switch over literal upper-case names, so a new field
        /// needs a matching case here or the lookup answers "" for it.
        /// </summary>
        public string GetParamByName(string _ParName)
        {
            // A null key throws NullReferenceException here, before any case is tried.
            // Upper-casing follows the current culture, so under casing rules that treat the
            // letter i differently, a lower-case key containing i may not match.
            switch (_ParName.ToUpper())
            {
                case "CODE": return CODE;
                case "DOC": return DOC;
                case "TYP_EVENT": return TYP_EVENT;
                case "DATE": return DATE;
                case "TIME": return TIME;
                case "IDFIRMA": return IDFIRMA;
                case "FIRMA": return FIRMA;
                case "IDFIRMA_POL": return IDFIRMA_POL;
                case "FIRMA_POL": return FIRMA_POL;
                case "ID_PUNKT_OTPR": return ID_PUNKT_OTPR;
                case "PUNKT_OTPR": return PUNKT_OTPR;
                case "ID_PUNKT_NAZN": return ID_PUNKT_NAZN;
                case "PUNKT_NAZN": return PUNKT_NAZN;
                case "IDGRUZ": return IDGRUZ;
                case "GRUZ_NAME": return GRUZ_NAME;
                // The key IDVODITEL returns the mixed-case field IDVoditel; for example,
                // "IdVoditel" upper-cases to "IDVODITEL" and lands on this case.
                case "IDVODITEL": return IDVoditel;
                case "STRVODITEL": return STRVODITEL;
                case "DOC_NUMB": return DOC_NUMB;
                case "DOC_DATE": return DOC_DATE;
                case "DOC_TARA": return DOC_TARA;
                case "DOC_BRUTTO": return DOC_BRUTTO;
                case "DOC_NETTO": return DOC_NETTO;
                case "IDMARKA_TS": return IDMARKA_TS;
                case "MARKA_TS": return MARKA_TS;
                case "NOMER_TS": return NOMER_TS;
                case "REGION_TS": return REGION_TS;
                case "NOMER_PR": return NOMER_PR;
                case "REGION_PR": return REGION_PR;
                case "USER_BASA": return USER_BASA;
                case "TYP_TARA_NAME": return TYP_TARA_NAME;
                case "TARA": return TARA;
                case "DATE_TARA": return DATE_TARA;
                case "TIME_TARA": return TIME_TARA;
                case "TYP_BRUTTO_NAME": return TYP_BRUTTO_NAME;
                case "BRUTTO": return BRUTTO;
                case "DATE_BRUTTO": return DATE_BRUTTO;
                case "TIME_BRUTTO": return TIME_BRUTTO;
                case "NETTO": return NETTO;
                case "ENABLE": return ENABLE;
                // DATETIME_UPDATE has no counterpart in ParamSaveDoc, whose field names match the
                // cases above.
                case "DATETIME_UPDATE": return DATETIME_UPDATE;

                // Twelve keys, AXIS1 to AXIS12, map to the fields with the same number; a key such
                // as AXIS0 or AXIS13 falls to the default and yields "".
                case "AXIS1": return AXIS1;
                case "AXIS2": return AXIS2;
                case "AXIS3": return AXIS3;
                case "AXIS4": return AXIS4;
                case "AXIS5": return AXIS5;
                case "AXIS6": return AXIS6;
                case "AXIS7": return AXIS7;
                case "AXIS8": return AXIS8;
                case "AXIS9": return AXIS9;
                case "AXIS10": return AXIS10;
                case "AXIS11": return AXIS11;
                case "AXIS12": return AXIS12;

                // The second axis group puts the _2 suffix after the number, so AXIS1_2 matches,
                // while AXIS_1_2 and AXIS2_1 are not keys here.
                case "AXIS1_2": return AXIS1_2;
                case "AXIS2_2": return AXIS2_2;
                case "AXIS3_2": return AXIS3_2;
                case "AXIS4_2": return AXIS4_2;
                case "AXIS5_2": return AXIS5_2;
                case "AXIS6_2": return AXIS6_2;
                case "AXIS7_2": return AXIS7_2;
                case "AXIS8_2": return AXIS8_2;
                case "AXIS9_2": return AXIS9_2;
                case "AXIS10_2": return AXIS10_2;
                case "AXIS11_2": return AXIS11_2;
                case "AXIS12_2": return AXIS12_2;
                // Unmatched keys, including an empty string, return "" instead of throwing, so a
                // misspelt name reads as an empty value.
                default: return "";
             }
        }

        /// <summary>
        /// Every field starts as "", so GetParamByName returns null only if a caller has assigned
        /// null to a field.
        /// </summary>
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
        public string DATETIME_UPDATE = "";

        /// <summary>
        /// Both axis groups hold text, not numbers; this class neither parses nor checks them.
        /// </summary>
        public string AXIS1 = "";
        public string AXIS2 = "";
        public string AXIS3 = "";
        public string AXIS4 = "";
        public string AXIS5 = "";
        public string AXIS6 = "";
        public string AXIS7 = "";
        public string AXIS8 = "";
        public string AXIS9 = "";
        public string AXIS10 = "";
        public string AXIS11 = "";
        public string AXIS12 = "";

        public string AXIS1_2 = "";
        public string AXIS2_2 = "";
        public string AXIS3_2 = "";
        public string AXIS4_2 = "";
        public string AXIS5_2 = "";
        public string AXIS6_2 = "";
        public string AXIS7_2 = "";
        public string AXIS8_2 = "";
        public string AXIS9_2 = "";
        public string AXIS10_2 = "";
        public string AXIS11_2 = "";
        public string AXIS12_2 = "";
    }
}
