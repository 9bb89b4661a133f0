/*
 * Declares Symbol lookups, either all symbols or those of one TypeSymbols, and comparing a string
 * value and an untyped item against a Symbol.
 */
using Model.Entities;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface ISymbolRepository
    {
        IEnumerable<Symbol> getByTypeSymbol(TypeSymbols type);
        IEnumerable<Symbol> getAll();
        bool compare(Symbol symbol, string value, object valueItem);
    }
}
