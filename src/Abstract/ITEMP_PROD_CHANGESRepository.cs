/*
 * Declares fetching a TEMP_PROD_CHANGES entry by string id and listing entries for a from
 * DateTime.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
namespace Model.Abstract
{
    public interface ITEMP_PROD_CHANGESRepository
    {
        TEMP_PROD_CHANGES getTempProd(string id);
        IEnumerable<TEMP_PROD_CHANGES> getTempProdByDate(DateTime from);
    }
}
