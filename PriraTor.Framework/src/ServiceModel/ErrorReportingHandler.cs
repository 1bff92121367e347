/*
 * Sends an error report (problem, environment and other text) to a remote XML-RPC service.
 * SendReport builds the client first: it points it at the reporting URL and starts from the system
 * default web proxy with the current user's credentials. It then switches to an explicit proxy
 * host and port, optionally with a user name and password, when the network settings ask for one.
 */
using System;
using System.IO;
using System.Net;
using PriraTor.Configuration.AppSettings;
using CookComputing.XmlRpc;
using PriraTor.Utils;
using PriraTor.Configuration;

namespace PriraTor.ServiceModel
{
	public class ErrorReportingHandler
	{
		private IPriraTorErrorReporter m_Proxy;
		private String m_ReportingUrl;
		private NetworkSettings m_NetworkSettings;

		private void CreateProxy()
		{
			m_Proxy = XmlRpcProxyGen.Create<IPriraTorErrorReporter>();

			m_Proxy.Url = m_ReportingUrl;
			m_Proxy.Proxy = WebRequest.DefaultWebProxy;
			m_Proxy.Proxy.Credentials = CredentialCache.DefaultCredentials;

			if (m_NetworkSettings.UseProxy)
			{
				string proxyAddress = m_NetworkSettings.ProxyName;
				int proxyPort = m_NetworkSettings.ProxyPort;

				m_Proxy.Proxy = new WebProxy(proxyAddress, proxyPort);
				if (m_NetworkSettings.UseAuth)
				{
					string usr = m_NetworkSettings.UserName;
					string pwd = m_NetworkSettings.Password;

					try
					{
						m_Proxy.Proxy.Credentials = new NetworkCredential(usr, pwd);
					}
					catch
					{
					}
				}
			}
		}

		public void SendReport(String problem, String environment, String other)
		{
			// The client is rebuilt on every report, so changed network settings apply to the next
			// call.
			CreateProxy();
			m_Proxy.SendReport(problem, environment, other);
		}
	}
}
