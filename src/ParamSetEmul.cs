/*
 * Carries one string field, stMassa, initialised empty rather than null.
 */
using System;

namespace AddIn
{
    public class ParamSetEmul
    {
        public String stMassa = "";            // Масса  строка :  "45.2" 
    }
}
