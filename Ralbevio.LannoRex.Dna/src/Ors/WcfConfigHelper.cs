/*
 * Builds the two BasicHttpBinding setups used to reach the review web service. Both use transport
 * security, UTF-8 text, the default system proxy and size quotas near Int32.MaxValue so large
 * messages are not rejected. GetServiceBinding buffers whole text-encoded messages for ordinary
 * calls. GetPublishServiceBinding instead streams MTOM-encoded messages and allows twice the send
 * time, for publishing.
 */
using System.ServiceModel;
using System.Xml;
using System;

namespace Ralbevio.LannoRex.Dna.Ors
{
  internal static class WcfConfigHelper
  {
    public static BasicHttpBinding GetServiceBinding()
    {
      BasicHttpBinding binding = new BasicHttpBinding();

      binding.SendTimeout = TimeSpan.FromMinutes(10.0);
      binding.OpenTimeout = TimeSpan.FromMinutes(1.0);
      binding.CloseTimeout = TimeSpan.FromMinutes(1.0);
      binding.ReceiveTimeout = TimeSpan.FromMinutes(10.0); // Wait this long without getting a reply before disconnecting
      binding.AllowCookies = false;
      binding.BypassProxyOnLocal = false;
      binding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
      binding.MessageEncoding = System.ServiceModel.WSMessageEncoding.Text;
      binding.TextEncoding = System.Text.Encoding.UTF8;
      binding.TransferMode = TransferMode.Buffered;
      binding.UseDefaultWebProxy = true;
      // In buffered mode WCF requires MaxBufferSize to equal MaxReceivedMessageSize, so both are
      // Int32.MaxValue (2147483647).
      binding.MaxBufferSize = Int32.MaxValue;
      binding.MaxReceivedMessageSize = 2147483647;
      XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas();
      quotas.MaxArrayLength = 2000000000;
      quotas.MaxStringContentLength = Int32.MaxValue;
      binding.ReaderQuotas = quotas;
      // Transport mode needs an https endpoint address; an http address fails when the channel is
      // created.
      binding.Security.Mode = BasicHttpSecurityMode.Transport;
      
      return binding;
    }

    public static BasicHttpBinding GetPublishServiceBinding()
    {

      BasicHttpBinding binding = new BasicHttpBinding();

      binding.SendTimeout = TimeSpan.FromMinutes(20.0);
      binding.OpenTimeout = TimeSpan.FromMinutes(1.0);
      binding.CloseTimeout = TimeSpan.FromMinutes(1.0);
      binding.ReceiveTimeout = TimeSpan.FromMinutes(10.0); // Wait this long without getting a reply before disconnecting
      binding.AllowCookies = false;
      binding.BypassProxyOnLocal = false;
      binding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
      binding.MessageEncoding = System.ServiceModel.WSMessageEncoding.Mtom;
      binding.TextEncoding = System.Text.Encoding.UTF8;
      // Streamed mode sends the body without holding all of it in memory; MaxBufferSize then
      // bounds only the headers.
      binding.TransferMode = TransferMode.Streamed;
      binding.UseDefaultWebProxy = true;
      binding.MaxBufferSize = Int32.MaxValue;
      binding.MaxReceivedMessageSize = 2147483647;
      XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas();
      quotas.MaxArrayLength = 2000000000;
      quotas.MaxStringContentLength = Int32.MaxValue;
      binding.ReaderQuotas = quotas;
      binding.Security.Mode = BasicHttpSecurityMode.Transport;

      return binding;
    }
  }
}
