/*
 * Provides six comparison symbols and evaluates a filter condition between a value the user enters
 * and an item's value. The public compare decides whether the entered text is numeric, and the
 * private overload turns the item into both text and a number before applying the token.
 * getByTypeSymbol picks the symbols that suit a field type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Abstract;
using Model.Entities;
namespace Model.Mock
{
    public class MockSymbolRepository : ISymbolRepository
    {
        private List<Symbol> symbols;
        public MockSymbolRepository()
        {
            symbols = new List<Symbol>();
            symbols.Add(new Symbol(">", "Mayor que", TypeSymbols.Number));
            symbols.Add(new Symbol("<", "Menor que", TypeSymbols.Number));
            symbols.Add(new Symbol("=", "Igual que", TypeSymbols.NumberAndText));
            symbols.Add(new Symbol(">=", "Mayor igual que", TypeSymbols.Number));
            symbols.Add(new Symbol("<=", "Mayor igual que", TypeSymbols.Number));
            symbols.Add(new Symbol("⊃", "Contiene", TypeSymbols.Text));
        }

        public IEnumerable<Symbol> getAll()
        {
            return symbols;
        }

        public bool compare(Symbol symbol, string value, object valueItem)
        {
            var isCompared = false;
            var esNumero = false;
            float numberValue = 0;
            // esNumero selects the numeric branch: with ">" and value "10", an item of 12 matches;
            // with value "abc", every numeric-only token gives false.
            esNumero = float.TryParse(value, out numberValue);
            isCompared = compare(symbol.Token, numberValue, value, valueItem, esNumero);
            return isCompared;
        }

        private bool compare(string token, float numberValue, string stringValue, object valueItem, bool isNumber = true)
        {
            var isCompared = false;
            float numberItem = 0;
            // A null item becomes empty text, and item text that does not parse leaves numberItem
            // at 0.
            string valueItemString = (valueItem == null) ? "" : valueItem.ToString();
            float.TryParse(valueItemString, out numberItem);

            switch (token)
            {
                case ">":
                    if (isNumber) isCompared = numberItem > numberValue;
                    break;

                case "<":
                    if (isNumber) isCompared = numberItem < numberValue;
                    break;

                case ">=":
                    if (isNumber) isCompared = numberItem >= numberValue;
                    break;

                case "<=":
                    if (isNumber) isCompared = numberItem <= numberValue;
                    break;

                case "=":
                    // Numeric equality ignores formatting, so "5" matches 5.0; text equality
                    // ignores case.
                    if (isNumber) isCompared = numberValue == numberItem;
                    else
                        isCompared = stringValue.ToLower().Equals((valueItemString).ToLower().ToString());
                    break;

                case "⊃":
                    // A numeric value is re-rendered, so "05" is searched as "5"; an empty item
                    // never matches, and otherwise a match is either text containing the other,
                    // ignoring case, e.g. "ford" and "Ford Ka".
                    if (isNumber) stringValue = numberValue.ToString();
                    if(valueItemString!="")
                        isCompared = (stringValue.ToLower().ToString().Contains(valueItemString.ToLower().ToString()) || valueItemString.ToLower().ToString().Contains(stringValue.ToLower().ToString()));
                    break;
            }

            return isCompared;
        }

        public IEnumerable<Symbol> getByTypeSymbol(TypeSymbols type)
        {
            // Number gives the five numeric tokens, "=" included; Text gives "=" and "⊃"; any
            // other type gives a copy of all six.
            List<Symbol> list = symbols.ToList();

            if (type.Equals(TypeSymbols.Number))
            {
                list = symbols.Where(s => s.Type.Equals(TypeSymbols.NumberAndText) || s.Type.Equals(TypeSymbols.Number)).ToList();
            }
            if (type.Equals(TypeSymbols.Text))
            {
                list = symbols.Where(s => s.Type.Equals(TypeSymbols.NumberAndText) || s.Type.Equals(TypeSymbols.Text)).ToList();
            }
            return list;
        }
    }
}
