namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// Provides methods for encrypting, decrypting, signing, and validating secured XML
    /// </summary>
    public interface IXmlSigner
    {
        /// <summary>
        /// Confirms the xml has a valid signature
        /// </summary>
        /// <param name="signedXml">SignedXml</param>
        /// <returns><b>true</b> if signature is valid, <b>false</b> otherwise</returns>
        bool CheckSignature(string signedXml);

        /// <summary>
        /// Sign producer data string
        /// </summary>
        /// <param name="xml">data to sign</param>
        /// <returns>Signed Xml data</returns>
        string Sign(string xml);

        /// <summary>
        /// Encrypt and sign xml
        /// </summary>
        /// <param name="xml">xml to encrypt and sign</param>
        /// <returns>Signed encrypted xml</returns>
        string Encrypt(string xml);

        /// <summary>
        /// Decrypt xml and validate the signature, produces the raw xml without a signature
        /// </summary>
        /// <param name="encryptedXml">encrypted xml</param>
        /// <returns>raw xml (without a signature)</returns>
        string Decrypt(string encryptedXml);

        /// <summary>
        /// Removes the signature from a signed xml document, returns raw xml without validation
        /// </summary>
        /// <param name="signedXml">signed xml </param>
        /// <returns>raw xml (without a signature)</returns>
        string RemoveSignature(string signedXml);

        /// <summary>
        /// Serializes an object to xml and signs the xml
        /// </summary>
        /// <typeparam name="T">Object type to serialize</typeparam>
        /// <param name="instanceToSerialize">instance of object to serialize</param>
        /// <returns>signed XML</returns>
        string SerializeAndSign<T>(T instanceToSerialize);

        /// <summary>
        /// Validates the xml signature and then deserializes it into an instance of type T
        /// returns a fully instantiated instance of T if the signature is valid, otherwise
        /// throws a SecureProductException
        /// </summary>
        /// <typeparam name="T">Type to deserialize xml into</typeparam>
        /// <param name="signedXml">signed xml (element is root element of object)</param>
        /// <returns>instance of deserialized object</returns>
        T DeserializeAndValidate<T>(string signedXml);
    }
}
