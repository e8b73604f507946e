namespace PeldeLix.Module.ShopOnline
{
	/// <summary>
	/// The currency a product is bought with.
	/// </summary>
	public enum TRANSACTION_TYPE
	{
		COINS,
		PREMIUM
	}
}
