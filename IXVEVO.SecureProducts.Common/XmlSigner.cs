namespace IXVEVO.SecureProducts.Common
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Xml;
    using System.Xml.Serialization;
    using IXVEVO.SecureProducts.Interfaces;

    /// <summary>
    /// Signs, validates, encrypts and decrypts XML with one RSA key kept in a named key container
    /// of the machine's key store, so what one program signs another program on the same machine
    /// validates.
    /// </summary>
    public class XmlSigner : IXmlSigner
    {
        /// <summary>
        /// Name of the machine key container holding the signing key.
        /// </summary>
        private const string KeyContainerName = "IXVEVO.SecureProducts.XmlSigner";

        /// <summary>
        /// The signing key, made on first use.
        /// </summary>
        private RSACryptoServiceProvider key;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlSigner"/> class, opening the machine's
        /// key container and making the key when it does not exist yet.
        /// </summary>
        public XmlSigner()
        {
            CspParameters parameters = new CspParameters
            {
                KeyContainerName = KeyContainerName,
                Flags = CspProviderFlags.UseMachineKeyStore
            };
            this.key = new RSACryptoServiceProvider(2048, parameters) { PersistKeyInCsp = true };
        }

        /// <summary>
        /// Confirms the xml has a valid signature made with the machine's key.
        /// </summary>
        /// <param name="signedXml">SignedXml</param>
        /// <returns><b>true</b> if signature is valid, <b>false</b> otherwise</returns>
        public bool CheckSignature(string signedXml)
        {
            bool isValid = false;
            try
            {
                XmlDocument document = LoadDocument(signedXml);
                XmlNodeList signatures = document.DocumentElement.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
                if (signatures.Count == 1 && signatures[0].ParentNode == document.DocumentElement)
                {
                    SignedXml signature = new SignedXml(document);
                    signature.LoadXml((XmlElement)signatures[0]);
                    isValid = signature.SignedInfo.References.Count == 1
                        && ((Reference)signature.SignedInfo.References[0]).Uri == string.Empty
                        && signature.CheckSignature(this.key);
                }
            }
            catch (Exception ex) when (ex is XmlException || ex is CryptographicException)
            {
                System.Diagnostics.Trace.WriteLine("Signature check failed: " + ex.Message);
            }

            return isValid;
        }

        /// <summary>
        /// Signs the xml with an enveloped signature on its root element.
        /// </summary>
        /// <param name="xml">data to sign</param>
        /// <returns>Signed Xml data</returns>
        public string Sign(string xml)
        {
            XmlDocument document = LoadDocument(xml);
            SignedXml signature = new SignedXml(document) { SigningKey = this.key };
            Reference reference = new Reference(string.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signature.AddReference(reference);
            signature.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signature.GetXml(), true));
            return document.OuterXml;
        }

        /// <summary>
        /// Encrypts the content of the root element with a session key that the RSA key wraps,
        /// then signs the result.
        /// </summary>
        /// <param name="xml">xml to encrypt and sign</param>
        /// <returns>Signed encrypted xml</returns>
        public string Encrypt(string xml)
        {
            XmlDocument document = LoadDocument(xml);
            using (Aes sessionKey = Aes.Create())
            {
                sessionKey.KeySize = 256;
                EncryptedKey encryptedKey = new EncryptedKey
                {
                    CipherData = new CipherData(EncryptedXml.EncryptKey(sessionKey.Key, this.key, true)),
                    EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl)
                };

                EncryptedData encryptedData = new EncryptedData
                {
                    Type = EncryptedXml.XmlEncElementContentUrl,
                    EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url)
                };
                encryptedData.KeyInfo.AddClause(new KeyInfoEncryptedKey(encryptedKey));
                encryptedData.CipherData.CipherValue = new EncryptedXml().EncryptData(document.DocumentElement, sessionKey, true);
                EncryptedXml.ReplaceElement(document.DocumentElement, encryptedData, true);
            }

            return this.Sign(document.OuterXml);
        }

        /// <summary>
        /// Validates the signature, decrypts the xml and returns it without a signature.
        /// </summary>
        /// <param name="encryptedXml">encrypted xml</param>
        /// <returns>raw xml (without a signature)</returns>
        public string Decrypt(string encryptedXml)
        {
            XmlDocument document = LoadDocument(this.ValidateAndRemoveSignature(encryptedXml));
            XmlElement element = (XmlElement)document.GetElementsByTagName("EncryptedData", EncryptedXml.XmlEncNamespaceUrl)[0];
            EncryptedData encryptedData = new EncryptedData();
            encryptedData.LoadXml(element);
            EncryptedKey encryptedKey = encryptedData.KeyInfo.OfType<KeyInfoEncryptedKey>().First().EncryptedKey;
            using (Aes sessionKey = Aes.Create())
            {
                sessionKey.Key = EncryptedXml.DecryptKey(encryptedKey.CipherData.CipherValue, this.key, true);
                EncryptedXml decryptor = new EncryptedXml(document);
                decryptor.ReplaceData(element, decryptor.DecryptData(encryptedData, sessionKey));
            }

            return document.OuterXml;
        }

        /// <summary>
        /// Removes the signature from a signed xml document, returns raw xml without validation
        /// </summary>
        /// <param name="signedXml">signed xml </param>
        /// <returns>raw xml (without a signature)</returns>
        public string RemoveSignature(string signedXml)
        {
            XmlDocument document = LoadDocument(signedXml);
            XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            for (int index = signatures.Count - 1; index >= 0; index--)
            {
                signatures[index].ParentNode.RemoveChild(signatures[index]);
            }

            return document.OuterXml;
        }

        /// <summary>
        /// Serializes an object to xml and signs the xml
        /// </summary>
        /// <typeparam name="T">Object type to serialize</typeparam>
        /// <param name="instanceToSerialize">instance of object to serialize</param>
        /// <returns>signed XML</returns>
        public string SerializeAndSign<T>(T instanceToSerialize)
        {
            XmlDocument document = new XmlDocument();
            using (XmlWriter writer = document.CreateNavigator().AppendChild())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, instanceToSerialize);
            }

            return this.Sign(document.OuterXml);
        }

        /// <summary>
        /// Validates the xml signature and then deserializes it into an instance of type T;
        /// an invalid or missing signature throws <see cref="SecureProductException"/>.
        /// </summary>
        /// <typeparam name="T">Type to deserialize xml into</typeparam>
        /// <param name="signedXml">signed xml (element is root element of object)</param>
        /// <returns>instance of deserialized object</returns>
        public T DeserializeAndValidate<T>(string signedXml)
        {
            using (StringReader reader = new StringReader(this.ValidateAndRemoveSignature(signedXml)))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Loads xml into a document that keeps its white space, so signatures stay valid.
        /// </summary>
        private static XmlDocument LoadDocument(string xml)
        {
            XmlDocument document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            document.LoadXml(xml);
            return document;
        }

        /// <summary>
        /// Returns the xml without its signature once the signature has been found valid.
        /// </summary>
        private string ValidateAndRemoveSignature(string signedXml)
        {
            if (!this.CheckSignature(signedXml))
            {
                throw new SecureProductException("The xml signature is missing or not valid");
            }

            return this.RemoveSignature(signedXml);
        }
    }
}
