/*
 * Purchase verification state; Purchased is an alias of VerificationSuccess, value 0.
 */
namespace Dalrovik.Platform.IAP
{
	public enum ProductState
	{
		VerificationSuccess = 0,
		Purchased = VerificationSuccess,
		VerificationFailure = 1
	}
}
