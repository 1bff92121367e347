// The registries the program registers: every service they declare can be made from the container alone.
using System.Linq;
using Autofac;
using Autofac.Core;
using Xunit;

namespace PriraTor.Tests.Framework
{
    public class RegistryTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _journal;

        public RegistryTests(JournalFixture journal)
        {
            _journal = journal;
        }

        [Fact]
        public void EveryRegisteredServiceResolves()
        {
            var services = _journal.Container.ComponentRegistry.Registrations
                .SelectMany(r => r.Services).OfType<TypedService>().Select(s => s.ServiceType)
                .Where(t => t.Assembly.GetName().Name != "Autofac").Distinct().ToArray();

            Assert.NotEmpty(services);
            foreach (var service in services)
                Assert.NotNull(_journal.Container.Resolve(service));
        }
    }
}
