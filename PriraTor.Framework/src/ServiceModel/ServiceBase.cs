/*
 * Base for services: stores the framework passed at construction and exposes it to subclasses
 * through FW.
 */
using Autofac;
using Autofac.Core;
using PriraTor.Framework;

namespace PriraTor.ServiceModel
{
	public class ServiceBase
	{
		private readonly PriraTorFramework _framework;

		protected ServiceBase(PriraTorFramework framework)
		{
			_framework = framework;
		}

		protected PriraTorFramework FW => _framework;
	}
}
