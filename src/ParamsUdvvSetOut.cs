/*
 * Pairs two integers, NBit and Value, both defaulting to zero.
 */
namespace AddIn
{
    public class ParamsUdvvSetOut
    {
        public int NBit = 0;          // Номер бита
        public int Value = 0;         // Значение 
    }
}
