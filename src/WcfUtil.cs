using System.ServiceModel;

namespace Rensatix.Utilitarios
{
    public class WcfUtil
    {
        public static WSHttpBinding wSHttpBinding
        {
            get
            {
                WSHttpBinding myWSHttpBinding = new WSHttpBinding();
                myWSHttpBinding.Security.Mode = SecurityMode.None;
                myWSHttpBinding.MaxReceivedMessageSize = 2147483647;
                myWSHttpBinding.MaxBufferPoolSize = 2147483647;

                myWSHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                return myWSHttpBinding;
            }
        }
    }
}
