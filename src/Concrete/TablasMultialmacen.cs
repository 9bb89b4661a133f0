/*
 * Maps a numeric warehouse key to the name of its inventory table, for a fixed set of four keys.
 */
namespace Model.Concrete
{
    public class TablasMultialmacen
    {
        public static string getTable(int claveAlmacen)
        {
            // Keys other than 12, 23, 16 and 26 match no case and return this empty string.
            string tabla = "";

            switch (claveAlmacen)
            {
                case 12:
                    tabla = "INVEERP12";
                    break;
                case 23:
                    tabla = "INVEERP23";
                    break;
                case 16:
                    tabla = "INVEERP16";
                    break;
                case 26:
                    tabla = "INVEERP26";
                    break;
            }
            return tabla;
        }

    }
}
