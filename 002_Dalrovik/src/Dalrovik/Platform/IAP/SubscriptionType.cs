/*
 * Whether a subscription renews automatically; AutoRenewable is the default 0.
 */
namespace Dalrovik.Platform.IAP
{
	public enum SubscriptionType
	{
		AutoRenewable = 0,
		NonRenewable = 1
	}
}
