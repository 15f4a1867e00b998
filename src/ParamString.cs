/*
 * Wraps one string, strValue, which starts empty rather than null.
 */
using System;

namespace AddIn
{
    public class ParamString
    {
        public String strValue = "";          // строка
    }
}
