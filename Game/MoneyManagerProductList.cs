/*
 * Two-way lookup between IAPProduct values and store SKU strings, used by the store managers.
 * Forward lookups read the dictionary, reverse lookups scan it ignoring case, and unknown inputs
 * give null or IAPProduct.None rather than throwing.
 */
using System.Collections.Generic;

public class MoneyManagerProductList
{
    private Dictionary<IAPProduct, string> products;

    /// <summary>
    /// Pairs the arrays by index, so pValues must be at least as long as pProducts; a repeated
    /// product makes Dictionary.Add throw.
    /// </summary>
    public MoneyManagerProductList(IAPProduct[] pProducts, string[] pValues)
    {
        products = new Dictionary<IAPProduct, string>(pProducts.Length);
        for (var i = 0; i < pProducts.Length; i++)
        {
            products.Add(pProducts[i], pValues[i]);
        }
    }

    public MoneyManagerProductList(Dictionary<IAPProduct, string> pProducts)
    {
        // Keeps the caller's dictionary itself, not a copy, so later changes to it show through
        // here.
        products = pProducts;
    }


    public string ValueFromProduct(IAPProduct pProduct)
    {
        string value = null;
        if (products.ContainsKey(pProduct))
        {
            value = products[pProduct];
        }
        return value;
    }

    public IAPProduct ProductFromValue(string pValue)
    {
        var product = IAPProduct.None;
        // Scans every entry without stopping, so if two products share a SKU the one enumerated
        // last wins; with no match the result stays None.
        foreach (var p in products)
        {
            if (string.Compare(p.Value, pValue, true) == 0)
            {
                product = p.Key;
            }
        }
        return product;
    }

    public List<IAPProduct> GetProducts()
    {
        var products = new List<IAPProduct>();
        foreach (var p in this.products)
        {
            products.Add(p.Key);
        }
        return products;
    }

    /// <summary>
    /// Values come out in the dictionary's enumeration order; the store managers send this list
    /// when querying the store.
    /// </summary>
    public List<string> GetProductIds()
    {
        var productIds = new List<string>();
        foreach (var p in this.products)
        {
            productIds.Add(p.Value);
        }
        return productIds;
    }
}
