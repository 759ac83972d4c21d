/*
 * Checks that text with a non-ASCII letter survives a round trip and differs once encrypted.
 * Decrypting text that Crypt did not make must give an empty string, not an exception.
 */
using Rensatix.Utilitarios;
using Xunit;

namespace Rensatix.Utilitarios.Tests
{
    public class CryptTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBack()
        {
            Crypt crypt = new Crypt();
            string encrypted = crypt.EncryptString("clave de prueba ñ");

            Assert.NotEqual("clave de prueba ñ", encrypted);
            Assert.Equal("clave de prueba ñ", crypt.DecryptString(encrypted));
        }

        [Fact]
        public void DecryptOfTextItDidNotMakeGivesEmpty()
        {
            Assert.Equal("", new Crypt().DecryptString("no es un texto cifrado"));
        }
    }
}
