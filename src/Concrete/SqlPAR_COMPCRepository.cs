/*
 * Reads and writes PAR_COMPC line rows through an ISqlConnectionDB. Each public method gets its
 * SQL text from a private builder in the Queries region and binds values as SqlParameter objects.
 * Reads go through connectionSql.query with a callback that copies columns out of the IDataReader
 * into captured locals. Writes go through connectionSql.nonQuery, whose affected-row count becomes
 * a bool. A row is found by its document key, and single-line lookups also use the article key and
 * line number. The only shared state is the connection set once in the constructor.
 */
using Model.Abstract;
using Model.Shared;
using Model.Entities;
using System.Data;
using System.Data.SqlClient;
using System;
using Model.Helpers;
using System.Collections.Generic;

namespace Model.Concrete
{
    /// <summary>
    /// Repository behind IPAR_COMPCRepository. Reads return defaults when nothing matches, and
    /// writes report failure as false rather than throwing.
    /// </summary>
    public class SqlPAR_COMPCRepository:IPAR_COMPCRepository
    {
        /// <summary>
        /// Set only in the constructor. Every query and nonQuery in the class goes through it.
        /// </summary>
        private ISqlConnectionDB connectionSql;
        /// <summary>
        /// The optional argument lets callers inject a connection, while a plain new
        /// SqlPAR_COMPCRepository() builds its own.
        /// </summary>
        public SqlPAR_COMPCRepository(ISqlConnectionDB connectionSql=null)
        {
            // The parameter shadows the field, so the fallback is stored in the parameter and then
            // copied to the field on the next step.
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns the PXR of one line, or 0 when no row comes back, because pxr keeps its start
        /// value unless the callback runs. A null claveDocumento throws at Trim, and nothing here
        /// catches it.
        /// </summary>
        public float getPXR(string claveDocumento, string claveArticulo, int numPartida)
        {
            string query = querySearchPXR();
             float pxr=0;
            var parameters = new List<IDataParameter>();
            // The document key is trimmed on both ends, and the SQL left-trims the column. A
            // stored "  C100" therefore matches an argument of " C100 ".
            parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
            // The article key is not trimmed, so it must equal the stored CVE_ART as given.
            parameters.Add(new SqlParameter("@CVE_ART", claveArticulo));
            parameters.Add(new SqlParameter("@NUM_PAR", numPartida));
          

            // The lambda assigns the captured local, which is how the read value leaves the
            // callback.
            connectionSql.query(query, (IDataReader dataReader)=>{
                pxr = MyHelpers.parseToFloat(dataReader,"PXR");
            },parameters);

            return pxr;
        }

        /// <summary>
        /// Same pattern as getPXR for NUM_MOV: 0 when no row comes back, and a null document key
        /// throws at Trim.
        /// </summary>
        public int getNumMov(string claveDocumento, string claveArticulo, int numPartida)
        {
            string query = querySearchNumMov();
            int numMov = 0;
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC", claveDocumento.Trim()));
            parameters.Add(new SqlParameter("@CVE_ART", claveArticulo));
            parameters.Add(new SqlParameter("@NUM_PAR", numPartida));
          

            connectionSql.query(query, (IDataReader dataReader)=>{
                numMov = MyHelpers.parseToInt(dataReader,"NUM_MOV");
            },parameters);

            return numMov;
        }

        /// <summary>
        /// Returns a PAR_COMPC with only PXR and CANT filled, holding the totals over all lines of
        /// the document. Example: two lines with PXR 2 and 3 and CANT 5 and 1 give PXR 5 and CANT
        /// 6. The result is null only if the callback never runs.
        /// </summary>
        public PAR_COMPC getSumPXRAndCANT(string claveDocumento){
            string query=querySearchSumPXRAndCANT();
            PAR_COMPC partida=null;
            var parameters=new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC",claveDocumento.Trim()));

            connectionSql.query(query,(IDataReader dataReader)=>{
                partida=new PAR_COMPC();
                partida.PXR=MyHelpers.parseToFloat(dataReader,"PXR");
                partida.CANT=MyHelpers.parseToFloat(dataReader,"CANT");
            },parameters);

            return partida;
        }

        /// <summary>
        /// All work sits inside the try, so a null key or a database error is written to the
        /// console and yields false instead of propagating.
        /// </summary>
        public bool updatePXR(string claveDocumento, string claveArticulo, int numPartida, float PXR){
            bool success=false;
            try{
                string query=queryUpdatePXR();
                var parameters=new List<IDataParameter>();
                parameters.Add(new SqlParameter("@CVE_DOC",claveDocumento.Trim()));
                parameters.Add(new SqlParameter("@CVE_ART",claveArticulo));
                parameters.Add(new SqlParameter("@NUM_PAR",numPartida));
                parameters.Add(new SqlParameter("@PXR",PXR));

                int updated=this.connectionSql.nonQuery(query,parameters);
                // Zero affected rows, meaning no line matched, gives false. Updating several
                // matching rows still counts as success.
                success=(updated>=1);
            }catch(Exception e){
                Console.WriteLine("Error: {0}",e);
            }

            return success;
        }

        /// <summary>
        /// Inserts one row and returns true if at least one row was reported written. Exceptions
        /// are logged to the console and give false.
        /// </summary>
        public bool save(PAR_COMPC parCompc)
        {
            bool success=false;
            try{
                string query=querySave();
                var parameters=new List<IDataParameter>();
                // Unlike the read methods, CVE_DOC is sent untrimmed. Each parameter name must
                // match a placeholder in querySave's VALUES list.
                parameters.Add(new SqlParameter("@CVE_DOC",parCompc.CVE_DOC));
                parameters.Add(new SqlParameter("@NUM_PAR",parCompc.NUM_PAR));
                parameters.Add(new SqlParameter("@CVE_ART",parCompc.CVE_ART));
                parameters.Add(new SqlParameter("@CANT",parCompc.CANT));
                parameters.Add(new SqlParameter("@PXR",parCompc.PXR));
                parameters.Add(new SqlParameter("@PREC",parCompc.PREC));
                parameters.Add(new SqlParameter("@COST",parCompc.COST));
                parameters.Add(new SqlParameter("@IMPU1",parCompc.IMPU1));
                parameters.Add(new SqlParameter("@IMPU2",parCompc.IMPU2));
                parameters.Add(new SqlParameter("@IMPU3",parCompc.IMPU3));
                parameters.Add(new SqlParameter("@IMPU4",parCompc.IMPU4));
                parameters.Add(new SqlParameter("@IMP1APLA",parCompc.IMP1APLA));
                parameters.Add(new SqlParameter("@IMP2APLA",parCompc.IMP2APLA));
                parameters.Add(new SqlParameter("@IMP3APLA",parCompc.IMP3APLA));
                parameters.Add(new SqlParameter("@IMP4APLA",parCompc.IMP4APLA));
                parameters.Add(new SqlParameter("@TOTIMP1",parCompc.TOTIMP1));
                parameters.Add(new SqlParameter("@TOTIMP2",parCompc.TOTIMP2));
                parameters.Add(new SqlParameter("@TOTIMP3",parCompc.TOTIMP3));
                parameters.Add(new SqlParameter("@TOTIMP4",parCompc.TOTIMP4));
                parameters.Add(new SqlParameter("@DESCU",parCompc.DESCU));
                parameters.Add(new SqlParameter("@ACT_INV",parCompc.ACT_INV));
                parameters.Add(new SqlParameter("@TIP_CAM",parCompc.TIP_CAM));
                parameters.Add(new SqlParameter("@UNI_VENTA",parCompc.UNI_VENTA));
                parameters.Add(new SqlParameter("@TIPO_ELEM",parCompc.TIPO_ELEM));
                parameters.Add(new SqlParameter("@TIPO_PROD",parCompc.TIPO_PROD));
                parameters.Add(new SqlParameter("@CVE_OBS",parCompc.CVE_OBS));
                parameters.Add(new SqlParameter("@REG_SERIE",parCompc.REG_SERIE));
                parameters.Add(new SqlParameter("@E_LTPD",parCompc.E_LTPD));
                parameters.Add(new SqlParameter("@FACTCONV",parCompc.FACTCONV));
                parameters.Add(new SqlParameter("@COST_DEV",parCompc.COST_DEV));
                parameters.Add(new SqlParameter("@NUM_ALM",parCompc.NUM_ALM));
                parameters.Add(new SqlParameter("@MINDIRECTO",parCompc.MINDIRECTO));
                parameters.Add(new SqlParameter("@NUM_MOV",parCompc.NUM_MOV));
                parameters.Add(new SqlParameter("@TOT_PARTIDA",parCompc.TOT_PARTIDA));
                // A SqlParameter whose Value is null is treated as not supplied, so null nullable
                // fields are turned into DBNull.Value to store SQL NULL.
                parameters.Add(new SqlParameter("@MAN_IEPS",parCompc.MAN_IEPS??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@APL_MAN_IMP",parCompc.APL_MAN_IMP??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@CUOTA_IEPS",parCompc.CUOTA_IEPS??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@APL_MAN_IEPS",parCompc.APL_MAN_IEPS??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@MTO_PORC",parCompc.MTO_PORC??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@MTO_CUOTA",parCompc.MTO_CUOTA??(object)DBNull.Value));
                parameters.Add(new SqlParameter("@CVE_ESQ",parCompc.CVE_ESQ));
                parameters.Add(new SqlParameter("@DESCR_ART",parCompc.DESCR_ART??(object)DBNull.Value));

                int saved=this.connectionSql.nonQuery(query,parameters);
                success=(saved>=1);
            }catch(Exception e){
                Console.WriteLine("Error: {0}",e);
            }

            return success;
        }

        /// <summary>
        /// Builds one PAR_COMPC per returned row. With no match the list is empty, never null.
        /// </summary>
        public IEnumerable<PAR_COMPC> getBy(string claveDocumento)
        {
            List<PAR_COMPC> partidas=new List<PAR_COMPC>();
            string query=queryGetBy();
            var parameters=new List<IDataParameter>();
            parameters.Add(new SqlParameter("@CVE_DOC",claveDocumento.Trim()));
            // This uses the connection injected in the constructor, like the other methods.
            connectionSql.query(query,(IDataReader dataReader)=>{
                // Only the columns up to TOT_PARTIDA and CVE_ESQ are read. The IEPS, manual-tax
                // and DESCR_ART fields that save writes stay at their defaults here.
                PAR_COMPC compc=new PAR_COMPC();
                compc.CVE_DOC=MyHelpers.parseToString(dataReader,"CVE_DOC");
                compc.NUM_PAR=MyHelpers.parseToInt(dataReader,"NUM_PAR");
                compc.CVE_ART=MyHelpers.parseToString(dataReader,"CVE_ART");
                compc.CANT=MyHelpers.parseToFloat(dataReader,"CANT");
                compc.PXR=MyHelpers.parseToFloat(dataReader,"PXR");
                compc.PREC=MyHelpers.parseToFloat(dataReader,"PREC");
                compc.COST=MyHelpers.parseToFloat(dataReader,"COST");
                compc.IMPU1=MyHelpers.parseToFloat(dataReader,"IMPU1");
                compc.IMPU2=MyHelpers.parseToFloat(dataReader,"IMPU2");
                compc.IMPU3=MyHelpers.parseToFloat(dataReader,"IMPU3");
                compc.IMPU4=MyHelpers.parseToFloat(dataReader,"IMPU4");
                compc.IMP1APLA=MyHelpers.parseToInt(dataReader,"IMP1APLA");
                compc.IMP2APLA=MyHelpers.parseToInt(dataReader,"IMP2APLA");
                compc.IMP3APLA=MyHelpers.parseToInt(dataReader,"IMP3APLA");
                compc.IMP4APLA=MyHelpers.parseToInt(dataReader,"IMP4APLA");
                compc.TOTIMP1=MyHelpers.parseToFloat(dataReader,"TOTIMP1");
                compc.TOTIMP2=MyHelpers.parseToFloat(dataReader,"TOTIMP2");
                compc.TOTIMP3=MyHelpers.parseToFloat(dataReader,"TOTIMP3");
                compc.TOTIMP4=MyHelpers.parseToFloat(dataReader,"TOTIMP4");
                compc.DESCU=MyHelpers.parseToFloat(dataReader,"DESCU");
                compc.ACT_INV=MyHelpers.parseToString(dataReader,"ACT_INV");
                compc.TIP_CAM=MyHelpers.parseToFloat(dataReader,"TIP_CAM");
                compc.UNI_VENTA=MyHelpers.parseToString(dataReader,"UNI_VENTA");
                compc.TIPO_ELEM=MyHelpers.parseToString(dataReader,"TIPO_ELEM");
                compc.TIPO_PROD=MyHelpers.parseToString(dataReader,"TIPO_PROD");
                compc.CVE_OBS=MyHelpers.parseToInt(dataReader,"CVE_OBS");
                compc.REG_SERIE=MyHelpers.parseToInt(dataReader,"REG_SERIE");
                compc.E_LTPD=MyHelpers.parseToInt(dataReader,"E_LTPD");
                compc.FACTCONV=MyHelpers.parseToFloat(dataReader,"FACTCONV");
                compc.COST_DEV=MyHelpers.parseToFloat(dataReader,"COST_DEV");
                compc.NUM_ALM=MyHelpers.parseToInt(dataReader,"NUM_ALM");
                compc.MINDIRECTO=MyHelpers.parseToFloat(dataReader,"MINDIRECTO");
                compc.NUM_MOV=MyHelpers.parseToInt(dataReader,"NUM_MOV");
                compc.TOT_PARTIDA=MyHelpers.parseToFloat(dataReader,"TOT_PARTIDA");
                compc.CVE_ESQ=MyHelpers.parseToInt(dataReader,"CVE_ESQ");

                // Each callback invocation adds a fresh object, so rows never share an instance.
                partidas.Add(compc);
            },parameters);

            return partidas;
        }
        
        #region Queries
        /// <summary>
        /// The column list and the VALUES list are matched by position, so a new column needs an
        /// entry in both strings and a parameter in save.
        /// </summary>
        private string querySave()
        {
            string query = "";
            // The table name from getTableSae is spliced into the text with string.Format. Only
            // the values travel as parameters.
            string tablePAR_COMPC = FormatTableDatabase.getTableSae("PAR_COMPC");
            query += string.Format("INSERT INTO {0}(", tablePAR_COMPC);
            query += "CVE_DOC,NUM_PAR,CVE_ART,CANT,PXR,PREC,COST,IMPU1,IMPU2,IMPU3,IMPU4,IMP1APLA,IMP2APLA,IMP3APLA,IMP4APLA,TOTIMP1,TOTIMP2,TOTIMP3,TOTIMP4,DESCU,ACT_INV,TIP_CAM,UNI_VENTA,TIPO_ELEM,TIPO_PROD,CVE_OBS,REG_SERIE,E_LTPD,FACTCONV,COST_DEV,NUM_ALM,MINDIRECTO,NUM_MOV,TOT_PARTIDA,MAN_IEPS,APL_MAN_IMP,CUOTA_IEPS,APL_MAN_IEPS,MTO_PORC,MTO_CUOTA,CVE_ESQ,DESCR_ART)";
            query += "VALUES(@CVE_DOC,@NUM_PAR,@CVE_ART,@CANT,@PXR,@PREC,@COST,@IMPU1,@IMPU2,@IMPU3,@IMPU4,@IMP1APLA,@IMP2APLA,@IMP3APLA,@IMP4APLA,@TOTIMP1,@TOTIMP2,@TOTIMP3,@TOTIMP4,@DESCU,@ACT_INV,@TIP_CAM,@UNI_VENTA,@TIPO_ELEM,@TIPO_PROD,@CVE_OBS,@REG_SERIE,@E_LTPD,@FACTCONV,@COST_DEV,@NUM_ALM,@MINDIRECTO,@NUM_MOV,@TOT_PARTIDA,@MAN_IEPS,@APL_MAN_IMP,@CUOTA_IEPS,@APL_MAN_IEPS,@MTO_PORC,@MTO_CUOTA,@CVE_ESQ,@DESCR_ART)";

            return query;
        }

        private string queryGetBy()
        {
            string tablePAR_COMPC = FormatTableDatabase.getTableSae("PAR_COMPC");
            string query = "";
            // SELECT * is used because getBy reads each column by name, not by position.
            query += string.Format("SELECT * FROM {0} WHERE LTRIM(CVE_DOC)=@CVE_DOC", tablePAR_COMPC);

            return query;
        }

        private string querySearchPXR(){
            string tablePAR_COMPC = FormatTableDatabase.getTableSae("PAR_COMPC");
            string query="";
            // TOP 1 limits the result to at most one row, so the callback in getPXR writes pxr at
            // most once.
            query+=string.Format("SELECT TOP 1 PXR FROM {0} ",tablePAR_COMPC);
            query+="WHERE LTRIM(CVE_DOC) = @CVE_DOC AND CVE_ART = @CVE_ART AND NUM_PAR = @NUM_PAR";

            return query;
        }

        private string querySearchNumMov(){
            string tablePAR_COMPC = FormatTableDatabase.getTableSae("PAR_COMPC");
            string query="";
            // Same filter as querySearchPXR, returning NUM_MOV instead.
            query+=string.Format("SELECT TOP 1 NUM_MOV FROM {0} ",tablePAR_COMPC);
            query+="WHERE LTRIM(CVE_DOC) = @CVE_DOC AND CVE_ART = @CVE_ART AND NUM_PAR = @NUM_PAR";

            return query;
        }

        private string queryUpdatePXR(){
            string query="";
            string tablePAR_COMPC = FormatTableDatabase.getTableSae("PAR_COMPC");
            // The WHERE matches the same key as the PXR lookup, so the row getPXR reads is among
            // those this updates.
            query+=string.Format("UPDATE {0} SET PXR=@PXR ",tablePAR_COMPC);
            query+="WHERE LTRIM(CVE_DOC) = @CVE_DOC AND CVE_ART = @CVE_ART AND NUM_PAR = @NUM_PAR";

            return query;
        }

        private string querySearchSumPXRAndCANT(){
            string tablePAR_COMPC = FormatTableDatabase.getTableSae("PAR_COMPC");
            string query="";
            // With no GROUP BY, SUM returns one row even when no line matches, holding NULL sums.
            // The resulting values then depend on how MyHelpers.parseToFloat reads a NULL.
            query+=string.Format("SELECT SUM(PXR) AS PXR,sum(CANT) AS CANT FROM {0} ",tablePAR_COMPC);
            query+="WHERE LTRIM(CVE_DOC) = @CVE_DOC";

            return query;
        }
        #endregion
    }
}
