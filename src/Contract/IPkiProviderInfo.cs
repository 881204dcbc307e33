using System.Collections.Generic;

namespace IXVEVO.OBRANO.Contract
{
    /// <summary>
    /// What a PKI provider reports of itself to the host program.
    /// </summary>
    public interface IPkiProviderInfo
    {
        List<PkiExtendedParamters> ExtendedParameters { get; }

        AuthenticationType PKIAuthenticationType { get; }

        string PkiProviderName { get; }

        bool CanGenerateCsr { get; }
    }
}
