/*
 * Checks the infrastructure patterns: string and time extensions and argument guards, disposal
 * helpers and their events, factories and singletons, nested service registrars and providers,
 * components sharing a site, extension collections, remote events, a per-thread context, an
 * aggregating dynamic proxy and WCF service clients. The small types at the top give the tests a
 * host for extensions, an extension hierarchy, a component and its site, a context scope, a
 * numbers service for the proxy and a one-operation contract.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reactive.Subjects;
using ServiceContract = System.ServiceModel.ServiceContractAttribute;
using OperationContract = System.ServiceModel.OperationContractAttribute;
using BasicHttpBinding = System.ServiceModel.BasicHttpBinding;
using System.Threading;
using Peldevio.Infrastructure;
using Peldevio.Infrastructure.Patterns.Components;
using Peldevio.Infrastructure.Patterns.Creational;
using Peldevio.Infrastructure.Patterns.Disposal;
using Peldevio.Infrastructure.Patterns.Extensions;
using Peldevio.Infrastructure.Patterns.Services;
using Peldevio.Infrastructure.Patterns.Services.Events;
using Peldevio.Infrastructure.Utilities;
using Peldevio.Infrastructure.Utilities.Proxy;
using Peldevio.Infrastructure.WCF;
using Peldevio.Infrastructure.WCF.Reliability;
using Xunit;

namespace Peldevio.Tests
{
    public sealed class Host : IExtensibleObject<Host>
    {
        /// <summary>
        /// The flag picks the lazy or the eager collection so one theory covers both; each is
        /// handed this host, which becomes an added extension's Parent.
        /// </summary>
        public Host(bool lazy) { Extensions = lazy ? (IExtensionCollection<Host>) new LazyExtensionCollection<Host>(this) : new ExtensionCollection<Host>(this); }
        public IExtensionCollection<Host> Extensions { get; private set; }
    }

    public class Extension : AbstractExtension<Host> { }

    /// <summary>
    /// Derives from Extension so Find can be checked for exact versus derived type matches.
    /// </summary>
    public sealed class DerivedExtension : Extension { }

    internal sealed class Component : AbstractComponent
    {
        public Component() { }
        public Component(IServiceSite site) : base(site) { }
        protected override void Dispose(bool managed) { }
    }

    internal sealed class Site : AbstractServiceSite { }

    /// <summary>
    /// A Scope sets Current for its own thread until it is disposed, as the context test shows.
    /// </summary>
    internal sealed class Scope : SynchronizedContext<string>
    {
        public Scope(string value) : base(value) { }
    }

    public interface INumbers
    {
        IEnumerable<int> Sequence();
        int[] Array();
        List<int> List();
        void Touch();
    }

    public sealed class Numbers : INumbers
    {
        public int Touched;
        private readonly int _value;
        public Numbers(int value) { _value = value; }
        public IEnumerable<int> Sequence() { return new[] { _value }; }
        /// <summary>
        /// Returns the value twice so the aggregated array shows per-target order: 1, 1, 2, 2.
        /// </summary>
        public int[] Array() { return new[] { _value, _value }; }
        public List<int> List() { return new List<int> { _value }; }
        public void Touch() { Touched++; }
    }

    [ServiceContract]
    public interface ICounter
    {
        [OperationContract]
        int Next();
    }

    public class InfrastructurePatternTests
    {
        [Fact]
        public void ExtensionsAndEnsure()
        {
            Assert.Equal("a-1", "{0}-{1}".F("a", 1));
            // Truncate(6) keeps three characters and adds three dots, six characters in total.
            Assert.Equal("abc...", "abcdefgh".Truncate(6));
            Assert.True("http://a.example/page".IsValidUrl());
            // The whole string must be a URL; a sentence that merely contains one fails.
            Assert.False("see http://a.example/page here".IsValidUrl());
            Assert.Equal("", new string[0].CommaDeliminated());
            Assert.Equal(TimeSpan.FromMinutes(90), 90.Minutes());
            // Clump(2) splits 1, 2, 3 into [1, 2] and [3], the last clump taking the remainder.
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3 } }, new[] { 1, 2, 3 }.Clump(2).Select(c => c.ToArray()).ToArray());
            Assert.Throws<ArgumentException>(() => Ensure.NotNull(null));
            Assert.ThrowsAny<ArgumentException>(() => Ensure.WithinRangeInclusive(1, 5, 4));
            Ensure.That(true);
        }

        [Fact]
        public void DisposablesRunTheirDelegatesAndRaiseTheirEvents()
        {
            var disposed = 0;
            var tracked = new Tracked();
            tracked.Disposed += (s, e) => disposed++;
            tracked.Disposing += (s, e) => disposed++;
            // Disposing twice still counts 2: Disposing and Disposed fire once each, the second
            // call raising neither.
            tracked.Dispose();
            tracked.Dispose();
            Assert.Equal(2, disposed);
            Assert.True(tracked.IsDisposed);

            // SafeDispose runs the delegate, and the last line shows it also accepts null without
            // throwing.
            new DelegatedDisposable(() => disposed = 10).SafeDispose();
            Assert.Equal(10, disposed);
            // Leaving the using block runs the delegate, setting disposed to 20 after Value was
            // read.
            using (var contained = new ContainedDisposable<string>("v", () => disposed = 20)) Assert.Equal("v", contained.Value);
            Assert.Equal(20, disposed);
            ((IDisposable) null).SafeDispose();
        }

        [Fact]
        public void FactoriesAndSingleton()
        {
            // The arguments go to string's constructor, a char and a count, making "aaa".
            Assert.Equal("aaa", new ActivatorFactory<string>('a', 3).Get());
            // SimpleFactory builds a new instance per Get, while Singleton hands out one shared
            // instance.
            Assert.NotSame(new SimpleFactory<List<int>>().Get(), new SimpleFactory<List<int>>().Get());
            Assert.Same(Singleton<List<int>>.Instance, Singleton<List<int>>.Instance);
        }

        [Fact]
        public void ServiceContainersResolveCreateAndDisposeServices()
        {
            var parent = new ServiceRegistrar();
            var child = new ServiceRegistrar(parent);
            var created = 0;
            var service = new Tracked();
            // The creator runs only on the first lookup and later lookups get the stored service,
            // so created stays 1.
            child.AddService(typeof(Tracked), (container, type) => { created++; return service; });
            // The true flag promotes the service to the parent, so the parent resolves it too.
            child.AddService(typeof(string), "promoted", true);
            Assert.Same(service, child.GetService(typeof(Tracked)));
            Assert.Same(service, child.GetService(typeof(Tracked)));
            Assert.Equal(1, created);
            Assert.Equal("promoted", parent.GetService(typeof(string)));
            // The checked provider throws ServiceResolutionException when no service of the type
            // is found.
            Assert.Throws<ServiceResolutionException>(() => new CheckedServiceProvider(parent).GetService(typeof(int)));
            // The delegating provider finds Tracked although only the child holds it.
            Assert.Same(service, new DelegatingServiceProvider(parent, child).GetService(typeof(Tracked)));
            // Disposing the registrar disposes the service it created.
            child.Dispose();
            Assert.True(service.IsDisposed);
        }

        [Fact]
        public void ComponentsJoinTheirSiteAndGoWithIt()
        {
            var site = new Site();
            // Passing the site adds the component to the site's components and gives it the site's
            // services.
            var component = new Component(site);
            Assert.Same(component, ((IServiceSite) site).Components.Single());
            site.Services.AddService(typeof(string), "shared");
            Assert.Equal("shared", component.Services.GetService(typeof(string)));
            // Disposing the site disposes its components.
            site.Dispose();
            Assert.True(component.IsDisposed);

            // Built without a site, the component has its own site, whose services are disposed
            // with the component.
            var alone = new Component();
            var service = new Tracked();
            alone.ServiceSite.Services.AddService(typeof(Tracked), service);
            alone.Dispose();
            Assert.True(service.IsDisposed);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExtensionCollectionsFindExactTypesUnlessAskedForDerivedOnes(bool lazy)
        {
            var host = new Host(lazy);
            var extension = new DerivedExtension();
            host.Extensions.Add(extension);
            // Find without true matches only the exact type, so a DerivedExtension is not found.
            Assert.Null(host.Extensions.Find<Extension>());
            Assert.Same(extension, host.Extensions.Find<Extension>(true));
            Assert.Same(host, extension.Parent);
            // Clearing the collection detaches each extension and sets its Parent back to null.
            host.Extensions.Clear();
            Assert.Null(extension.Parent);
        }

        [Fact]
        public void RemoteEventsReachTheirListeners()
        {
            var received = new List<string>();
            var fireable = new FireableRemoteEvent<string>();
            // The aggregate passes the fired value on to the listener; once the registration is
            // disposed, two is not delivered.
            var registration = new AggregateRemoteEvent<string>(new[] { fireable }).RegisterListener(received.Add);
            fireable.FireEvent("one");
            registration.Dispose();
            fireable.FireEvent("two");

            // A listener may unregister itself from within its callback; the others still hear the event.
            IDisposable self = null;
            // self is assigned before the first fire, so the callback can dispose its own
            // registration; three and four still reach the second listener.
            self = fireable.RegisterListener(value => self.Dispose());
            fireable.RegisterListener(received.Add);
            fireable.FireEvent("three");
            fireable.FireEvent("four");

            var subject = new Subject<string>();
            // ToEvent adapts the subject to the same listener model, where a listener can also
            // remove itself during a callback.
            var adapter = subject.ToEvent();
            self = adapter.RegisterListener(value => self.Dispose());
            adapter.RegisterListener(received.Add);
            subject.OnNext("five");
            // two is missing after unregistering, and no event was lost to a listener that removed
            // itself.
            Assert.Equal(new[] { "one", "three", "four", "five" }, received);
        }

        [Fact]
        public void SynchronizedContextHoldsItsValueWhileItsScopeIsOpen()
        {
            string seen = null;
            Thread other;
            using (new Scope("first"))
            {
                // The other thread opens its own scope while this thread still sees first, so
                // Current is kept per thread.
                other = new Thread(() => { using (new Scope("second")) seen = Scope.Current; });
                other.Start();
                Thread.Sleep(100);
                Assert.Equal("first", Scope.Current);
            }
            other.Join();
            Assert.Equal("second", seen);
            // With the outer scope closed, Current is null again on this thread.
            Assert.Null(Scope.Current);
        }

        [Fact]
        public void AggregatorProxiesBroadcastAndGatherResultsOfTheReturnType()
        {
            var targets = new[] { new Numbers(1), new Numbers(2) };
            // The proxy sends each call to every target in order and combines the results
            // according to the return type.
            var proxy = DynamicProxyFactory.CreateProxy<INumbers>(null, new DynamicAggregatorProxy<INumbers>(targets));
            proxy.Touch();
            Assert.Equal(new[] { 1, 1 }, targets.Select(t => t.Touched));
            // Sequences and arrays are concatenated and lists merged, in target order.
            Assert.Equal(new[] { 1, 2 }, proxy.Sequence());
            Assert.Equal(new[] { 1, 1, 2, 2 }, proxy.Array());
            Assert.Equal(new List<int> { 1, 2 }, proxy.List());
        }

        [Fact]
        public void ServiceClientsReportFailuresByTheirFailFastSetting()
        {
            var address = "http://127.0.0.1:" + TestSupport.FreePort() + "/counter";
            using (var client = new ServiceClient<ICounter>(address, new BasicHttpBinding()))
            {
                // Nothing listens on the free port, so with the default setting the call fails
                // with a ServiceException that is a FailedConnectionException.
                Assert.IsType<FailedConnectionException>(Assert.ThrowsAny<ServiceException>(() => client.Channel.Next()));
            }
            using (var client = new ServiceClient<ICounter>(address, new BasicHttpBinding(), false))
            {
                // With false passed, the failed call returns the default int, 0, instead of
                // throwing.
                Assert.Equal(0, client.Channel.Next());
            }
        }
    }
}
