/*
 * Exercises ObtieneParametros against the machine registry. A plain value and an encrypted value
 * are written, read back with and without decryption, and listed with GetRegistrySubKeys. They are
 * then deleted from the registry key the cleanup expects them under.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Rensatix.Utilitarios;
using Xunit;

namespace Rensatix.Utilitarios.Tests
{
    public class ObtieneParametrosTests
    {
        [Fact]
        public void StoresReadsAndListsPlainAndEncryptedValues()
        {
            // A GUID suffix keeps the value names unique, so repeated runs do not collide.
            string name = "Prueba" + Guid.NewGuid().ToString("N");
            ObtieneParametros parametros = new ObtieneParametros();

            parametros.AddValueKeyRegedit(name + "Plano", "valor", false);
            parametros.AddValueKeyRegedit(name + "Cifrado", "secreto", true);

            Assert.Equal("valor", parametros.GetValueKeyRegedit(name + "Plano", false));
            Assert.Equal("secreto", parametros.GetValueKeyRegedit(name + "Cifrado", true));
            Assert.NotEqual("secreto", parametros.GetValueKeyRegedit(name + "Cifrado", false));
            Assert.Equal("", parametros.GetValueKeyRegedit(name + "Falta", false));
            Assert.ThrowsAny<Exception>(() => parametros.AddValueKeyRegedit(name + "Nulo", null, false));

            Dictionary<string, object> all = parametros.GetRegistrySubKeys();
            Assert.Equal("valor", all[name + "Plano"]);
            // Listing returns the stored ciphertext, which equals a fresh EncryptString of the
            // same text, so encryption gives the same output for the same input.
            Assert.Equal(new Crypt().EncryptString("secreto"), all[name + "Cifrado"]);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ParametrosProcesoRensatix", true))
            {
                key.DeleteValue(name + "Plano");
                key.DeleteValue(name + "Cifrado");
            }
        }
    }
}
