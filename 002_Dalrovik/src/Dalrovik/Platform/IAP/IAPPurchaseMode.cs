/*
 * Purchase mode, with Production at 0 and the two sandbox modes at -1 and 1.
 */
namespace Dalrovik.Platform.IAP
{
	public enum IAPPurchaseMode
	{
		FailureSandbox = -1,
		Production = 0,
		SuccessSandbox = 1
	}
}
