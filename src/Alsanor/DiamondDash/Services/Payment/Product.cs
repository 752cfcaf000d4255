/*
 * Store product details, filled from Unity metadata or from Facebook currency data.
 */
namespace Alsanor.DiamondDash.Services.Payment
{
	public class Product
	{
		public string productId;
		public string title;
		public string description;
		public float priceAmount;
		public string currencyCode;
		public string priceText;
	}
}
