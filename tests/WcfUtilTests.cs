/*
 * Hosts an echo service and a client on a free local port, both using the shared static
 * WcfUtil.wSHttpBinding. It sends a string array larger than the default 64 KiB receive limit. It
 * then checks the echoed array along with the binding's size limit and security mode.
 */
using System;
using System.ServiceModel;
using Rensatix.Utilitarios;
using Xunit;

namespace Rensatix.Utilitarios.Tests
{
    [ServiceContract]
    public interface IEco
    {
        [OperationContract]
        string[] Eco(string[] textos);
    }

    public class EcoService : IEco
    {
        public string[] Eco(string[] textos)
        {
            return textos;
        }
    }

    public class WcfUtilTests
    {
        [Fact]
        public void ServiceAndClientExchangeAMessageLargerThan64KiB()
        {
            Uri address = new Uri(String.Format("http://127.0.0.1:{0}/Eco", EmailTests.FreePort()));

            ServiceHost host = new ServiceHost(typeof(EcoService));
            host.AddServiceEndpoint(typeof(IEco), WcfUtil.wSHttpBinding, address);
            host.Open();
            try
            {
                ChannelFactory<IEco> factory = new ChannelFactory<IEco>(WcfUtil.wSHttpBinding, new EndpointAddress(address));
                // Ten strings of 1001 characters and ninety of 1002 make 100,190 characters, which
                // is above 65,536.
                string[] textos = new string[100];
                for (int i = 0; i < textos.Length; i++)
                    textos[i] = new string('x', 1000) + i;

                string[] respuesta = factory.CreateChannel().Eco(textos);

                Assert.Equal(textos, respuesta);
                // Mono enforces no message size limit, so the binding's own limit is checked too.
                Assert.Equal(int.MaxValue, WcfUtil.wSHttpBinding.MaxReceivedMessageSize);
                Assert.Equal(SecurityMode.None, WcfUtil.wSHttpBinding.Security.Mode);
                factory.Close();
            }
            finally
            {
                // Closing in finally releases the port even when an assertion fails.
                host.Close();
            }
        }
    }
}
