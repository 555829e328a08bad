/*
 * Kinds of store product; NonConsumable is an alias of Durable, value 1.
 */
namespace Dalrovik.Platform.IAP
{
	public enum ProductType
	{
		Consumable = 0,
		Durable = 1,
		NonConsumable = Durable,
		Subscription = 2
	}
}
