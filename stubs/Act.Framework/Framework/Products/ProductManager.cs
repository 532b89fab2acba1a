// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Linq;
using Act.Framework.CustomEntities;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.StandIn;

namespace Act.Framework.Products
{
    /// <summary>The product list and the product lines of opportunities.</summary>
    public class ProductManager
    {
        readonly ActFramework fw;

        internal ProductManager(ActFramework fw) { this.fw = fw; }

        public ProductList GetProducts(SortCriteria[] sortCriteria)
        {
            Session s = fw.Session;
            var list = new ProductList(s.Data.Products.Select(r => new Product(s, r.Clone(), false)));
            list.Sort(sortCriteria);
            return list;
        }

        public CustomSubEntityManager<OpportunityProduct> OpportunityProductManager
        {
            get
            {
                Session s = fw.Session;
                return new CustomSubEntityManager<OpportunityProduct>(() => new OpportunityProduct(s, MutableEntity.NewRec(), true));
            }
        }

        /// <summary>The product line with this ID (an empty list when there is none).</summary>
        public CustomEntityList<OpportunityProduct> GetOpportunityProduct(Guid id)
        {
            Session s = fw.Session;
            return new CustomEntityList<OpportunityProduct>(s.Data.OpportunityProducts.Where(r => r.Id == id).Select(r => new OpportunityProduct(s, r.Clone(), false)));
        }
    }
}
