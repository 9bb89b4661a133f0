/*
 * Pairs a token string with a description and a TypeSymbols category, all set through the
 * constructor.
 */
using System;

namespace Model.Entities{
	public class Symbol
	{
		public Symbol (string token, string description, TypeSymbols type)
		{
			Token = token;
			Description = description;
			Type = type;
		}
		public string Token { get; set; }
		public string Description { get; set; }
		public TypeSymbols Type { get; set; }

		/// <summary>
		/// Parses value as a float into a local variable and returns the response flag.
		/// </summary>
		public bool compare(string value, object valueItem)
		{
			bool response = false;

			float tempInt = 0;
			float.TryParse(value, out tempInt);

			return response;
		}
	}
}
