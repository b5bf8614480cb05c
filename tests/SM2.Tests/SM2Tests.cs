using com.sm2;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Xunit;

public class SM2Tests
{
    static (string pub, string priv) NewKeyPair()
    {
        var generator = new ECKeyPairGenerator();
        generator.Init(new ECKeyGenerationParameters(new ECDomainParameters(GMNamedCurves.GetByName("sm2p256v1")), new SecureRandom()));
        var pair = generator.GenerateKeyPair();
        return (Util.byteToHex(((ECPublicKeyParameters)pair.Public).Q.GetEncoded(false)),
                Util.byteToHex(((ECPrivateKeyParameters)pair.Private).D.ToByteArrayUnsigned()));
    }

    [Fact]
    public void DecryptWithTheMatchingPrivateKeyGivesBackTheText()
    {
        var (pub, priv) = NewKeyPair();
        string cipherText = SM2Utils.encrypt(pub, "Sample Message 明文");
        Assert.Equal("Sample Message 明文", SM2Utils.decrypt(priv, cipherText));
    }

    [Fact]
    public void DecryptWithAnotherPrivateKeyFails()
    {
        string cipherText = SM2Utils.encrypt(NewKeyPair().pub, "Sample Message");
        Assert.Throws<Org.BouncyCastle.Crypto.InvalidCipherTextException>(() => SM2Utils.decrypt(NewKeyPair().priv, cipherText));
    }

    [Fact]
    public void CipherEncryptsTheCallersTextAsC1C2C3Hex()
    {
        // 65-byte point 04||x||y, the 12 bytes of "Facture 1001", 32-byte SM3 digest (no private key pairs with
        // cipher's fixed public key, so the length shows which text was enciphered).
        string cipherText = sm2dll.commfun.cipher("Facture 1001");
        Assert.Equal(2 * (65 + 12 + 32), cipherText.Length);
        Assert.StartsWith("04", cipherText);
    }

    [Fact]
    public void UtilKeepsHighBitBytesUnsigned()
    {
        byte[] bytes = { 0x80, 0xFF, 0x0A };
        // {0x80, 0xFF, 0x0A} is read as the positive 0x80FF0A and left-padded to 32 bytes.
        byte[] padded = Util.byteConvert32Bytes(Util.byteConvertInteger(bytes));
        Assert.Equal(new byte[29], Util.subByte(padded, 0, 29));
        Assert.Equal(bytes, Util.subByte(padded, 29, 3));

        // 32 bytes with the top bit set: toByteArray adds a sign byte, which is dropped again.
        byte[] full = Util.hexToByte(new string('F', 64));
        Assert.Equal(full, Util.byteConvert32Bytes(Util.byteConvertInteger(full)));
    }
}
