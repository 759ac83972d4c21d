/*
 * Supplies a WS-HTTP binding with security turned off and message limits set to int.MaxValue
 * (2,147,483,647 bytes); client and service must use matching settings.
 */
using System.ServiceModel;

namespace Rensatix.Utilitarios
{
    public class WcfUtil
    {
        /// <summary>
        /// Each read builds a new binding instance.
        /// </summary>
        public static WSHttpBinding wSHttpBinding
        {
            get
            {
                WSHttpBinding myWSHttpBinding = new WSHttpBinding();
                myWSHttpBinding.Security.Mode = SecurityMode.None;
                myWSHttpBinding.MaxReceivedMessageSize = int.MaxValue;
                myWSHttpBinding.MaxBufferPoolSize = int.MaxValue;

                myWSHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                return myWSHttpBinding;
            }
        }
    }
}
