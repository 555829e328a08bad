/*
 * Age-check contract whose calls return ServiceResponse results coded by AgeCheqResponseCode;
 * Check's result also carries AgeCheqInfo.
 */
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.AgeCheq
{
    public interface IAgeCheqService
    {
        ServiceResponse<AgeCheqResponseCode, AgeCheqInfo> Check(string ageCheqPIN);

        ServiceResponse<AgeCheqResponseCode> AssociateData(string data, string ageCheqPIN);
    }
}
