// Stand-in for the ACT! SDK (Act.Framework) for this project, written from its callers in src/MelneBex.PELTERIA.DBManager.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.CustomEntities;
using Act.Framework.StandIn;
using Act.Shared.Collections;

namespace Act.Framework.Opportunities
{
    /// <summary>A product of the database's product list.</summary>
    public class Product : MutableEntities.MutableEntity
    {
        internal Product(Session session, Rec rec, bool isNew) : base(session, Schema.Product, rec, isNew) { }

        public string Name { get { return (string)Get("NAME"); } }
        public string ItemNumber { get { return (string)Get("ITEMNUMBER"); } }
        public decimal Cost { get { return (decimal?)Get("COST") ?? 0m; } }
        public decimal Price { get { return (decimal?)Get("PRICE") ?? 0m; } }
    }

    public class ProductList : EntityBindingList<Product>
    {
        public ProductList() { }

        internal ProductList(IEnumerable<Product> products) : base(products) { }
    }

    /// <summary>A product line of an opportunity. DiscountPrice is Price less Discount (%); a line made from a
    /// product (ProductID) takes the product's name, item number, cost and price when they are not set.</summary>
    public class OpportunityProduct : CustomEntity
    {
        internal OpportunityProduct(Session session, Rec rec, bool isNew) : base(session, Schema.OpportunityProduct, rec, isNew) { }

        public DateTime CreateDate { get { return Created; } }
        public string Name { get { return (string)Get("NAME"); } set { Set("NAME", value); } }
        public string ItemNumber { get { return (string)Get("ITEMNUMBER"); } set { Set("ITEMNUMBER", value); } }
        public Guid ProductID { get { return (Guid?)Get("PRODUCTID") ?? Guid.Empty; } set { Set("PRODUCTID", value); } }
        public decimal Quantity { get { return Dec("QUANTITY"); } set { Set("QUANTITY", value); } }
        public decimal Cost { get { return Dec("COST"); } set { Set("COST", value); } }
        public decimal Price { get { return Dec("PRICE"); } set { Set("PRICE", value); } }
        public decimal Discount { get { return Dec("DISCOUNT"); } set { Set("DISCOUNT", value); } }
        public decimal DiscountPrice { get { return decimal.Round(Price * (100m - Discount) / 100m, 2); } }
        public decimal Total { get { return decimal.Round(Quantity * DiscountPrice, 2); } }

        decimal Dec(string column) { return (decimal?)Get(column) ?? 0m; }

        /// <summary>Puts the line on the (first) opportunity of the list; saved by Update().</summary>
        public void SetOpportunities(OpportunityList opportunities)
        {
            Opportunity o = opportunities == null ? null : opportunities.FirstOrDefault(x => x != null);
            rec.Parent = o == null ? (Guid?)null : o.ID;
            linksDirty = true;
        }

        internal override void BeforeUpdate()
        {
            if (rec.Parent == null)
                throw new InvalidOperationException("The product line is not on an opportunity (SetOpportunities).");
            Guid pid = ProductID;
            Rec p = session.Data.Products.FirstOrDefault(r => r.Id == pid);
            if (p == null) return;
            foreach (string col in new[] { "NAME", "ITEMNUMBER", "COST", "PRICE" })
                if (rec.Get(col) == null && p.Get(col) != null) Set(col, p.Get(col));
        }
    }
}
