using System.Collections.Generic;

/// <summary>
/// A product the store offers, as returned by a product data request.
/// </summary>
public class IAPProduct
{
	public string productId;
	public string price;

	/// <summary>
	/// Builds a product from store fields; "identifier" is the product id and "price" its price.
	/// </summary>
	public IAPProduct(Dictionary<string, string> fields)
	{
		if (fields != null)
		{
			fields.TryGetValue("identifier", out productId);
			fields.TryGetValue("price", out price);
		}
	}
}
