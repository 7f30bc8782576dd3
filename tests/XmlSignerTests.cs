/*
 * Tests XmlSigner through its public calls: signed serialization that round-trips, refusal of
 * documents that are altered, unsigned or signed by a different key, encryption whose output is
 * still signed, and stripping of a signature. Failed validation shows up as false from
 * CheckSignature or as a SecureProductException from the deserializing and decrypting calls.
 */
namespace Security.Tests
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Xml;
    using IXVEVO.SecureProducts.Common;
    using IXVEVO.SecureProducts.Interfaces;
    using Xunit;

    /// <summary>
    /// Public settable properties give XmlSigner a plain type to serialize and read back.
    /// </summary>
    public class SignedRecord
    {
        public string Name { get; set; }

        public int Count { get; set; }
    }

    public class XmlSignerTests
    {
        private readonly XmlSigner signer = new XmlSigner();

        [Fact]
        public void SerializedRecordRoundTripsThroughItsSignature()
        {
            string signed = this.signer.SerializeAndSign(new SignedRecord { Name = "drive E", Count = 3 });

            Assert.True(this.signer.CheckSignature(signed));
            SignedRecord record = this.signer.DeserializeAndValidate<SignedRecord>(signed);
            Assert.Equal("drive E", record.Name);
            Assert.Equal(3, record.Count);
        }

        [Fact]
        public void ValueChangedAfterSigningIsRefused()
        {
            string signed = this.signer.SerializeAndSign(new SignedRecord { Name = "drive E", Count = 3 });
            // Changing one element value after signing must break the digest.
            string changed = signed.Replace("<Count>3</Count>", "<Count>4</Count>");

            Assert.NotEqual(signed, changed);
            Assert.False(this.signer.CheckSignature(changed));
            Assert.Throws<SecureProductException>(() => this.signer.DeserializeAndValidate<SignedRecord>(changed));
        }

        [Fact]
        public void UnsignedDocumentIsRefused()
        {
            // A missing signature makes CheckSignature return false and makes
            // DeserializeAndValidate throw.
            Assert.False(this.signer.CheckSignature("<SignedRecord><Count>1</Count></SignedRecord>"));
            Assert.Throws<SecureProductException>(() => this.signer.DeserializeAndValidate<SignedRecord>("<SignedRecord />"));
        }

        [Fact]
        public void DocumentSignedWithAnotherKeyIsRefused()
        {
            // A separate named 2048-bit RSA key in the machine store produces a correct signature
            // made with a key other than the signer's own.
            var parameters = new CspParameters { KeyContainerName = "Security.Tests.OtherKey", Flags = CspProviderFlags.UseMachineKeyStore };
            using (var otherKey = new RSACryptoServiceProvider(2048, parameters))
            {
                try
                {
                    var document = new XmlDocument { PreserveWhitespace = true };
                    document.LoadXml("<SignedRecord><Count>1</Count></SignedRecord>");
                    var signature = new SignedXml(document) { SigningKey = otherKey };
                    // An empty URI with the enveloped transform signs the whole document except
                    // the Signature element itself.
                    var reference = new Reference(string.Empty);
                    reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                    signature.AddReference(reference);
                    // The other key's public value is embedded in KeyInfo, yet the signer must
                    // still refuse the document.
                    signature.KeyInfo.AddClause(new RSAKeyValue(otherKey));
                    signature.ComputeSignature();
                    document.DocumentElement.AppendChild(document.ImportNode(signature.GetXml(), true));

                    var check = new SignedXml(document);
                    check.LoadXml((XmlElement)document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
                    // Checking against the other key proves the signature is valid, so the false
                    // result below comes from the key and not from a broken signature.
                    Assert.True(check.CheckSignature(otherKey));
                    Assert.False(this.signer.CheckSignature(document.OuterXml));
                }
                finally
                {
                    // Turning off persistence before Clear deletes the named container, so test
                    // runs leave no key in the machine store.
                    otherKey.PersistKeyInCsp = false;
                    otherKey.Clear();
                }
            }
        }

        [Fact]
        public void EncryptedDocumentDecryptsToItsXml()
        {
            string xml = "<Policy><Drive letter=\"E\">secret</Drive></Policy>";

            string encrypted = this.signer.Encrypt(xml);

            // The plaintext content must not appear in the encrypted output.
            Assert.DoesNotContain("secret", encrypted);
            Assert.True(this.signer.CheckSignature(encrypted));
            Assert.Equal(xml, this.signer.Decrypt(encrypted));
            // Decrypt needs the signature: the same ciphertext with its signature removed throws.
            Assert.Throws<SecureProductException>(() => this.signer.Decrypt(this.signer.RemoveSignature(encrypted)));
        }

        [Fact]
        public void RemoveSignatureReturnsTheRawXml()
        {
            string xml = "<Policy><Drive>E</Drive></Policy>";

            // Sign followed by RemoveSignature must return the exact input string.
            Assert.Equal(xml, this.signer.RemoveSignature(this.signer.Sign(xml)));
        }
    }
}
