using System;
using System.Collections.Generic;
using System.Linq;
using BriraDor;
using RentaRa.Common;

namespace RentaRa.Model
{
    public class SearchProductsModel
    {
        /// <summary>
        /// The product categories; with isActiveOnly those that are active and not deleted (the categories the search offers).
        /// </summary>
        public List<Categories> GetCategoriesList(bool isActiveOnly)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    return baseDA.PTDB.Categories.Where(c => !isActiveOnly || (c.IsActive && !c.IsDeleted)).ToList();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SearchProductsModel", "GetCategoriesList", ex.ToString(), "");
                return new List<Categories>();
            }
        }
    }
}
