/*
 * Writes a peso amount in uppercase Spanish words, followed by its cents as a fraction. parse
 * rounds to two decimals, splits the integer part into three-digit groups, and renders the
 * millions, thousands and units groups in that order. Each group goes through getAsCentena and is
 * followed by its scale or currency word. casosEspeciales then shortens "ciento" before a scale
 * word, and getFraccion appends the cents read from the number's text. For example, 1521.5 yields
 * "UN MIL QUINIENTOS VEINTE Y UN PESOS 50/100 M.N.".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Concrete
{
    public class ConvertNumberToLetter
    {
        String[] UNIDADES = { "", "un ", "dos ", "tres ", "cuatro ", "cinco ", "seis ", "siete ", "ocho ", "nueve " };
        String[] DECENAS10To19 = { "diez ", "once ", "doce ", "trece ", "catorce ", "quince ", "dieciseis ", "diecisiete ", "dieciocho ", "diecinueve ", "veinte ", "treinta ", "cuarenta ", "cincuenta ", "sesenta ", "setenta ", "ochenta ", "noventa " };
        String[] DECENAS = { "", "diez ", "veinte ", "treinta ", "cuarenta ", "cincuenta ", "sesenta ", "setenta ", "ochenta ", "noventa " };
        String[] CENTENAS = { "", "ciento ", "doscientos ", "trescientos ", "cuatrocientos ", "quinientos ", "seiscientos ", "setecientos ", "ochocientos ", "novecientos " };
        String[] numeros = { "", "uno", "dos", "tres", "cuatro", "cinco", "seis", "siete", "ocho", "nueve" };

        /// <summary>
        /// Parsear un numero a letras
        /// </summary>
        /// <param name="number"></param>
        /// <returns>string of number</returns>
        public string parse(double number)
        {
            number = Math.Round(number, 2);
            List<int> sections = splitNumber(number);
            string letter = "";
            // Only sections 0 to 2 are rendered, so a fourth group, present from 1,000,000,000 up,
            // is not read.
            if (sections.Count >= 3)
            {
                letter += getAsCentena(sections[2]);
                letter += getMonedaMillones(number);
            }
            // An empty thousands group adds no "mil": 1000000 is "un millon pesos".
            if (sections.Count >= 2 && sections[1] > 0)
            {
                letter += getAsCentena(sections[1]);
                letter += getMonedaMillares(number);
            }
            if (sections.Count >= 1)
            {
                letter += getAsCentena(sections[0]);
                letter += getMoneda(number);
            }
            letter = casosEspeciales(letter, number);
            letter += getFraccion(number);
            return letter.ToUpper();
        }

        /// <summary>
        /// separa un numero por secciones, millones, miles y centenas.
        /// </summary>
        /// <param name="number"></param>
        /// <returns>sections of number</returns>
        private List<int> splitNumber(double number)
        {
            List<int> sections = new List<int>();
            // The cast drops the fraction, and groups are cut from the right, so sections[0] holds
            // units, [1] thousands and [2] millions. 1234567 gives [567, 234, 1], and 1000000
            // gives [0, 0, 1].
            int n = (int)number;
            string section = "";
            int i = 0;
            for (int x = n.ToString().Length - 1; x >= 0; x--)
            {
                if (i != 0)
                {
                    if (i % 3 == 0)
                    {
                        sections.Add(int.Parse(section));
                        section = "";
                    }
                }
                section = n.ToString()[x].ToString() + section;
                i++;
            }
            if (section != "")
            {
                sections.Add(int.Parse(section));
            }
            return sections;
        }

        private string getAsCentena(double number)
        {
            string letter = "";

            // Digits are split by place value rather than by digit index. For 121, unidades is 1,
            // decenas 20 and centenas 100, so getDecena receives 21 and the group reads "ciento
            // veinte y un".
            int unidades = (int)(number % 10);
            int decenas = (int)((number % 100) - unidades);
            int centenas = (int)((number % 1000) - unidades - decenas);
            letter += getCentena(centenas);
            letter += getDecena(decenas + unidades);
            letter += complemento(unidades, decenas);
            letter += getUnidad(unidades, decenas);
            return letter;
        }

        private string casosEspeciales(string letter, double number)
        {
            // The trailing space in "ciento mil " keeps it from matching inside "ciento millones",
            // which the second replacement handles. An amount of 100 reads "ciento pesos" before
            // this step and "cien pesos" after.
            if (letter.Contains("ciento pesos") || letter.Contains("ciento millones") || letter.Contains("ciento mil "))
            {
                letter = letter.Replace("ciento pesos", "cien pesos");
                letter = letter.Replace("ciento millones", "cien millones");
                letter = letter.Replace("ciento mil ", "cien mil ");
            }
            return letter;
        }

        private string getCentena(int number)
        {
            string letter = "";
            int centena = (int)number / 100;
            letter = CENTENAS[centena];
            return letter;
        }

        private string complemento(int unidades, int decenas)
        {
            string letter = "";
            if (decenas >= 20)
            {
                if (unidades > 0)
                {
                    letter = "y ";
                }
            }
            return letter;
        }

        private string getDecena(double number)
        {
            string letter = "";

            // Values 10 to 19 index DECENAS10To19 by their last digit, so 15 gives "quince ".
            if (number >= 10 && number <= 19)
            {
                int decena = (int)(number % 10);
                letter = DECENAS10To19[decena];
            }
            else
            {
                if (number >= 10 && number < 100)
                {
                    int decena = (int)number / 10;
                    letter = DECENAS[decena];
                }
            }
            return letter;
        }

        private string getUnidad(int number, int decena)
        {
            // Returns nothing for 0 and for the teens, whose word getDecena already wrote because
            // their tens value is 10. A 1 renders as "un", so 21 becomes "veinte y un".
            if (number <= 0)
            {
                return "";
            }
            string letter = "";
            if (number.ToString().Length == 1)
            {
                if (decena != 10)
                {
                    letter = UNIDADES[number];
                }

            }
            return letter;
        }

        public string getMonedaMillones(double number)
        {
            string letter = "millon ";
            // Amounts from one million up to 1,999,999 take the singular.
            if (number >= 2000000)
            {
                letter = "millones ";
            }
            return letter;
        }

        public string getMonedaMillares(double number)
        {
            string letter = "mil ";
            return letter;
        }

        public string getMoneda(double number)
        {
            string letter = "peso ";
            // Amounts above 1 take "pesos" and exactly 1 takes "peso". Below 1 no currency word is
            // written, so 0.5 renders only as "50/100 M.N.".
            if (number > 1)
            {
                letter = "pesos ";
            }
            if (number < 1)
                letter = "";
            return letter;
        }

        private string getFraccion(double number)
        {

            string letter = "00/100";

            // number.ToString() uses the current culture, so the cents are found only when its
            // decimal separator is a period. Without a fractional part the result is "00/100",
            // with no "M.N.". A single digit is a tenth: 12.5 gives "50/100 M.N.", while 12.05
            // keeps its text and gives "05/100 M.N.".
            if (number.ToString().Contains('.'))
            {
                string[] split_digit = number.ToString().Split('.');
                string centavos = split_digit[split_digit.Length - 1];
                double n_centavos = double.Parse(centavos);
                if (n_centavos <= 9 && centavos.Length <= 1)
                {
                    n_centavos = n_centavos * 10;
                    letter = string.Format("{0}/100 M.N.", n_centavos);
                }
                else
                {
                    letter = string.Format("{0}/100 M.N.", centavos);
                }

            }

            return letter;
        }
    }
}
