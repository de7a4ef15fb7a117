/*
 * Plain data struct carrying a store product's localized text, numeric price, currency, identifier
 * and display price string.
 */
namespace PribeDex
{
	public struct SKProduct
	{
		public string localizedDescription;
		public string localizedTitle;
		public float price;
		public string currency;
		public string productIdentifier;
		public string displayedPrice;
	}
}
