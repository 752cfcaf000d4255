namespace Alsanor.Services.ConfigService
{
    /// <summary>
    /// The signature covers the exact body text, so any reformatting of the response before this
    /// call changes the bytes checked.
    /// </summary>
    public interface ISbsConfigValidation
    {
        /// <summary>
        ///     Verifies the ConfigService response signature.
        /// </summary>
        /// <param name="body"> response body </param>
        /// <param name="signature"> response signature </param>
        /// <param name="signatureAlgo"> response SignatureAlgo (RSA (SHA512RSA) or EC (SHA384ECDSA)) </param>
        /// <param name="publicKey">Server public key. Should be a correct PKCS1 Public Key Serialization for respective SignatureAlgo (RSA or EC)</param>
        /// <returns> true if the signature is valid </returns>
        bool VerifySBSResponse(string body, string signature, string signatureAlgo, string publicKey);
    }
}
