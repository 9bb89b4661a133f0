/*
 * Holds two prefixes and two running counters used to build folio text, one pair for ordinary
 * documents and one for cancellations. It raises change events when any of these is set to a new
 * value. getFolio and getFolioCancelacion only read the values and neither advances its counter,
 * so two calls with no change in between return the same text.
 */
using System.ComponentModel;

namespace Model.Entities
{
    public class ConfiguracionModuloTraspasos : INotifyPropertyChanged
    {
        /// <summary>
        /// The fields are set directly, so construction raises no change events.
        /// </summary>
        public ConfiguracionModuloTraspasos()
        {
            this.id = 0;
            this.folio = "TPS";
            this.consecutivoFolio = 1;
            this.folioCancelacion = "TPSC";
            this.consecutivoFolioCancelacion = 1;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private int id;
        private string folio;
        private int consecutivoFolio;
        private string folioCancelacion;
        private int consecutivoFolioCancelacion;

        /// <summary>
        /// Private, so only these setters raise PropertyChanged, and each does so only when the
        /// value actually changes.
        /// </summary>
        private void notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                if (value != this.id)
                {
                    this.id = value;
                    this.notify("Id");
                }
            }
        }

        public string Folio
        {
            get
            {
                return this.folio;
            }
            set
            {
                if (value != this.folio)
                {
                    this.folio = value;
                    this.notify("Folio");
                }
            }
        }

        public int ConsecutivoFolio
        {
            get
            {
                return this.consecutivoFolio;
            }
            set
            {
                if (value != this.consecutivoFolio)
                {
                    this.consecutivoFolio = value;
                    this.notify("ConsecutivoFolio");
                }

            }
        }

        public string FolioCancelacion
        {
            get
            {
                return this.folioCancelacion;
            }
            set
            {
                if(value != this.folioCancelacion)
                {
                    this.folioCancelacion = value;
                    this.notify("FolioCancelacion");
                }
            }
        }

        public int ConsecutivoFolioCancelacion
        {
            get
            {
                return this.consecutivoFolioCancelacion;
            }
            set
            {
                if (value != this.consecutivoFolioCancelacion)
                {
                    this.consecutivoFolioCancelacion = value;
                    this.notify("ConsecutivoFolioCancelacion");
                }
            }
        }

        /// <summary>
        /// Joins prefix, "E" when esEntrada is true or "S" otherwise, and the counter, with no
        /// padding or separator: with the defaults, true gives "TPSE1" and false gives "TPSS1", and
        /// a counter of 12 gives "TPSE12".
        /// </summary>
        public string getFolio(bool esEntrada)
        {
            string type = "S";
            if (esEntrada)
            {
                type = "E";
            }
            string result = string.Format("{0}{1}{2}", this.Folio, type, this.ConsecutivoFolio);
            return result;
        }

        /// <summary>
        /// Same layout with the cancellation prefix and counter: the defaults give "TPSCE1" for
        /// true and "TPSCS1" for false.
        /// </summary>
        public string getFolioCancelacion(bool esEntrada)
        {
            string type = "S";
            if (esEntrada)
            {
                type = "E";
            }
            string result = string.Format("{0}{1}{2}", this.FolioCancelacion, type, this.ConsecutivoFolioCancelacion);
            return result;
        }
    }
}
