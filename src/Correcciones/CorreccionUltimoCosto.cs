/*
 * Builds SQL update scripts that set ULT_COSTO on inventory articles to the cost of their latest
 * purchase line, and prints them to the console instead of running them. Each method first
 * collects a list of article keys with one query. It then runs two lookups per article on the same
 * SqlConnectionDB and prints a pair of UPDATE statements, one for the SAE inventory table and one
 * for the ERP inventory table. An error on one article is caught, its text is appended to a
 * summary, and the loop moves on to the next article. The summary is printed after the separator
 * line.
 */
using System;
using System.Collections.Generic;
using Model.Shared;
using Model.Helpers;
using Model.Concrete;

namespace Model.Correcciones{
	public class CorreccionUltimoCosto
	{
		/// <summary>
		/// Works only on articles that have a discounted purchase line in a purchase made from the
		/// year-and-month cutoff onward. It prints an update only when the stored cost differs from
		/// the latest purchase cost once both are rounded to two decimals.
		/// </summary>
		public void corregir() {
			string pc = FormatTableDatabase.getTableSae ("PAR_COMPC");

			string c = FormatTableDatabase.getTableSae ("COMPC");
			string i = FormatTableDatabase.getTableSae ("INVE");
			string terp = FormatTableDatabase.getTableErp ("INVEERP");

			string qs = "";
			qs += string.Format("SELECT p.CVE_ART FROM {0} p ", pc);
			qs += string.Format ("LEFT JOIN {0} c ", c);
			qs += "ON p.CVE_DOC = c.CVE_DOC ";
			// GROUP BY returns each article once, however many qualifying lines it has. The date
			// test keeps later years, plus months from the cutoff onward within the cutoff year.
			qs += "WHERE p.DESCU>0 AND (YEAR(c.FECHAELAB) > 2018 OR (YEAR(c.FECHAELAB) = 2018 AND MONTH(c.FECHAELAB) >= 09)) GROUP BY p.CVE_ART ";
			SqlConnectionDB cnn = new SqlConnectionDB ();
			List<string> articulosAfectados = new List<string> ();
			// The callback runs once per returned row, so an empty result leaves the list empty
			// and the loop below does nothing.
			cnn.query (qs, (dataReader) => {
				string cveArt = MyHelpers.parseToString(dataReader,"CVE_ART");
				articulosAfectados.Add(cveArt);
			}); 
			int count = articulosAfectados.Count;
			int a= 1;
			string excep = "";
			foreach (string cveArt in articulosAfectados) {
				try{
					Console.WriteLine ("--"+(a++) +" de " + count);
					// Doubles single quotes so the key can sit inside a SQL string literal, for
					// example AB'1 becomes AB''1. A null key is turned into an empty string first.
					string cveArtSql = (cveArt ?? "").Replace ("'", "''");
					// CAST orders movements numerically, so movement 10 ranks above 9. TOP 1 then
					// keeps only the latest line.
					qs = String.Format ("SELECT TOP 1 COST_DEV FROM {0} WHERE CVE_ART='{1}' ORDER BY CAST(NUM_MOV as int) DESC",pc,cveArtSql);
					// -1 marks "no row found". Each variable keeps this value if its query returns
					// nothing, because the callback never runs.
					float ultimoCosto = -1;
					float ultimoCostoInve = -1;
					cnn.query (qs, (dataReader) => {
						ultimoCosto = MyHelpers.parseToFloat(dataReader,"COST_DEV");
					}); 
					qs = String.Format ("SELECT TOP 1 ULT_COSTO FROM {0} WHERE CVE_ART='{1}'",i,cveArtSql);
					cnn.query (qs, (dataReader) => {
						ultimoCostoInve = MyHelpers.parseToFloat(dataReader,"ULT_COSTO");
					}); 
					// Compares the costs rounded to two decimals. 12.344 against 12.34 prints
					// nothing, while 12.35 against 12.34 prints an update. If the article has no
					// inventory row, ultimoCostoInve stays at -1 and differs from any cost that
					// was found.
					if (ultimoCosto > -1 && Math.Round(ultimoCostoInve,2)!=Math.Round(ultimoCosto,2)) {
						// The statement is only written to the console. The same cost and escaped
						// key go into both tables.
						Console.WriteLine ("UPDATE {0} SET ULT_COSTO={1} WHERE CVE_ART='{2}';UPDATE {3} SET ULT_COSTO={4} WHERE CVE_ART='{5}';", i, ultimoCosto, cveArtSql
							,terp
							, ultimoCosto, cveArtSql);
					}
				}catch(Exception e){
					// Each entry starts with "--" and ends with a newline, so every error line
					// reads as a SQL comment.
					excep += String.Format ("--Revisar Producto. {0}. {1}\n", cveArt,e.ToString());
				}
			}

			Console.WriteLine ("------------------------------");

			// Wraps the collected errors in a block comment, so the whole console output can be
			// run as a script.
			Console.WriteLine ("/*"+excep+"*/");
		}

		/// <summary>
		/// Covers every article in the inventory table and prints an update whenever a purchase
		/// cost exists, with no comparison against the stored cost. The latest purchase line is
		/// picked by document key rather than by movement number.
		/// </summary>
		public void corregirV2() {
			string pc = FormatTableDatabase.getTableSae ("PAR_COMPC");
			string c = FormatTableDatabase.getTableSae ("COMPC");
			string i = FormatTableDatabase.getTableSae ("INVE");
			string terp = FormatTableDatabase.getTableErp ("INVEERP");

			string qs = "";
			qs += string.Format ("SELECT CVE_ART FROM {0}", i);
			SqlConnectionDB cnn = new SqlConnectionDB ();
			List<string> articulosAfectados = new List<string> ();
			cnn.query (qs, (dataReader) => {
				string cveArt = MyHelpers.parseToString (dataReader, "CVE_ART");
				articulosAfectados.Add (cveArt);
			}); 
			int count = articulosAfectados.Count;
			int a = 1;
			string excep = "";
			foreach (string cveArt in articulosAfectados) {
				try {
					Console.WriteLine ("--" + (a++) + " de " + count);
					string cveArtSql = (cveArt ?? "").Replace ("'", "''");
					// Orders by CVE_DOC cast to int, so the newest document is the one with the
					// highest numeric key.
					qs = String.Format ("SELECT TOP 1 COST_DEV FROM {0} WHERE CVE_ART='{1}' ORDER BY CAST(CVE_DOC as int) DESC", pc, cveArtSql);
					float ultimoCosto = -1;
					cnn.query (qs, (dataReader) => {
						ultimoCosto = MyHelpers.parseToFloat (dataReader, "COST_DEV");
					}); 
					// Any cost found prints an update, even when it equals the cost already
					// stored.
					if (ultimoCosto > -1) {
						Console.WriteLine ("UPDATE {0} SET ULT_COSTO={1} WHERE CVE_ART='{2}';UPDATE {3} SET ULT_COSTO={4} WHERE CVE_ART='{5}';",i , ultimoCosto, cveArtSql
							, terp
							, ultimoCosto, cveArtSql);
					}
				} catch (Exception e) {
					// These entries are printed as plain text after the separator, with no
					// block-comment wrapper.
					excep += String.Format ("--Revisar Producto. {0}", cveArt);
					excep += String.Format ("--Error: {0}", e.ToString());
				}
			}

			Console.WriteLine ("----------------------------------------");

			Console.WriteLine (excep);
		}
	}
}
