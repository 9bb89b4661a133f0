/*
 * Symbol categories: Number 0, Text 1, NumberAndText 2.
 */
namespace Model.Entities
{
    public enum TypeSymbols
    {
       Number,
       Text,
       NumberAndText
    }
}
